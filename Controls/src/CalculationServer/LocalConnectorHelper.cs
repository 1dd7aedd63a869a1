/*
 * Turns objects, rows and links of the data model into database commands, parameters and SQL text
 * for the MsAccess (OleDb), MSSQL and MySql providers, and rewrites SQL text for MySql and SQLite.
 * Two static caches keyed by table name hold each table's chosen columns and INSERT prefixes. Load
 * fills them ahead of time, GetObjectLoadFields and GetLinkLoadFields build entries on demand, and
 * Clear empties them for every instance. GetSaveRowStatement and GetSaveLinkStatement join those
 * cached prefixes with the saveable or changed properties of one element and add each value as a
 * parameter to a list the caller passes in. Command and adapter classes follow the runtime type of
 * the connector's connection, while parameter and literal formatting follow DatabaseHelper.DBType.
 */
namespace CalculationServer
{

    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.OleDb;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using Calculation.Database;
    using Calculation.Database.Interfaces;
    using Calculation.Database.Service;
    using Calculation.Interfaces;
    using Calculation.Service;

    /// <summary>Coonector</summary>
    public class LocalConnectorHelper : ILocalConnectorHelper
    {
        /// <summary>
        /// Cache of per-table object column sets, keyed by the name from
        /// DatabaseHelper.GetTableName. It is static, so every helper instance, including the
        /// temporary one in Load, reads and fills the same entries until Clear runs.
        /// </summary>
        private static Dictionary<string, ObjectLoadFields> objectLoadFields = new Dictionary<string, ObjectLoadFields>();
        /// <summary>
        /// The same kind of cache for link tables, filled by GetLinkLoadFields and keyed by table
        /// name in the same way.
        /// </summary>
        private static Dictionary<string, LinkLoadFields> linkLoadFields = new Dictionary<string, LinkLoadFields>();

        /// <summary>
        /// Prepares a thread whose body walks every part's chapters and passes the rows of each
        /// ChapterElement marked Cache to the connector's DBCache. The body casts connector.DBCache
        /// to DBCache, so any other cache type ends in the catch below.
        /// </summary>
        public static void LoadCache(LocalConnectorBase connector)
        {
            // The delegate catches everything itself, because in .NET an exception that leaves a
            // thread's delegate ends the process.
            Thread t = new Thread(new ThreadStart(() =>
            {
                try
                {
                    foreach (Part part in DataSchema.Instance.Parts)
                    {
                        if (part.Config.AllChapters != null)
                        {

                            var chapters = part.Config.AllChapters.GetAllChapters();
                            foreach (BaseChapter chapter_ in chapters)
                            {
                                // Only ChapterElement chapters carry the Cache flag and GetRows,
                                // so other BaseChapter kinds are passed over.
                                var chapter = chapter_ as ChapterElement;
                                if (chapter != null)
                                {
                                    if (chapter.Cache)
                                    {

                                        // Each row of such a chapter is handed to
                                        // AddObjectToObjects one at a time.
                                        var rows = chapter.GetRows();
                                        foreach (DBObject row_ in rows)
                                        {
                                            ((DBCache)connector.DBCache).AddObjectToObjects(row_ as ObjectBase);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure in any chapter is logged and ends the whole walk, because the
                    // exception leaves every loop. It does not skip only that chapter.
                    LogManager.Add(ex);
                }
            }));
        }

        /// <summary>
        /// Warms both static caches. It computes the field sets of every ICustomTableChapter and of
        /// every link template listed in a ChapterElement's ConsistedChapters.
        /// </summary>
        public static void Load()
        {
            // A helper with a null connector is enough here, because GetObjectLoadFields and
            // GetLinkLoadFields read only the static caches, DatabaseHelper and the schema, never
            // the connector field.
            LocalConnectorHelper TmpConnectorHelper = new LocalConnectorHelper(null);
            foreach (Part part in DataSchema.Instance.Parts)
            {
                // Parts without a Config or without AllChapters add nothing to the caches.
                if (part.Config != null && part.Config.AllChapters != null)
                {

                    var chapters = part.Config.AllChapters.GetAllChapters();
                    foreach (BaseChapter chapter in chapters)
                    {
                        // The returned value is discarded. The call matters for the entry it
                        // stores in the static cache when the chapter qualifies.
                        if (chapter is ICustomTableChapter) TmpConnectorHelper.GetObjectLoadFields(chapter as ICustomTableChapter);
                        if (chapter is ChapterElement)
                        {
                            // Each LinkTemplate in ConsistedChapters gets its link-table entry
                            // built the same way.
                            LinkTemplateList lts = (chapter as ChapterElement).ConsistedChapters;
                            foreach (LinkTemplate lt in lts)
                            {
                                TmpConnectorHelper.GetLinkLoadFields(lt);
                            }
                        }
                    }
                }
            }
        }


        #region Constructor

        /// <summary>
        /// Supplies the connection, active transaction and current user. It is null only for the
        /// helper made in Load, which must therefore call none of the command, adapter or update
        /// methods that read it.
        /// </summary>
        private LocalConnectorBase connector;

        /// <summary>
        /// Initializes a new instance of the <see cref="LocalConnectorHelper" /> class.
        /// </summary>
        public LocalConnectorHelper(LocalConnectorBase connector)
        {
            this.connector = connector;
        }

        #endregion Constructor

        #region Members

        /// <summary>
        /// Sets the command's text.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns></returns>
        public string SetCommandText(string text)
        {
            // Adapts SQL written in the backtick-quoted form used throughout this class to
            // DatabaseHelper.DBType, then drops a dangling WHERE, AND or OR at the end. For MySql
            // the backtick quoting is stripped first.
            if (DatabaseHelper.DBType == DBType.MySql) text = text.Replace("`", "");

            if (DatabaseHelper.DBType == DBType.MySql)
            {
                // For MySql, any text containing "SELECT " (case-sensitive, with the space) has
                // every INNER join turned into LEFT OUTER. Rows without a match are then kept with
                // NULL columns instead of being dropped. This also applies to INSERT or UPDATE
                // text that contains a SELECT.
                if (text.Contains("SELECT ")) text = text.Replace(" INNER ", " LEFT OUTER ");
            }

            // SQLite only loses its backticks. No join rewrite or TOP rewrite is done for it.
            if (DatabaseHelper.DBType == DBType.SQLite) text = text.Replace("`", "");

            // MariaDB limits the rows of a SELECT with LIMIT at its end instead of TOP (n).
            if (DatabaseHelper.DBType == DBType.MySql)
                text = System.Text.RegularExpressions.Regex.Replace(text, @"^\s*SELECT\s+TOP\s*\(?\s*(\d+)\s*\)?\s+(.*)$", "SELECT $2 LIMIT $1", System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            // The TOP rewrite above turns "SELECT TOP (10) Id FROM T" into "SELECT Id FROM T LIMIT
            // 10". Trimming here lets the suffix checks below see the real last word.
            text = text.Trim();
            // Each check removes only the keyword and keeps the space before it, so "SELECT * FROM
            // T WHERE" becomes "SELECT * FROM T ". That leftover space stops the later checks from
            // matching, so at most one trailing keyword is dropped per call, and only in upper
            // case.
            if (text.EndsWith(" WHERE")) text = text.Remove(text.Length - 5, 5);
            if (text.EndsWith(" AND")) text = text.Remove(text.Length - 3, 3);
            if (text.EndsWith(" OR")) text = text.Remove(text.Length - 2, 2);
            return text;
        }

        /// <summary>
        /// Creates an empty command of the provider class that matches the runtime type of
        /// connector.Connection. The connection itself is not assigned, so the caller must set it
        /// before executing.
        /// </summary>
        public DbCommand CreateCommand()
        {
            DbCommand command = null;
            if (connector.Connection is OleDbConnection)
            {
                // CommandTimeout is in seconds, so 6000 allows 100 minutes per statement.
                command = new OleDbCommand() { CommandTimeout = 6000 };
            }
            if (connector.Connection is System.Data.SqlClient.SqlConnection)
            {
                command = new System.Data.SqlClient.SqlCommand() { CommandTimeout = 6000 };
            }
            if (connector.Connection is MySqlConnector.MySqlConnection)
            {
                command = new MySqlConnector.MySqlCommand() { CommandTimeout = 6000 };
            }
            // Enlists the command in the connector's active transaction. When none is active, or
            // it is not a DbTransaction, the as-cast gives null and the command runs outside any
            // transaction.
            command.Transaction = connector.ActiveTransaction as DbTransaction;
            return command;
        }

        /// <summary>
        /// Picks the adapter class from the connection's runtime type, as CreateCommand does. For
        /// any other connection type the result is null.
        /// </summary>
        public DbDataAdapter CreateDataAdapter()
        {
            DbDataAdapter DataAdapter = null;
            if (connector.Connection is OleDbConnection)
            {
                DataAdapter = new OleDbDataAdapter();
            }
            if (connector.Connection is System.Data.SqlClient.SqlConnection)
            {
                DataAdapter = new System.Data.SqlClient.SqlDataAdapter();
            }
            if (connector.Connection is MySqlConnector.MySqlConnection)
            {
                DataAdapter = new MySqlConnector.MySqlDataAdapter();
            }
            return DataAdapter;
        }

        /// <summary>
        /// Formats a value as SQL literal text. It infers a DbType from the value's CLR type and
        /// passes it to CreateParam(DbType, object).
        /// </summary>
        public static string CreateParam(object value)
        {
            string result = "";
            // DbType.Xml is the fallback for every type not listed, for example long or decimal.
            // No formatting branch handles Xml, so such values keep their invariant
            // Convert.ToString text.
            DbType type = DbType.Xml;

            if (value is double) type = DbType.Double;
            if (value is int) type = DbType.Int32;
            // A byte is treated as Int32, and both keep the plain invariant text, so (byte)7 gives
            // "7".
            if (value is byte) type = DbType.Int32;
            if (value is bool) type = DbType.Boolean;
            if (value is string) type = DbType.AnsiStringFixedLength;
            if (value is Guid) type = DbType.Guid;
            if (value is double) type = DbType.Double;
            if (value is DateTime) type = DbType.DateTime;
            // Null is treated as a string. DBNull is not recognized here, unlike in the
            // DbParameter overload, so it keeps DbType.Xml, though MySql still renders it as NULL
            // below.
            if (value == null)
            {
                type = DbType.AnsiStringFixedLength;
            }

            result = CreateParam(type, value);
            return result;
        }

        /// <summary>
        /// Without type-specific handling, the result is Convert.ToString of the value in the
        /// invariant culture, so numbers keep a point as the decimal separator.
        /// </summary>
        public static string CreateParam(DbType type, object value)
        {
            string result = Convert.ToString(value, CultureInfo.InvariantCulture);

            // MsAccess literals put Guids in braces, dates between # delimiters and strings in
            // single quotes with each quote doubled, so it's becomes 'it''s'. All other types keep
            // the invariant text.
            if (DatabaseHelper.DBType == DBType.MsAccess)
            {
                switch (type)
                {
                    case DbType.Int32:
                        break;
                    case DbType.Guid:
                        Guid target = (Guid)value;
                        // Format B wraps the hyphenated Guid in braces.
                        result = target.ToString("B");
                        break;
                    case DbType.Binary:
                        break;
                    case DbType.DateTime:
                        // The custom format copies the # characters literally, giving
                        // #year-month-day hour:minute:second#. Seconds are kept and milliseconds
                        // are dropped.
                        result = ((DateTime)value).ToString("#yyyy-MM-dd HH:mm:ss#");
                        break;
                    case DbType.AnsiStringFixedLength:
                        result = string.Format("'{0}'", Convert.ToString(value).Replace("'", "''"));
                        break;
                    case DbType.SByte:
                        break;
                    case DbType.Double:
                        break;
                    case DbType.Boolean:
                        break;
                    case DbType.Byte:
                        break;
                    case DbType.Currency:
                        break;
                    case DbType.Date:
                        break;
                    case DbType.Decimal:
                        break;
                    case DbType.Int16:
                        break;
                }
            }

            // MySql literals render DBNull as an unquoted NULL, Guids quoted in hyphenated D form
            // and booleans as 1 or 0. Numbers keep invariant text such as 1.5.
            if (DatabaseHelper.DBType == DBType.MySql)
            {
                // This is tested before the switch because the Guid, DateTime and bool casts below
                // would throw on DBNull, whatever type was passed.
                if (value == DBNull.Value) result = "NULL";
                else
                {
                    switch (type)
                    {
                        case DbType.Int32:
                            break;
                        case DbType.Guid:
                            Guid target = (Guid)value;
                            result = string.Format("'{0}'", target.ToString("D"));
                            break;
                        case DbType.Binary:
                            break;
                        case DbType.DateTime:

                            // Dates outside the range are clamped to
                            // IxsafenDateTime.MinDataBaseValue and MaxTime before formatting, so
                            // the literal always lies within those bounds.
                            if (value is System.DateTime && (System.DateTime)value < Service.IxsafenDateTime.MinDataBaseValue) value = Service.IxsafenDateTime.MinDataBaseValue;
                            if (value is System.DateTime && (System.DateTime)value > Service.IxsafenDateTime.MaxTime) value = Service.IxsafenDateTime.MaxTime;
                            // The sortable s pattern has no fractional part, so milliseconds are
                            // appended separately as three digits. A time with 7 ms therefore ends
                            // in :ss.007 before the closing quote.
                            result = string.Format("'{0}.{1}'", ((DateTime)value).ToString("s", CultureInfo.InvariantCulture), ((DateTime)value).Millisecond.ToString("000"));
                            break;
                        // For example, a\b's becomes 'a\\b''s'. Doubling the quotes adds no
                        // backslash, so the order of the two replacements does not change the
                        // result.
                        case DbType.AnsiStringFixedLength:
                            // MariaDB reads a backslash in a literal as an escape, so it is doubled too.
                            result = string.Format("'{0}'", Convert.ToString(value).Replace("\\", "\\\\").Replace("'", "''"));
                            break;
                        case DbType.SByte:
                            break;
                        case DbType.Double:
                            break;
                        case DbType.Boolean:
                            result = ((bool)value) ? "1" : "0";
                            break;
                        case DbType.Byte:
                            break;
                        case DbType.Currency:
                            break;
                        case DbType.Date:
                            break;
                        case DbType.Decimal:
                            break;
                        case DbType.Int16:
                            break;
                    }
                }
            }
            // Database types other than MsAccess and MySql get the unquoted invariant text from
            // the first line.
            return result;
        }

        /// <summary>
        /// Builds a provider parameter and infers its DbType as the literal overload does, but also
        /// maps DBNull to the string type. Both null and DBNull end with Value set to DBNull.Value
        /// and IsNullable true, so the provider receives a SQL NULL.
        /// </summary>
        public static DbParameter CreateParam(string name, object value)
        {
            DbType type = DbType.Xml;

            if (value is double) type = DbType.Double;
            if (value is int) type = DbType.Int32;
            if (value is byte) type = DbType.Int32;
            if (value is bool) type = DbType.Boolean;
            if (value is string) type = DbType.AnsiStringFixedLength;
            if (value is Guid) type = DbType.Guid;
            if (value is double) type = DbType.Double;
            if (value is DateTime) type = DbType.DateTime;
            if (value == null || value == DBNull.Value)
            {
                type = DbType.AnsiStringFixedLength;
            }

            DbParameter result = CreateParam(type, name, value);

            if (value == null || value == DBNull.Value)
            {
                // ADO.NET providers expect DBNull.Value, not a C# null, as the value of a SQL
                // NULL.
                result.IsNullable = true;
                result.Value = DBNull.Value;
            }




            return result;
        }

        /// <summary>
        /// Creates the parameter class of the provider named by DatabaseHelper.DBType. That
        /// provider must match the connection type used by CreateCommand, or the command will not
        /// accept the parameter. For any other DBType no branch runs and the result is null.
        /// </summary>
        public static DbParameter CreateParam(DbType type, string name, object value)
        {
            DbParameter result = null;

            if (DatabaseHelper.DBType == DBType.MsAccess)
            {
                // DbTypes without a mapping leave OleDbType.Error, and MsAccess applies no date
                // clamping.
                OleDbType otype = OleDbType.Error;
                switch (type)
                {
                    case DbType.Int32:
                        otype = OleDbType.Integer;
                        break;
                    case DbType.Guid:
                        otype = OleDbType.Guid;
                        break;
                    case DbType.Binary:
                        otype = OleDbType.Binary;
                        break;
                    case DbType.DateTime:
                        otype = OleDbType.Date;
                        break;
                    case DbType.AnsiStringFixedLength:
                        otype = OleDbType.Char;
                        break;
                    case DbType.SByte:
                        otype = OleDbType.TinyInt;
                        break;
                    case DbType.Double:
                        otype = OleDbType.Double;
                        break;
                    case DbType.Boolean:
                        otype = OleDbType.Boolean;
                        break;
                    case DbType.Byte:
                        break;
                    case DbType.Currency:
                        break;
                    case DbType.Date:
                        break;
                    case DbType.Decimal:
                        break;
                    case DbType.Int16:
                        break;
                }

                result = new System.Data.OleDb.OleDbParameter() { OleDbType = otype, ParameterName = name, Value = value };
            }

            if (DatabaseHelper.DBType == DBType.MSSQL)
            {
                // The default branch turns every unmapped DbType into Xml, so the initial Text
                // value is always overwritten.
                SqlDbType otype = SqlDbType.Text;
                switch (type)
                {
                    case DbType.Int32:
                        otype = SqlDbType.Int;
                        break;
                    case DbType.Guid:
                        otype = SqlDbType.UniqueIdentifier;
                        break;
                    case DbType.Binary:
                        otype = SqlDbType.Image;
                        break;
                    case DbType.DateTime:
                        // Dates outside the IxsafenDateTime bounds are replaced by the nearest
                        // bound.
                        if (value is System.DateTime && (System.DateTime)value < Service.IxsafenDateTime.MinDataBaseValue) value = Service.IxsafenDateTime.MinDataBaseValue;
                        if (value is System.DateTime && (System.DateTime)value > Service.IxsafenDateTime.MaxTime) value = Service.IxsafenDateTime.MaxTime;
                        otype = SqlDbType.DateTime;
                        break;
                    case DbType.AnsiStringFixedLength:
                        otype = SqlDbType.NVarChar;
                        break;
                    case DbType.SByte:
                        otype = SqlDbType.SmallInt;
                        break;
                    case DbType.Double:
                        otype = SqlDbType.Float;
                        break;
                    case DbType.Boolean:
                        otype = SqlDbType.Bit;
                        break;
                    default:
                        otype = SqlDbType.Xml;
                        break;
                }

                result = new System.Data.SqlClient.SqlParameter() { SqlDbType = otype, ParameterName = name, Value = value };
            }

            if (DatabaseHelper.DBType == DBType.MySql)
            {
                // Unmapped DbTypes, including the Xml fallback, stay LongText.
                MySqlConnector.MySqlDbType mtype = MySqlConnector.MySqlDbType.LongText;
                switch (type)
                {
                    case DbType.Int32:
                        mtype = MySqlConnector.MySqlDbType.Int32;
                        break;
                    case DbType.Guid:
                        mtype = MySqlConnector.MySqlDbType.Guid;
                        break;
                    case DbType.Binary:
                        mtype = MySqlConnector.MySqlDbType.LongBlob;
                        break;
                    case DbType.DateTime:
                        if (value is System.DateTime && (System.DateTime)value < Service.IxsafenDateTime.MinDataBaseValue) value = Service.IxsafenDateTime.MinDataBaseValue;
                        if (value is System.DateTime && (System.DateTime)value > Service.IxsafenDateTime.MaxTime) value = Service.IxsafenDateTime.MaxTime;
                        mtype = MySqlConnector.MySqlDbType.DateTime;
                        break;
                    case DbType.AnsiStringFixedLength:
                        mtype = MySqlConnector.MySqlDbType.VarChar;
                        break;
                    case DbType.SByte:
                        mtype = MySqlConnector.MySqlDbType.Int16;
                        break;
                    case DbType.Double:
                        // MariaDB stores no NaN, the value of a property without a number.
                        if (value is double && double.IsNaN((double)value)) value = DBNull.Value;
                        mtype = MySqlConnector.MySqlDbType.Double;
                        break;
                    case DbType.Boolean:
                        mtype = MySqlConnector.MySqlDbType.Bool;
                        break;
                }

                // The NaN replacement and the date clamping above reach the parameter only because
                // value itself was reassigned before this line.
                result = new MySqlConnector.MySqlParameter() { MySqlDbType = mtype, ParameterName = name, Value = value };
            }

            return result;
        }

        /// <summary>
        /// Creates a command for the given text and connection. The provider is picked from
        /// connector.Connection, and the connection argument is cast to that provider's class.
        /// </summary>
        public DbCommand CreateCommand(string cmdText, System.Data.Common.DbConnection connection)
        {
            // The rewrite for the current DBType runs first, so every command built here carries
            // rewritten text. CreateCommand() leaves the text to its caller.
            cmdText = SetCommandText(cmdText);
            DbCommand command = null;
            if (connector.Connection is OleDbConnection)
            {
                command = new OleDbCommand(cmdText, connection as OleDbConnection);
            }
            if (connector.Connection is System.Data.SqlClient.SqlConnection)
            {
                command = new System.Data.SqlClient.SqlCommand(cmdText, connection as System.Data.SqlClient.SqlConnection);
            }
            if (connector.Connection is MySqlConnector.MySqlConnection)
            {
                command = new MySqlConnector.MySqlCommand(cmdText, connection as MySqlConnector.MySqlConnection);
            }
            command.Transaction = connector.ActiveTransaction as DbTransaction;
            // Set after construction because these constructors take no timeout, giving 6000
            // seconds as in CreateCommand().
            command.CommandTimeout = 6000;
            return command;
        }

        public string GetSaveLinkStatement(BaseLink lnk, bool insert, List<DbParameter> parametrs)
        {
            LinkTemplate lt = null;
            bool isCustomLink = false;
            // Only a Link whose template reports IsCustomTable gets its property columns written.
            // Other links save only the fixed columns of the cached statement.
            if (lnk is Link)
            {
                lt = (lnk as Link).LinkTemplate;
                if (lt != null) isCustomLink = lt.IsCustomTable();
            }

            string LinkTableName = "Links";

            if (isCustomLink)
            {
                LinkTableName = DatabaseHelper.GetTableName(lt);
            }
            string statement = null;

            if (insert)
            {
                string fieldsTmp = string.Empty;
                string paramsTmp = string.Empty;

                // On insert, each saveable property with a non-null DB value adds its column and
                // an @Name parameter. Properties with null values are left out, so their columns
                // take the table default.
                if (isCustomLink && lnk is Link)
                {
                    StringBuilder fields = new StringBuilder();
                    StringBuilder fieldsParams = new StringBuilder();
                    foreach (PropertyTemplate pt in (lnk as Link).PropertiesTemplates)
                    {
                        string captionProp = pt.Name;
                        object value = (lnk as IElementWithProperties).GetDBValue(captionProp);
                        if (pt != null && value != null && pt.Saveble)
                        {

                            fields.Append(", ");
                            fields.Append(captionProp);
                            string param = "@" + captionProp;
                            fieldsParams.Append(", ");
                            fieldsParams.Append(param);
                            DbParameter dbparam = CreateParam(param, value);
                            parametrs.Add(dbparam);

                            // When the template saves flags, a Name_F column stores the property
                            // flags as an int. The Property and Selected bits are cleared first,
                            // so those two states are not persisted on this path.
                            if (lt.OptimizationOptions.SaveFlags)
                            {

                                PropertyFlags flags = (lnk as IElementWithProperties).GetPropertyFlags(captionProp);
                                flags = (PropertyFlags)FlagsHelper.ResetFlag(flags, PropertyFlags.Property);
                                flags = (PropertyFlags)FlagsHelper.ResetFlag(flags, PropertyFlags.Selected);




                                value = (int)flags;
                                string f = captionProp + "_F";
                                fields.Append(", ");
                                fields.Append(f);
                                param = "@" + f;
                                fieldsParams.Append(", ");
                                fieldsParams.Append(param);
                                dbparam = CreateParam(param, value);
                                parametrs.Add(dbparam);
                            }

                            // Multi-value properties also store their combined string in a Name_V
                            // column.
                            if (pt.MultiValue)
                            {
                                IMultiValue mv = (lnk as IElementWithProperties).GetFieldValue(captionProp) as IMultiValue;
                                value = mv.GetFieldStringValue();
                                string f = captionProp + "_V";
                                fields.Append(", ");
                                fields.Append(f);
                                param = "@" + f;
                                fieldsParams.Append(", ");
                                fieldsParams.Append(param);
                                dbparam = CreateParam(param, value);
                                parametrs.Add(dbparam);
                            }
                            // With SaveLinkCaptions the displayed caption goes into a Name_C
                            // column.
                            if (pt.SaveLinkCaptions)
                            {
                                value = (lnk as IElementWithProperties).GetPropertyCaption(captionProp);
                                string f = captionProp + "_C";
                                fields.Append(", ");
                                fields.Append(f);
                                param = "@" + f;
                                fieldsParams.Append(", ");
                                fieldsParams.Append(param);
                                dbparam = CreateParam(param, value);
                                parametrs.Add(dbparam);
                            }



                        }
                    }
                    // Both fragments stay empty when no property qualifies, which leaves the plain
                    // fixed-column INSERT.
                    fieldsTmp = fields.ToString();
                    paramsTmp = fieldsParams.ToString();
                }


                LinkLoadFields ll = GetLinkLoadFields(lt);
                // Joins the cached prefixes with the property fragments, for example INSERT INTO
                // `T` ( `Id`, `ObjectId`  , Price) VALUES (@Id, @ObjectId  , @Price). The prefixes
                // end without a closing parenthesis and every fragment starts with a comma, so the
                // two fit together here.
                statement = string.Format(@"{0}  {1}) {2}  {3})", ll.InsertStatement, fieldsTmp, ll.InsertStatementValues, paramsTmp);
            }
            else
            {
                string fieldsTmp = string.Empty;

                // On update, only properties with a recorded change are written, and the user's
                // permission is checked before any SQL is produced for them.
                if (isCustomLink && lnk is Link)
                {
                    StringBuilder fieldsParams = new StringBuilder();
                    StringBuilder fieldsParams2 = new StringBuilder();
                    foreach (PropertyTemplate pt in (lnk as Link).PropertiesTemplates)
                    {
                        string captionProp = pt.Name;
                        object value = (lnk as IElementWithProperties).GetDBValue(captionProp);
                        if (pt != null && pt.Saveble)
                        {
                            // Changes are looked up under both the property name and Name_F. A
                            // change to the flags alone therefore rewrites the value column too.
                            FieldChange ch = lnk.GetChange(captionProp);
                            FieldChange chStatus = lnk.GetChange(captionProp + "_F");
                            if (ch == null && chStatus == null)
                            {
                                continue;
                            }

                            // A property with no permission entry for connector.CurrentUser counts
                            // as editable. An explicit Edit of false aborts the whole statement
                            // with AccessDeniedException, and parameters already added stay in
                            // parametrs.
                            PropertyPermissions pp = pt.GetPermission(connector.CurrentUser);
                            if (pp != null && !pp.Edit)
                                throw new AccessDeniedException(lnk, AccessDeniedType.Edit, string.Format("Ошибка сохранения свойства '{0}'. Нет прав на изменение свойства", pt.Caption));

                            if (ch != null || chStatus != null)
                            {
                                fieldsParams.Append(", ");
                                fieldsParams.Append(captionProp);
                                fieldsParams.Append(" = ");
                                string param = "@" + captionProp;
                                fieldsParams.Append(param);
                                // Unlike insert, a null value is written here. CreateParam turns
                                // it into DBNull, so clearing a property sets its column to NULL.
                                DbParameter dbparam = CreateParam(param, value);
                                parametrs.Add(dbparam);

                            }

                            // When flags are saved, Name_F is rewritten whenever either change
                            // exists, even if only the value changed.
                            if (lt.OptimizationOptions.SaveFlags && (ch != null || chStatus != null))
                            {
                                PropertyFlags flags = (lnk as IElementWithProperties).GetPropertyFlags(captionProp);
                                flags = (PropertyFlags)FlagsHelper.ResetFlag(flags, PropertyFlags.Property);
                                flags = (PropertyFlags)FlagsHelper.ResetFlag(flags, PropertyFlags.Selected);
                                value = (int)flags;
                                fieldsParams.Append(", ");
                                string f = captionProp + "_F";
                                fieldsParams.Append(f);
                                fieldsParams.Append(" = ");
                                string param = "@" + f;
                                fieldsParams.Append(param);
                                DbParameter dbparam = CreateParam(param, value);
                                parametrs.Add(dbparam);
                            }

                            if (pt.MultiValue && (ch != null || chStatus != null))
                            {
                                IMultiValue mv = (lnk as IElementWithProperties).GetFieldValue(captionProp) as IMultiValue;
                                value = mv.GetFieldStringValue();
                                fieldsParams.Append(", ");
                                string f = captionProp + "_V";
                                fieldsParams.Append(f);
                                fieldsParams.Append(" = ");
                                string param = "@" + f;
                                fieldsParams.Append(param);
                                DbParameter dbparam = CreateParam(param, value);
                                parametrs.Add(dbparam);
                            }
                            if (pt.SaveLinkCaptions && (ch != null || chStatus != null))
                            {
                                value = (lnk as IElementWithProperties).GetPropertyCaption(captionProp);
                                fieldsParams.Append(", ");
                                string f = captionProp + "_C";
                                fieldsParams.Append(f);
                                fieldsParams.Append(" = ");
                                string param = "@" + f;
                                fieldsParams.Append(param);
                                DbParameter dbparam = CreateParam(param, value);
                                parametrs.Add(dbparam);
                            }
                        }
                    }
                    // Each SET fragment starts with a comma, for example , Price = @Price, Price_F
                    // = @Price_F, and follows the GetUpdateStatement text directly.
                    fieldsTmp = fieldsParams.ToString();
                }

                LinkLoadFields ll = GetLinkLoadFields(lt);
                // The parameters gathered so far go to GetUpdateStatement, keyed by name, and
                // ToDictionary throws ArgumentException when two share a name. The row is
                // addressed through @Id, which the caller supplies.
                statement = string.Format(@"{0} {1} WHERE ((`Id` = @Id))", ll.GetUpdateStatement(parametrs.ToDictionary(x => x.ParameterName)), fieldsTmp);
            }
            return statement;
        }

        public string GetSaveRowStatement(ObjectBase obj, bool insert, List<DbParameter> parametrs)
        {
            ICustomTableChapter chapter = (obj.Chapter != null) ? (obj.Chapter.IChapter as ICustomTableChapter) : null;
            string tableName = "Objects";
            if (chapter != null && chapter.IsCustom)
            {
                tableName = DatabaseHelper.GetTableName(obj.Chapter.IChapter);
            }
            // Math.Abs throws OverflowException for int.MinValue.
            int idAbs = Math.Abs(obj.Id);

            string statement = null;

            if (insert)
            {
                string fieldsTmp = string.Empty;
                string paramsTmp = string.Empty;
                // Property columns are written only for Row objects in a custom-table chapter
                // whose Chapter has a ChapterElement. Otherwise only the cached fixed columns are
                // used.
                if (chapter != null && chapter.IsCustom && obj is Row)
                {
                    var chapterElement = (chapter as Chapter).ChapterElement;
                    if (chapterElement != null)
                    {
                        StringBuilder fields = new StringBuilder();
                        StringBuilder fieldsParams = new StringBuilder();
                        foreach (PropertyTemplate pt in (obj as Row).PropertiesTemplates)
                        {
                            string captionProp = pt.Name;
                            if (pt != null && pt.Saveble)
                            {
                                object value = (obj as IElementWithProperties).GetDBValue(captionProp);
                                // As with links, a null DB value leaves the column out of the
                                // INSERT.
                                if (value != null)
                                {

                                    fields.Append(", ");
                                    fields.Append(captionProp);
                                    // The id suffix comes after the full column name, so the flags
                                    // column gives @Price_F17, not @Price17_F.
                                    string param = "@" + captionProp + idAbs.ToString();
                                    fieldsParams.Append(", ");
                                    fieldsParams.Append(param);
                                    DbParameter dbparam = CreateParam(param, value);
                                    parametrs.Add(dbparam);

                                    // Here the chapter's own SaveFlags decides on the Name_F
                                    // column, whereas links use their template's
                                    // OptimizationOptions.
                                    if (chapter.SaveFlags)
                                    {

                                        PropertyFlags flags = (obj as IElementWithProperties).GetPropertyFlags(captionProp);
                                        
                                        flags = (PropertyFlags)FlagsHelper.ResetFlag(flags, PropertyFlags.Property);
                                        flags = (PropertyFlags)FlagsHelper.ResetFlag(flags, PropertyFlags.Selected);
                                        value = (int)flags;
                                        string f = captionProp + "_F";
                                        fields.Append(", ");
                                        fields.Append(f);
                                        param = "@" + f + idAbs.ToString();
                                        fieldsParams.Append(", ");
                                        fieldsParams.Append(param);
                                        dbparam = CreateParam(param, value);
                                        parametrs.Add(dbparam);
                                    }

                                    if (pt.MultiValue)
                                    {
                                        IMultiValue mv = (obj as IElementWithProperties).GetFieldValue(captionProp) as IMultiValue;
                                        value = mv.GetFieldStringValue();
                                        string f = captionProp + "_V";
                                        fields.Append(", ");
                                        fields.Append(f);
                                        param = "@" + f + idAbs.ToString();
                                        fieldsParams.Append(", ");
                                        fieldsParams.Append(param);
                                        dbparam = CreateParam(param, value);
                                        parametrs.Add(dbparam);
                                    }
                                    if (pt.SaveLinkCaptions)
                                    {
                                        value = (obj as IElementWithProperties).GetPropertyCaption(captionProp);
                                        string f = captionProp + "_C";
                                        fields.Append(", ");
                                        fields.Append(f);
                                        param = "@" + f + idAbs.ToString();
                                        fieldsParams.Append(", ");
                                        fieldsParams.Append(param);
                                        dbparam = CreateParam(param, value);
                                        parametrs.Add(dbparam);
                                    }

                                }
                            }
                        }
                        fieldsTmp = fields.ToString();
                        paramsTmp = fieldsParams.ToString();
                    }
                }
                // For a chapter flagged New, GetObjectLoadFields returns a new ObjectLoadFields
                // that is not cached.
                ObjectLoadFields ol = GetObjectLoadFields(chapter);
                // Any {idAbs} token in the cached values text is filled in for each object, so one
                // cached entry serves every object of the table. For Id -17, each token becomes
                // 17.
                statement = string.Format(@"{0}  {1}) {2}  {3})", ol.InsertStatement, fieldsTmp, ol.InsertStatementValues.Replace("{idAbs}", idAbs.ToString()), paramsTmp);
            }
            else
            {
                string fieldsTmp = string.Empty;
                if (chapter != null && chapter.IsCustom && obj is Row)
                {
                    var chapterElement = (chapter as Chapter).ChapterElement;
                    if (chapterElement != null)
                    {
                        StringBuilder fields = new StringBuilder();
                        StringBuilder fieldsParams = new StringBuilder();
                        foreach (PropertyTemplate pt in (obj as Row).PropertiesTemplates)
                        {
                            string captionProp = pt.Name;
                            if (pt != null && pt.Saveble)
                            {
                                // Properties with neither a Name change nor a Name_F change are
                                // skipped before the permission check. Unchanged properties
                                // therefore never raise AccessDeniedException.
                                FieldChange ch = obj.GetChange(captionProp);

                                FieldChange chStatus = obj.GetChange(captionProp + "_F");
                                if (ch == null && chStatus == null)
                                {
                                    continue;
                                }

                                PropertyPermissions pp = pt.GetPermission(connector.CurrentUser);
                                if (pp != null && !pp.Edit)
                                    throw new AccessDeniedException(obj, AccessDeniedType.Edit, string.Format("Ошибка сохранения свойства '{0}'. Нет прав на изменение свойства", pt.Caption));


                                // The value is read after the permission check. Unlike insert,
                                // nulls are written here and become DBNull.
                                object value = (obj as IElementWithProperties).GetDBValue(captionProp);

                                if (ch != null || chStatus != null)
                                {
                                    fieldsParams.Append(", ");
                                    fieldsParams.Append(captionProp);
                                    fieldsParams.Append(" = ");
                                    string param = "@" + captionProp + idAbs.ToString();
                                    fieldsParams.Append(param);
                                    DbParameter dbparam = CreateParam(param, value);
                                    parametrs.Add(dbparam);
                                }

                                if (chapter.SaveFlags && (ch != null || chStatus != null))
                                {
                                    PropertyFlags flags = (obj as IElementWithProperties).GetPropertyFlags(captionProp);
                                    flags = (PropertyFlags)FlagsHelper.ResetFlag(flags, PropertyFlags.Property);
                                    flags = (PropertyFlags)FlagsHelper.ResetFlag(flags, PropertyFlags.Selected);
                                    value = (int)flags;
                                    fieldsParams.Append(", ");
                                    string f = captionProp + "_F";
                                    fieldsParams.Append(f);
                                    fieldsParams.Append(" = ");
                                    string param = "@" + f + idAbs.ToString();
                                    fieldsParams.Append(param);
                                    DbParameter dbparam = CreateParam(param, value);
                                    parametrs.Add(dbparam);
                                }

                                if (pt.MultiValue && (ch != null || chStatus != null))
                                {
                                    IMultiValue mv = (obj as IElementWithProperties).GetFieldValue(captionProp) as IMultiValue;
                                    value = mv.GetFieldStringValue();
                                    fieldsParams.Append(", ");
                                    string f = captionProp + "_V";
                                    fieldsParams.Append(f);
                                    fieldsParams.Append(" = ");
                                    string param = "@" + f + idAbs.ToString();
                                    fieldsParams.Append(param);
                                    DbParameter dbparam = CreateParam(param, value);
                                    parametrs.Add(dbparam);
                                }
                                if (pt.SaveLinkCaptions && (ch != null || chStatus != null))
                                {
                                    value = (obj as IElementWithProperties).GetPropertyCaption(captionProp);
                                    fieldsParams.Append(", ");
                                    string f = captionProp + "_C";
                                    fieldsParams.Append(f);
                                    fieldsParams.Append(" = ");
                                    string param = "@" + f + idAbs.ToString();
                                    fieldsParams.Append(param);
                                    DbParameter dbparam = CreateParam(param, value);
                                    parametrs.Add(dbparam);
                                }
                            }
                        }
                        // For Id 17 the fragments read , Price = @Price17, Price_F = @Price_F17.
                        fieldsTmp = fieldsParams.ToString();
                    }
                }
                ObjectLoadFields ol = GetObjectLoadFields(chapter);
                // The WHERE clause targets @OldId plus the suffix, for example @OldId17, which the
                // caller must add to the command.
                statement = string.Format(@"{0} {1} WHERE ((`Id` = @OldId{2}))", ol.GetUpdateStatement(idAbs, parametrs.ToDictionary(x => x.ParameterName)), fieldsTmp, idAbs);
            }
            return statement;
        }



        #endregion Members

        /// <summary>
        /// Creates a parameter.
        /// </summary>
        /// <param name="value">The value.</param>
        string ILocalConnectorHelper.CreateParam(object value)
        {
            // The explicit interface members forward to the static overloads, so callers that hold
            // only ILocalConnectorHelper get the same behavior.
            return LocalConnectorHelper.CreateParam(value);
        }

        /// <summary>
        /// Creates a parameter.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        string ILocalConnectorHelper.CreateParam(DbType type, object value)
        {
            return LocalConnectorHelper.CreateParam(type, value);
        }

        /// <summary>
        /// Creates a parameter.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        DbParameter ILocalConnectorHelper.CreateParam(string name, object value)
        {
            return LocalConnectorHelper.CreateParam(name, value);
        }

        /// <summary>
        /// Creates a parameter.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="name">The name.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        DbParameter ILocalConnectorHelper.CreateParam(DbType type, string name, object value)
        {
            return LocalConnectorHelper.CreateParam(type, name, value);
        }


        /// <summary>
        /// Empties both static caches for every helper instance. The next lookup for each table
        /// rebuilds its entry from the current schema.
        /// </summary>
        public void Clear()
        {
            LocalConnectorHelper.objectLoadFields.Clear();
            LocalConnectorHelper.linkLoadFields.Clear();
        }

        /// <summary>
        /// Returns the column set and INSERT prefixes for a chapter's object table, taken from the
        /// static cache when the table name is already present.
        /// </summary>
        public ObjectLoadFields GetObjectLoadFields(ICustomTableChapter ch)
        {
            lock (this)
            {
                ObjectLoadFields loadFields = null;
                // A chapter object flagged New gets a new ObjectLoadFields with no table name,
                // fields or statements set here, and nothing is cached for it.
                if (ch != null && (ch as ObjectBase).FlagExist(ObjectFlags.New)) return new ObjectLoadFields();

                // The cache key is the table name, so chapters that map to the same table share
                // one entry.
                string strName = DatabaseHelper.GetTableName(ch as BaseChapter);

                // On a hit the cached instance is returned as it is and shared by all callers.
                if (LocalConnectorHelper.objectLoadFields.TryGetValue(strName, out loadFields))
                {
                }
                else
                {
                    loadFields = new ObjectLoadFields();
                    loadFields.TableName = strName;

                    // Only a ChapterElement that is not a KoefChapter is described and cached. A
                    // null chapter, a KoefChapter or any other chapter gets default flags and is
                    // rebuilt on every call.
                    if (ch != null)
                    {
                        var Chapter = ch as ChapterElement;
                        if (Chapter != null && !(Chapter is KoefChapter))
                        {
                            // Registry chapters switch off ProductId, VersionId, ParentId, UserId,
                            // Permission, Deleted1 and ReplacedId, whatever their other settings.
                            var cr = Chapter is RegistrChapter;
                            loadFields.MainProductId = !String.IsNullOrEmpty(Chapter.KeyChapter);
                            loadFields.ProductId = true;
                            loadFields.VersionId = true;
                            // For example, a non-registry Product chapter with no KeyChapter and
                            // no sub-chapters, not Nested and not in User edit mode, gets
                            // ProductId, VersionId and ParentId but not MainProductId, ChapterId
                            // or UserId.
                            loadFields.ProductId = (Chapter.ChapterType == ChapterType.Product) && cr == false;
                            loadFields.VersionId = (Chapter.ChapterType == ChapterType.Product) && cr == false;
                            loadFields.TypeId = false;
                            loadFields.ObjectData = true;
                            loadFields.ParentObjId = true;
                            // ChapterId is stored only when the chapter has sub-chapters. ParentId
                            // is stored only when the chapter is not Nested.
                            loadFields.ChapterId = Chapter.GetSubChapters().Count > 0;
                            loadFields.ParentId = Chapter.BaseChapterFlags.HasFlag(BaseChapterFlagsEnum.Nested) == false && cr == false;
                            loadFields.ObjectFlags = true;
                            loadFields.PartId = false;
                            loadFields.OwnerId = true;
                            loadFields.UserId = Chapter.ChapterEditMode == EditMode.User && cr == false;
                            loadFields.CreationTime = true;
                            loadFields.ChangedTime = true;
                            loadFields.PrevId = false;
                            loadFields.NextId = false;
                            loadFields.Version = true;
                            // Permission and Deleted1 follow CanSetPermissions and CanLock, and
                            // UserId follows the User edit mode.
                            loadFields.Permission = Chapter.OptimizationOptions.CanSetPermissions && cr == false;
                            loadFields.Deleted1 = Chapter.OptimizationOptions.CanLock && cr == false;
                            // ReplacedId is dropped for Temporal chapters, DocumentID and
                            // DocumentType follow CreateByDocuments, and ParentLinkId needs at
                            // least one parent link chapter.
                            loadFields.ReplacedId = Chapter.BaseChapterFlags.HasFlag(BaseChapterFlagsEnum.Temporal) == false && cr == false;
                            loadFields.DocumentID = Chapter.OptimizationOptions.CreateByDocuments;
                            loadFields.DocumentType = Chapter.OptimizationOptions.CreateByDocuments;
                            loadFields.ParentLinkId = Chapter.ParentLinksChapters.Count > 0;

                            // The entry is stored before Fields and the statements are filled in,
                            // and the same instance is completed below.
                            objectLoadFields[strName] = loadFields;
                        }
                    }
                    // Fields lists the chosen columns in this fixed order. Id and ObjectId are not
                    // set above, so they keep the initial values of ObjectLoadFields.
                    if (loadFields.Id) loadFields.Fields.Add("Id", null);
                    if (loadFields.MainProductId) loadFields.Fields.Add("MainProductId", null);
                    if (loadFields.ObjectId) loadFields.Fields.Add("ObjectId", null);
                    if (loadFields.ProductId) loadFields.Fields.Add("ProductId", null);
                    if (loadFields.VersionId) loadFields.Fields.Add("VersionId", null);
                    if (loadFields.TypeId) loadFields.Fields.Add("TypeId", null);
                    if (loadFields.ObjectData) loadFields.Fields.Add("ObjectData", null);
                    if (loadFields.ParentObjId) loadFields.Fields.Add("ParentObjId", null);
                    if (loadFields.ChapterId) loadFields.Fields.Add("ChapterId", null);
                    if (loadFields.ParentId) loadFields.Fields.Add("ParentId", null);
                    if (loadFields.ObjectFlags) loadFields.Fields.Add("ObjectFlags", null);
                    if (loadFields.PartId) loadFields.Fields.Add("PartId", null);
                    if (loadFields.OwnerId) loadFields.Fields.Add("OwnerId", null);
                    if (loadFields.UserId) loadFields.Fields.Add("UserId", null);
                    if (loadFields.CreationTime) loadFields.Fields.Add("CreationTime", null);
                    if (loadFields.ChangedTime) loadFields.Fields.Add("ChangedTime", null);
                    if (loadFields.PrevId) loadFields.Fields.Add("PrevId", null);
                    if (loadFields.NextId) loadFields.Fields.Add("NextId", null);
                    if (loadFields.Version) loadFields.Fields.Add("Version", null);
                    if (loadFields.Permission) loadFields.Fields.Add("Permission", null);
                    if (loadFields.Deleted1) loadFields.Fields.Add("Deleted1", null);
                    if (loadFields.ReplacedId) loadFields.Fields.Add("ReplacedId", null);
                    if (loadFields.ParentLinkId) loadFields.Fields.Add("ParentLinkId", null);
                    if (loadFields.DocumentID) loadFields.Fields.Add("DocumentID", null);
                    if (loadFields.DocumentType) loadFields.Fields.Add("DocumentType", null);

                    // GetInsertStatement returns the column prefix and the values prefix as
                    // elements 0 and 1, which GetSaveRowStatement later completes.
                    var stmts = loadFields.GetInsertStatement(null);
                    loadFields.InsertStatement = stmts[0];
                    loadFields.InsertStatementValues = stmts[1];

                }
                return loadFields;
            }
        }





        /// <summary>
        /// Builds and caches the column flags and INSERT prefixes for a link template's table, the
        /// link counterpart of GetObjectLoadFields.
        /// </summary>
        public LinkLoadFields GetLinkLoadFields(LinkTemplate lt)
        {
            lock (this)
            {
                LinkLoadFields loadFields = null;
                // Links are cached by table name, so templates that share a table share the entry
                // built for the first of them.
                string strName = DatabaseHelper.GetTableName(lt);
                if (strName == "")
                {
                }
                // For an empty table name nothing is built and the result is null.
                if (strName != "")
                {
                    if (LocalConnectorHelper.linkLoadFields.TryGetValue(strName, out loadFields))
                    {

                    }
                    else
                    {
                        loadFields = new LinkLoadFields();
                        loadFields.TableName = strName;
                        // Without a template the flags keep the initial values of LinkLoadFields,
                        // and the result is not cached, so it is rebuilt on each call.
                        if (lt != null)
                        {
                            if (lt != null)
                            {

                                loadFields.Id = true;
                                loadFields.ObjectId = true;
                                loadFields.TypeId = false;
                                // The ReplacedId, SubstituteId and document columns follow the
                                // template's OptimizationOptions.
                                loadFields.ReplacedId = lt.OptimizationOptions.CanReplace;
                                loadFields.SubstituteId = lt.OptimizationOptions.CanSubstitute;
                                loadFields.ParentObjId = true;
                                loadFields.ParentChapterId = false;
                                loadFields.ChildObjId = true;
                                loadFields.ChildChapterId = false;
                                loadFields.ObjectData = true;
                                loadFields.ObjectFlags = true;
                                loadFields.PartId = false;
                                loadFields.CreationTime = true;
                                loadFields.DocumentID = lt.OptimizationOptions.CreateByDocuments;
                                loadFields.DocumentType = lt.OptimizationOptions.CreateByDocuments;
                                // lt.ParentChapter must be set, because its edit mode decides
                                // UserId.
                                loadFields.UserId = lt.ParentChapter.ChapterEditMode == EditMode.User;
                                linkLoadFields[strName] = loadFields;
                            }
                        }
                        // Fields uses the same column order as the INSERT text built below.
                        if (loadFields.Id) loadFields.Fields.Add("Id", null);
                        if (loadFields.ObjectId) loadFields.Fields.Add("ObjectId", null);
                        if (loadFields.TypeId) loadFields.Fields.Add("TypeId", null);
                        if (loadFields.ReplacedId) loadFields.Fields.Add("ReplacedId", null);
                        if (loadFields.SubstituteId) loadFields.Fields.Add("SubstituteId", null);
                        if (loadFields.ObjectData) loadFields.Fields.Add("ObjectData", null);
                        if (loadFields.ParentObjId) loadFields.Fields.Add("ParentObjId", null);
                        if (loadFields.ParentChapterId) loadFields.Fields.Add("ParentChapterId", null);
                        if (loadFields.ChildObjId) loadFields.Fields.Add("ChildObjId", null);
                        if (loadFields.ChildChapterId) loadFields.Fields.Add("ChildChapterId", null);
                        if (loadFields.ObjectFlags) loadFields.Fields.Add("ObjectFlags", null);
                        if (loadFields.PartId) loadFields.Fields.Add("PartId", null);
                        if (loadFields.CreationTime) loadFields.Fields.Add("CreationTime", null);
                        if (loadFields.DocumentID) loadFields.Fields.Add("DocumentID", null);
                        if (loadFields.DocumentType) loadFields.Fields.Add("DocumentType", null);
                        if (loadFields.UserId) loadFields.Fields.Add("UserId", null);

                        StringBuilder insertStatement = new StringBuilder();
                        StringBuilder insertStatementValues = new StringBuilder();

                        // Each enabled column appends `Name`, to the column list and @Name, to the
                        // values list, which keeps the two lists in step.
                        insertStatement.Append(string.Format(@"INSERT INTO `{0}` ( ", strName));
                        insertStatementValues.Append("VALUES (");

                        if (loadFields.Id)
                        {
                            insertStatement.Append("`Id`, ");
                            insertStatementValues.Append("@Id, ");
                        }

                        if (loadFields.ObjectId)
                        {
                            insertStatement.Append("`ObjectId`, ");
                            insertStatementValues.Append("@ObjectId, ");
                        }

                        if (loadFields.TypeId)
                        {
                            insertStatement.Append("`TypeId`, ");
                            insertStatementValues.Append("@TypeId, ");
                        }

                        if (loadFields.ReplacedId)
                        {
                            insertStatement.Append("`ReplacedId`, ");
                            insertStatementValues.Append("@ReplacedId, ");
                        }
                        if (loadFields.SubstituteId)
                        {
                            insertStatement.Append("`SubstituteId`, ");
                            insertStatementValues.Append("@SubstituteId, ");
                        }

                        if (loadFields.ObjectData)
                        {
                            insertStatement.Append("`ObjectData`, ");
                            insertStatementValues.Append("@ObjectData, ");
                        }

                        if (loadFields.ParentObjId)
                        {
                            insertStatement.Append("`ParentObjId`, ");
                            insertStatementValues.Append("@ParentObjId, ");
                        }

                        if (loadFields.ParentChapterId)
                        {
                            insertStatement.Append("`ParentChapterId`, ");
                            insertStatementValues.Append("@ParentChapterId, ");
                        }

                        if (loadFields.ChildObjId)
                        {
                            insertStatement.Append("`ChildObjId`, ");
                            insertStatementValues.Append("@ChildObjId, ");
                        }

                        if (loadFields.ChildChapterId)
                        {
                            insertStatement.Append("`ChildChapterId`, ");
                            insertStatementValues.Append("@ChildChapterId, ");
                        }

                        if (loadFields.ObjectFlags)
                        {
                            insertStatement.Append("`ObjectFlags`, ");
                            insertStatementValues.Append("@ObjectFlags, ");
                        }

                        if (loadFields.PartId)
                        {
                            insertStatement.Append("`PartId`, ");
                            insertStatementValues.Append("@PartId, ");
                        }

                        if (loadFields.CreationTime)
                        {
                            insertStatement.Append("`CreationTime`, ");
                            insertStatementValues.Append("@CreationTime, ");
                        }

                        if (loadFields.DocumentID)
                        {
                            insertStatement.Append("`DocumentID`, ");
                            insertStatementValues.Append("@DocumentID, ");
                        }

                        if (loadFields.DocumentType)
                        {
                            insertStatement.Append("`DocumentType`, ");
                            insertStatementValues.Append("@DocumentType, ");
                        }

                        if (loadFields.UserId)
                        {
                            insertStatement.Append("`UserId`, ");
                            insertStatementValues.Append("@UserId, ");
                        }

                        // The trailing ", " is trimmed and no closing parenthesis is added. If
                        // only Id, ObjectId and CreationTime were on, the results would be INSERT
                        // INTO `T` ( `Id`, `ObjectId`, `CreationTime` and VALUES (@Id, @ObjectId,
                        // @CreationTime. GetSaveLinkStatement then appends the property columns
                        // and closes both.
                        loadFields.InsertStatement = insertStatement.ToString().TrimEnd(new char[] { ' ' }).TrimEnd(new char[] { ',' });
                        loadFields.InsertStatementValues = insertStatementValues.ToString().TrimEnd(new char[] { ' ' }).TrimEnd(new char[] { ',' });
                    }
                }
                // A cache hit returns the shared instance, so any change made to it is seen by
                // every later caller.
                return loadFields;
            }
        }

    }
}
