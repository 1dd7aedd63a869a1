/*
 * QuerySelector builds SQL text over the Objects and Links tables and their property tables,
 * working with the database through Connector. GetSelectString is the core step: for one table
 * role (base object, link, child, parent, virtual parent or property target) it returns a column
 * list, a FROM/JOIN fragment and the number of parentheses that fragment needs.
 * GetSelectObjectString1 and GetSelectLinkString1 chain several such calls into one SELECT,
 * putting all opening parentheses right after FROM and closing one after each fragment. The
 * DbParameter list passed by ref gathers the parameters of every call. GetOrderString and
 * GetGroupByString give the sort and grouping text, and the four GetCheckOut/GetCreateNew methods
 * give INSERT…SELECT statements that copy link rows and their property rows under new ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Calculation.Database;
using Calculation.Database.Service;
using Service;
using System.Data;
using System.Data.Common;
using Calculation.Interfaces;

namespace CalculationServer
{
    public class QuerySelector
    {
        /// <summary>
        /// Null until set, and GetSelectString reads Connector.LC, so every select builder that
        /// reaches it needs this set first or it throws a NullReferenceException.
        /// </summary>
        private LocalConnectorBase connector=null;

        /// <summary>
        /// Объект позволяющий работать с базой данных
        /// </summary>
        public LocalConnectorBase Connector
        {
            get { return connector; }
            set { connector = value; }
        }
        
        /// <summary>
        /// Строка сортировки данных
        /// </summary>
        public string GetOrderString(Query q, ChapterElement chap)
        {
            // Returns only the sort terms, joined by " , ", with no ORDER BY keyword, and an empty
            // string when the query has no sort conditions.
            StringBuilder b = new StringBuilder();
            //Проверяем есть ли сортировка для запроса
            if (q.SortConditions != null && q.SortConditions.Length > 0)
            {
                //Таблица по умолчанию
                string searchTable = "Objects";
                //Если не родительский класс
                if (chap != null)
                {
                    //Если не кастомный, значит там есть таблица propObject, которую нужно сортировать
                    if (!((ICustomTableChapter)chap).IsCustom)
                    {
                       // For a chapter that is not custom, GetSelectString joins its property
                       // table under the alias "ObjectsProp", so property sorts must name that
                       // alias. A custom chapter keeps its properties in its own table, aliased
                       // "Objects". The cast throws if chap does not implement
                       // ICustomTableChapter.
                       searchTable = "ObjectsProp";
                    }
                }

                // tname carries over between iterations: once a condition sets TableName, later
                // conditions without one reuse it. For example, [Field Id on "Links", Field Name
                // with no table] gives " Links.Id … ,  Links.Name …".
                string tname = "Objects";

                for (int i = 0; i < q.SortConditions.Length; i++)
                {
                    SortCondition sc = q.SortConditions[i];

                    if(sc.TableName != null) tname = sc.TableName;

                    // A condition without PropertyName sorts on a fixed field of tname. A
                    // condition with one sorts on the property column of searchTable, and its own
                    // TableName is then ignored.
                    if (sc.PropertyName == null)
                    {
                        b.Append(string.Format(" {0}.", tname));
                        b.Append(sc.Field.ToString());
                    }
                    else
                    {
                        b.Append(" ");
                        b.Append(searchTable);
                        b.Append(".");
                        b.Append(sc.PropertyName);
                    }
                    b.Append(" ");
                    // The enum name of SortOrder is written as the SQL direction word, so its
                    // member names must be valid SQL sort keywords.
                    b.Append(sc.SortOrder.ToString());
                    if (i != q.SortConditions.Length - 1) b.Append(" , ");
                }
            }
            return b.ToString();
        }


        /// <summary>
        /// The result ends in " WHERE ", or in "AND " after the user check, so it is a full
        /// statement only once the caller adds a condition. items is returned empty. props lists
        /// the auto-loaded property names in the order their columns were added.
        /// </summary>
        public string GetSelectObjectString1(Query q, ChapterElement chap, 
            out Dictionary<string, int> items, int userId, DateTime date, out List<string> props, out List<DbParameter> parametrs, bool checkUser)
        {
            props = new List<string>();
            parametrs = new List<DbParameter>();
           
            items = new Dictionary<string, int>();
            StringBuilder sb = new StringBuilder();
            StringBuilder partSB = new StringBuilder();
            StringBuilder whereSB = new StringBuilder();


            sb.Append("SELECT ");
            partSB.Append(" FROM ");

            string selectPart; string tablePart;
            string objectTableName;

            // Base object columns are aliased Object_<field>. objectTableName receives the alias
            // that holds the object's property columns: "ObjectsProp" for a chapter that is not
            // custom, "Objects" for a custom one. The property joins below join from that alias.
            int count = GetSelectString(q, null, chap, "Objects", "Object", "", userId, date, false, GetObjectType.None, "", out selectPart, out tablePart, out objectTableName, ref parametrs);
            sb.Append(selectPart);
            
            // All opening parentheses go into partSB right after " FROM ", ahead of every fragment
            // in whereSB. Each fragment is then closed by its own ")" and the one after it. Traced
            // for MSSQL with one non-custom chapter and one auto-loaded property: counts 1 and 2
            // give "FROM (((", then " ( Objects AS Objects ) LEFT JOIN … )", then " LEFT JOIN … )
            // LEFT JOIN … )", which balances.
            AddSkobki(partSB, count);

           
            whereSB.Append(tablePart);
            if(count > 0)whereSB.Append(")");

            //Все свойства подключаем
            if (chap != null)
            {
                foreach (PropertyTemplate p in chap.Properties)
                {
                    // && binds tighter than ||, so this reads p.AutoLoad || (q != null &&
                    // q.AutoLoadProperty(p.Name)). A null query still loads AutoLoad properties.
                    if (p.AutoLoad || q != null && q.AutoLoadProperty(p.Name))
                    {
                        string propName = p.Name;
                        string propTableName = p.Name + "Table";
                        props.Add(propName);

                        sb.Append(", ");

                        string propTableNameAs;

                        // The property's target chapter decides which columns and which property
                        // table the join uses. A SelectionChapter contributes its
                        // SelectionTypeChapter. Reassigning chap does not disturb the foreach,
                        // because the original chap.Properties was evaluated when the loop began.
                        if (p.PropertyChapter is SelectionChapter)
                        {
                            chap = (p.PropertyChapter as SelectionChapter).SelectionTypeChapter;
                        }
                        else
                        {
                            chap = p.PropertyChapter as ChapterElement;
                        }
                      
                        //Get - PropObjects
                        count = GetSelectString(q, null, chap, propTableName, propTableName, objectTableName, userId, date, false,
                                                        GetObjectType.GetProperty, propName, out selectPart, out tablePart, out propTableNameAs, ref parametrs);
                        // For a property named Color, selectPart holds ColorTable_<field> columns.
                        // The fragment joins Objects as ColorTable on ObjectsProp.Color =
                        // ColorTable.ObjectId, adds the draft/user check, and on MSSQL also LEFT
                        // JOINs the target's property table as ColorTableProp.
                        sb.Append(selectPart);
                        AddSkobki(partSB, count);

                        whereSB.Append(tablePart);
                        if(count > 0)whereSB.Append(")");
                    }
                }
            }

            whereSB.Append(" WHERE "); 
            // userId is formatted straight into the text. The predicate keeps rows of userId only
            // when Id is negative and rows of other users only when Id is positive, so a row with
            // Id 0 never passes.
            if (checkUser) whereSB.AppendFormat("((Objects.UserId = {0} AND Objects.Id < 0) OR (Objects.UserId <> {0} AND Objects.Id > 0)) AND ", userId);
            // Assembly order: SELECT and all columns, then FROM with the stacked parentheses, then
            // every table fragment, then WHERE. The separate builders let the parentheses precede
            // the first table even though their count is known only after each GetSelectString
            // call.
            sb.Append(partSB.ToString());
            sb.Append(whereSB.ToString());

            // 2. Составили полный запрос
            return sb.ToString();

        }

        /// <summary>
        /// Column names of a template's property table in a fixed order. Example: Price (saveable)
        /// and Tags (saveable, multi-value) give ParentObjId, Price, Price_F, Tags, Tags_F, Tags_V.
        /// A property that is not saveable but is multi-value still adds its _V name. Caption (_C)
        /// columns are not listed.
        /// </summary>
        public List<string> GetPropNames(LinkTemplate template)
        {
            List<string> res = new List<string>();
            res.Add("ParentObjId");
            foreach (PropertyTemplate prop in template.Properties)
            {
                if (prop.Saveble)
                {
                    res.Add(prop.Name);
                    res.Add(prop.Name + "_F");
                }
                if (prop.MultiValue) res.Add(prop.Name + "_V");
            }
            return res;
        }

        private Dictionary<string, SelectField> GetQueryFields(Query q, LinkTemplate template, ChapterElement chap, GetObjectType type)
        {
            Dictionary<string, SelectField> fields = null;
            // A null result means no field selection, and GetSelectString then keeps every
            // property template.
            if (q.Fields == null) return fields;

            switch (type)
            {
                // When both chap and template are given, the Link fields win because they are
                // assigned second.
                case GetObjectType.None:
                    if(chap != null) fields = q.GetFields(ConditionType.Object);
                    if(template != null) fields = q.GetFields(ConditionType.Link);
                    break;
                case GetObjectType.GetParent:
                    fields = q.GetFields(ConditionType.Parent);
                    break;
                case GetObjectType.GetChild:
                    fields = q.GetFields(ConditionType.Object);
                    break;
                // Property joins never filter by query fields, so a property target always brings
                // all of its saveable property columns.
                case GetObjectType.GetProperty:
                    break;
                case GetObjectType.GetVirtualParent:
                    fields = q.GetFields(ConditionType.Parent);
                    break;
            }
            
            return fields;
        }

        /// <summary>
        /// The alias is the ConditionType name. ToString gives the canonical "Objects", "Links" or
        /// "Parent", the aliases of the FROM clause.
        /// </summary>
        public string GetGroupByString(Query q)
        {
            // Unlike GetOrderString, the text includes the GROUP BY keyword. It is empty when the
            // query has no group fields. Two fields give " GROUP BY A.x, B.y", with no comma
            // before the first.
            string result = "";

            if (q.GroupBy != null && q.GroupBy.Length > 0)
            {
                result += " GROUP BY ";

                for (int i = 0; i < q.GroupBy.Length; i++)
                {
                    GroupField virtualField = q.GroupBy[i];

                    string tableName = virtualField.ConditionType.ToString();

                    if (i != 0)
                    {
                        result += ", ";
                    }

                    result += string.Format("{0}.{1}", tableName, virtualField.Name);
                }
            }
            return result;
        }

        /// <summary>
        /// Pass template for a link row or chap for an object row. When template is non-null, chap
        /// is not read for tables and type has no effect on the joins. tableNameAs aliases the main
        /// table, propNameAs prefixes the column aliases, and leftTable is the alias the join
        /// starts from. On MSSQL the return value counts the LEFT JOINs that need an opening
        /// parenthesis from the caller; on other databases it is always 0.
        /// </summary>
        public int GetSelectString(Query q, LinkTemplate template, ChapterElement chap, 
            string tableNameAs, string propNameAs, string leftTable, int userId, DateTime date, bool product, GetObjectType type, string linkPropName,
            out string selectStr, out string tablesStr, out string linktableNameAs, ref List<DbParameter> parametrs)
        {
            //Для ои установим признак что надо читать черновики
            bool loadIncomplete = true;
            // Chapters in Single edit mode leave checkTotalUser empty, so their joins carry no
            // draft/user condition.
            if (chap != null && chap.ChapterEditMode == EditMode.Single)
            {
                loadIncomplete = false;
            }
            // The named "CreationTime" parameter goes into the shared list only for databases
            // other than MSSQL. The name check keeps several calls on one list from adding it more
            // than once. tableDate is the text for date that the CreationTime comparisons below
            // embed.
            var parObjIdParam = LocalConnectorHelper.CreateParam(DbType.DateTime, "CreationTime", date);
          
            string tableDate = LocalConnectorHelper.CreateParam(DbType.DateTime, date);

            if (DatabaseHelper.DBType != DBType.MSSQL)
            {
                var same = false;
                foreach (var prm in parametrs)
                {
                    if (prm.ParameterName == "CreationTime")
                    {
                        same = true;
                        break;
                    }
                }
                if (!same) parametrs.Add(parObjIdParam);
            }
            
            string tableName = "";
            bool customTable = false;
            string[] queryFields = null;
            string prefix = null;

            // Property columns default to the "<alias>Prop" join alias. Custom tables reset it to
            // tableNameAs, because their property columns sit in the same row as the base fields.
            linktableNameAs = tableNameAs + "Prop";
            string propTableNameAs = propNameAs + "Prop";

            PropertyTemplateList propTemplates = null;
            // Flag (_F) columns are read by default. A custom table reads them only when its
            // SaveFlags option is set.
            bool saveF = true;

            StringBuilder selectSb = new StringBuilder();
            StringBuilder tableSb = new StringBuilder();

            if (template != null)
            {
                tableName = "Links";
                customTable = template.IsCustomTable();

                LinkLoadFields fields = Connector.LC.GetLinkLoadFields(template);
                queryFields = fields.Fields.Keys.ToArray();

                propTemplates = template.Properties;

                // For a template that is not custom, prefix is its separate property table, which
                // is joined to Links by ParentObjId. For a custom one, prefix is only the alias,
                // and the base table itself becomes the template's table.
                if (!customTable) prefix = DatabaseHelper.GetTableName(template);
                else
                {
                    prefix = tableNameAs;
                    saveF = template.OptimizationOptions.SaveFlags;
                }

                if (customTable)
                {
                    tableName = DatabaseHelper.GetTableName(template);
                    linktableNameAs = tableNameAs;
                }
            }
            else
            {
                tableName = "Objects";

                // The load field list comes from Connector.LC even when chap is null. A null
                // chapter leaves propTemplates null, so no property columns or property join are
                // added.
                ObjectLoadFields fields = Connector.LC.GetObjectLoadFields(chap);
                queryFields = fields.Fields.Keys.ToArray();
              
                if (chap != null)
                {
                    customTable = ((ICustomTableChapter)chap).IsCustom;
                    propTemplates = chap.Properties;
               
                    if (!customTable) prefix = DatabaseHelper.GetTableName(chap); else { prefix = tableNameAs; saveF = ((ICustomTableChapter)chap).SaveFlags; }

                    if (customTable)
                    {
                        tableName = DatabaseHelper.GetTableName(chap);
                        linktableNameAs = tableNameAs;
                    }
                }
            }

            bool group = false;

            // A null query is treated as having no grouping, and every column is then selected
            // plainly.
            if (q != null)
            {
                group = q.HasGroups;
            }

            //Устанавливаем поля которые будут возвращены
            if (!group || type == GetObjectType.GetProperty)
            {
                bool prevAppended = false;
                for (int i = 0; i < queryFields.Length; i++)
                {
                    if (prevAppended) selectSb.Append(",");

                    prevAppended = true;

                    string queryFieldName = queryFields[i];

                    string queryTableName = queryFieldName;

                    //Группировка данных требует минимум это
                    if (!group)
                        selectSb.AppendFormat(" {0}.{1} AS {2}_{3}", tableNameAs, queryTableName, propNameAs, queryFields[i]);
                    else
                    {
                        if (queryFieldName != "ObjectData")
                            selectSb.AppendFormat(" MAX({0}.{1}) AS {2}_{3}", tableNameAs, queryTableName, propNameAs, queryFields[i]);
                        else
                            prevAppended = false;
                    }
                }
            }

            if (propTemplates != null)
            {
                // The comma is needed only when base columns were written just before.
                if (!group || type == GetObjectType.GetProperty) selectSb.Append(",");
                //Сгруппим по родителю
                if (group) selectSb.Append("MAX("); 
                // The _PropsStart and _PropsEnd columns both carry the property row's key,
                // ParentObjId, or Id for a custom table. All property columns of this role lie
                // between them in the result.
                selectSb.Append(linktableNameAs);

                if (!customTable)
                {
                    selectSb.Append(".ParentObjId ");
                }
                else
                {
                    selectSb.Append(".Id ");
                }
                if (group) selectSb.Append(")");
                selectSb.Append(" AS ");
                selectSb.Append(propTableNameAs);
                selectSb.Append("_PropsStart");


                Dictionary<string, SelectField> fields = null;
                //Если есть таблицы
                if (q != null)
                {
                    fields = GetQueryFields(q, template, chap, type);
                }

                // Keeping only templates named in fields also makes fields[prop.Name] below safe
                // from KeyNotFoundException.
                if (fields != null)
                {
                    PropertyTemplateList propFields = new PropertyTemplateList();
                    foreach (PropertyTemplate prop in propTemplates)
                    {
                        //Если мы выбираем поля
                        if (fields.ContainsKey(prop.Name))
                        {
                            //Добавим проперть в проперти темплейт лист, иначе не получим при заполнении
                            propFields.Add(prop);
                        }
                    }
                    propTemplates = propFields;
                }

                // Starts true because the _PropsStart column was just written and the first
                // property needs a separating comma.
                bool anyPropAppend = true;
         
                //Заполняем своства
                foreach (PropertyTemplate prop in propTemplates)
                {
                    // Only saveable properties have columns, matching GetPropNames.
                    if (prop.Saveble)
                    {
                        SelectField selectField = null;
                        if (fields != null) selectField = fields[prop.Name];

                        string propName = prop.Name;

                        if (anyPropAppend) selectSb.Append(",");

                        string strSelect = "";

                        // Default form: MAX under grouping, plain otherwise. A selected field
                        // below replaces it, so FieldType.Select yields a plain column even in a
                        // grouped query.
                        if (group)
                            strSelect = string.Format(" MAX({0}.{1}) AS {2}_{3}", linktableNameAs, propName, propTableNameAs, propName);
                        else
                            strSelect = string.Format(" {0}.{1} AS {2}_{3}", linktableNameAs, propName, propTableNameAs, propName);

                        anyPropAppend = true;

                        //Проверял выбранное поле, нужно!
                        if (selectField != null)
                        {
                            switch (selectField.FieldType)
                            {
                                case FieldType.NotSelect:
                                    // NotSelect writes nothing for the value. The comma already
                                    // written serves the next column that is written.
                                    strSelect = "";
                                    anyPropAppend = false;
                                    break;
                                case FieldType.Select:
                                    strSelect = string.Format(" {0}.{1} AS {2}_{3}", linktableNameAs, propName, propTableNameAs, propName);
                                    break;
                                case FieldType.Sum:
                                    strSelect = string.Format(" SUM({0}.{1}) AS {2}_{3}", linktableNameAs, propName, propTableNameAs, propName);
                                    break;
                                case FieldType.Avg:
                                    strSelect = string.Format(" AVG({0}.{1}) AS {2}_{3}", linktableNameAs, propName, propTableNameAs, propName);
                                    break;
                                case FieldType.Count:
                                    strSelect = string.Format(" COUNT({0}.{1}) AS {2}_{3}", linktableNameAs, propName, propTableNameAs, propName);
                                    break;
                                case FieldType.Min:
                                    strSelect = string.Format(" MIN({0}.{1}) AS {2}_{3}", linktableNameAs, propName, propTableNameAs, propName);
                                    break;
                                case FieldType.Max:
                                    strSelect = string.Format(" MAX({0}.{1}) AS {2}_{3}", linktableNameAs, propName, propTableNameAs, propName);
                                    break;
                            }
                        }

                        selectSb.Append(strSelect);

                        // Flags, captions and multi-values are loaded only without grouping. A
                        // grouped query gets just the value column, aggregated or chosen by its
                        // field type.
                        if (q == null || !q.HasGroups)
                        {
                            if (saveF)
                            {
                                //Загружаем Флаги
                                if (anyPropAppend) selectSb.Append(", ");
                                // Example: property Price on alias ObjectsProp with prefix
                                // ObjectProp gives " ObjectsProp.Price_F AS ObjectProp_Price_F".
                                selectSb.AppendFormat(" {0}.{1}_F AS {2}_{3}_F", linktableNameAs, propName, propTableNameAs, propName);
                                anyPropAppend = true;
                            }
                            //Загружаем SaveLinkCaptions
                            if (prop.SaveLinkCaptions)
                            {
                                if (anyPropAppend) selectSb.Append(",");
                                selectSb.AppendFormat(" {0}.{1}_C AS {2}_{3}_C", linktableNameAs, propName, propTableNameAs, propName);
                                anyPropAppend = true;
                            }


                            //Загружаем ПолтиЗначения
                            if (prop.MultiValue)
                            {
                                if (anyPropAppend) selectSb.Append(",");
                                selectSb.AppendFormat(" {0}.{1}_V AS {2}_{3}_V", linktableNameAs, propName, propTableNameAs, propName);
                                anyPropAppend = true;
                            }
                        }
                    }
                }

                // If the last property was NotSelect and wrote no other column, anyPropAppend is
                // false, and _PropsEnd uses the comma already written.
                if (anyPropAppend) selectSb.Append(",");
                //Сгруппим по родителю
                if (group) selectSb.Append("MAX(");

                selectSb.Append(linktableNameAs);
                if (!customTable)
                {
                    selectSb.Append(".ParentObjId ");
                }
                else
                {
                    selectSb.Append(".Id ");
                }
                
                if (group) selectSb.Append(")");
                selectSb.Append(" AS ");
                selectSb.Append(propTableNameAs);
                selectSb.Append("_PropsEnd");
            }

            string checkTotalUser = "";
            // Only the placeholders {1} (tableNameAs) and {3} (userId) appear in the format. This
            // is the same draft predicate as the checkUser clause, applied to the joined alias.
            if(loadIncomplete) checkTotalUser = string.Format("AND (({1}.UserId = {3} AND {1}.Id < 0) OR ({1}.UserId <> {3} AND {1}.Id > 0))", tableName, tableNameAs, leftTable, userId.ToString());

            //Устанавливаем с какой таблицы брать данные и как выбирать из таблиц (в зависимосстии от типа таблиц)
            int selects = 0;
            //Для MSSQL
            if (DatabaseHelper.DBType == DBType.MSSQL)
            {
                // MSSQL branch: every join is a LEFT JOIN, and each counted one must be wrapped by
                // the caller. Example for a template that is not custom: "Links AS Links LEFT JOIN
                // <table> AS LinksProp ON Links.Id = LinksProp.ParentObjId", with count 1.
                if (template != null)
                {
                    tableSb.Append(tableName);
                    tableSb.Append(" AS ");
                    tableSb.Append(tableNameAs);

                    if (!customTable)
                    {
                        selects++;
                        tableSb.AppendFormat(" LEFT JOIN {0} AS {1} ON {2}.Id = {1}.ParentObjId", prefix, linktableNameAs, tableNameAs);
                    }
                }
                else
                {
                    //Если выборка типа дочерние ОИ
                    if (type == GetObjectType.GetChild)
                    {
                        selects++;
                        // product joins on ProductId and also bounds CreationTime by date.
                        // Otherwise the child row is found by ObjectId. On MSSQL the CreationTime
                        // bound applies here too.
                        if (product) tableSb.AppendFormat(" LEFT JOIN {0} AS {1} ON ({2}.ChildObjId = {1}.ProductId  AND {1}.CreationTime <= {4} {5})", tableName, tableNameAs, leftTable, userId.ToString(), tableDate, checkTotalUser);
                        else tableSb.AppendFormat(" LEFT JOIN {0} AS {1} ON ({2}.ChildObjId = {1}.ObjectId  AND {1}.CreationTime <= {4} {5})", tableName, tableNameAs, leftTable, userId.ToString(), tableDate, checkTotalUser);
                    }

                    //Если выборка типа родительские ОИ
                    if (type == GetObjectType.GetParent)
                    {
                        selects++;
                        // The parent row is the object whose Id equals the ParentObjId on the left
                        // alias.
                        tableSb.AppendFormat(" LEFT JOIN {0} AS {1} ON ({2}.ParentObjId = {1}.Id) ", tableName, tableNameAs, leftTable);
                    }

                    if (type == GetObjectType.GetVirtualParent)
                    {
                        selects++;
                        tableSb.AppendFormat(" LEFT JOIN {0} AS {1} ON ({2}.ParentLinkId = {1}.Id) ", tableName, tableNameAs, leftTable);
                    }


                    if (type == GetObjectType.GetProperty)
                    {
                        selects++;
                        // The left alias's column named by linkPropName holds the value matched
                        // against ObjectId of the target object.
                        if (product) tableSb.AppendFormat(" LEFT JOIN {0} AS {1} ON ({2}.{4} = {1}.ProductId  AND {1}.CreationTime <= {5} {6})", tableName, tableNameAs, leftTable, userId.ToString(), linkPropName, tableDate, checkTotalUser);
                        else tableSb.AppendFormat(" LEFT JOIN {0} AS {1} ON ({2}.{4} = {1}.ObjectId  {6})", tableName, tableNameAs, leftTable, userId.ToString(), linkPropName, tableDate, checkTotalUser);
                    }

                    if (type == GetObjectType.None)
                    {
                        if (DatabaseHelper.DBType == DBType.MSSQL)
                        {

                            // Base table of a non-custom chapter is wrapped in "( … )". The ")"
                            // written with the property join below closes it. For a joined role
                            // that join's ")" instead closes one of the caller's opening
                            // parentheses, which is why the property join adds to selects.
                            if (chap != null && !customTable) tableSb.Append(" ( ");
                        }

                        tableSb.Append(tableName);
                        tableSb.Append(" AS ");
                        tableSb.Append(tableNameAs);
                    }

                    if (chap != null)
                    {
                        if (!customTable)
                        {
                            selects++;
                            if (DatabaseHelper.DBType == DBType.MSSQL)
                            {
                                //Закрывется скобка объект слева с заданным условием(Допустим выбирая по объекту и сразу уже с правым строятся свойства...)
                                tableSb.AppendFormat(" ) LEFT JOIN {0} AS {1} ON {2}.Id = {1}.ParentObjId", prefix, linktableNameAs, tableNameAs);
                            }
                            else
                            {
                                tableSb.AppendFormat("  LEFT JOIN {0} AS {1} ON {2}.Id = {1}.ParentObjId", prefix, linktableNameAs, tableNameAs);
                            }
                        }
                    }
                }
            }
            else
            {
                // Other databases use INNER JOIN without nesting, and selects stays 0, so callers
                // add no parentheses. Unlike the LEFT JOINs above, a row with no match on the
                // joined side does not appear in the result.
                if (template != null)
                {
                    tableSb.Append(tableName);
                    tableSb.Append(" AS ");
                    tableSb.Append(tableNameAs);

                    if (!customTable)
                    {
                        tableSb.AppendFormat(" INNER JOIN {0} AS {1} ON {2}.Id = {1}.ParentObjId", prefix, linktableNameAs, tableNameAs);
                    }
                }
                else
                {
                    //Если выборка типа дочерние ОИ
                    if (type == GetObjectType.GetChild)
                    {
                        if (product) tableSb.AppendFormat(" INNER JOIN {0} AS {1} ON ({2}.ChildObjId = {1}.ProductId  AND {1}.CreationTime <= {4} {5})", tableName, tableNameAs, leftTable, userId.ToString(), tableDate, checkTotalUser);
                        else tableSb.AppendFormat(" INNER JOIN {0} AS {1} ON ({2}.ChildObjId = {1}.ObjectId {4})", tableName, tableNameAs, leftTable, userId.ToString(), checkTotalUser);
                    }

                    //Если выборка типа родительские ОИ
                    if (type == GetObjectType.GetParent)
                    {
                        tableSb.AppendFormat(" INNER JOIN {0} AS {1} ON ({2}.ParentObjId = {1}.Id) ", tableName, tableNameAs, leftTable);
                    }

                    if (type == GetObjectType.GetProperty)
                    {
                        if (product) tableSb.AppendFormat(" INNER JOIN {0} AS {1} ON ({2}.{4} = {1}.ProductId  AND {1}.CreationTime <= {5} {6})", tableName, tableNameAs, leftTable, userId.ToString(), linkPropName, tableDate, checkTotalUser);
                        else tableSb.AppendFormat(" INNER JOIN {0} AS {1} ON ({2}.{4} = {1}.ObjectId  {6})", tableName, tableNameAs, leftTable, userId.ToString(), linkPropName, tableDate, checkTotalUser);
                    }

                    if (type == GetObjectType.GetVirtualParent)
                    {
                        // A virtual parent is found through ParentLinkId on the object row.
                        tableSb.AppendFormat(" INNER JOIN {0} AS {1} ON ({2}.ParentLinkId = {1}.Id) ", tableName, tableNameAs, leftTable);
                    }

                    if (type == GetObjectType.None)
                    {
                        tableSb.Append(tableName);
                        tableSb.Append(" AS ");
                        tableSb.Append(tableNameAs);
                    }

                    if (chap != null)
                    {
                        if (!customTable)
                        {
                            tableSb.AppendFormat("  INNER JOIN {0} AS {1} ON {2}.Id = {1}.ParentObjId", prefix, linktableNameAs, tableNameAs);
                        }
                    }
                }
            }

            // Both out strings are set on every path, so callers can append them unchanged. An
            // empty tablesStr is possible when a joined role has no matching type branch.
            selectStr = selectSb.ToString();
            tablesStr = tableSb.ToString();
            return selects;
        }

        /// <summary>
        /// Writes count opening parentheses, one for each MSSQL LEFT JOIN counted by
        /// GetSelectString. Zero writes nothing.
        /// </summary>
        private void AddSkobki(StringBuilder sb, int count)
        {
            for (int i = 0; i < count; i++)
            {
                sb.Append("(");
            }
        }
       

        /// <summary>
        /// Builds a link query with optional child and parent object columns, ending in " WHERE ".
        /// template must be non-null whenever getChild or getParent is set, and for the virtual
        /// path, because its members are read without a check.
        /// </summary>
        public string GetSelectLinkString1(Query q, LinkTemplate template, ChapterElement chap,
            out Dictionary<string, int> items, out List<DbParameter> parametrs, int userId, DateTime date, bool getParent, bool getChild, out List<string> props, bool checkUser)
        {
            //Для ои установим признак что надо читать черновики
            if (chap != null && chap.ChapterEditMode == EditMode.Single)
            {
                // A Single-edit-mode chapter turns off the user check that this method passes on
                // to GetSelectObjectString1.
                checkUser = false;
            }

            props = new List<string>();
            parametrs = new List<DbParameter>();

            items = new Dictionary<string, int>();
            StringBuilder sb = new StringBuilder();
            StringBuilder partSB = new StringBuilder();
            StringBuilder whereSB = new StringBuilder();

            sb.Append("SELECT ");
            partSB.Append(" FROM ");
            string selectPart; string tablePart;
            bool objectIsVirtual = false;
            // A null template counts as not virtual and takes the Links path.
            if (template != null) objectIsVirtual = (template.LinkTemplateType == LinkTemplateType.Virtual);


            string linkTableName;
            if (!objectIsVirtual)
            {
                //1.1 Составим SQL запрос для таблицы Links
                int count = GetSelectString(q, template, null, "Links", "Link", "", userId, date, false, GetObjectType.None, "", out selectPart, out tablePart, out linkTableName, ref parametrs);
                sb.Append(selectPart);
                AddSkobki(partSB, count);

                whereSB.Append(tablePart);
                if (count > 0) whereSB.Append(")");

                //Если мы хотим получить объект привязки то берем его. 
                //Шаблон обязательно должен быть, он для chapter получаем связь-ОИ, но если стоит в свойствах Virtual, то выбираем из базы только ОИ-ОИ
                if (getChild)
                {
                    sb.Append(", ");

                    bool dynamicLink = false;
                    // A dynamic template whose child chapter is a Group joins children by
                    // ProductId within CreationTime (product = true). A Container chapter turns
                    // this back to ObjectId.
                    if (template.LinkTemplateType == LinkTemplateType.Dynamic && template.ChildChapter.ChapterType == ChapterType.Group)
                        dynamicLink = true;
                    if (chap != null && chap.ChapterType == ChapterType.Container)
                        dynamicLink = false;
                       
                    //1.2 Составим SQL запрос для таблицы Objects по данным Links
                    count = GetSelectString(q, null, chap, "Objects", "Object", "Links", userId, date, dynamicLink, GetObjectType.GetChild, "", out selectPart, out tablePart, out linkTableName, ref parametrs);
                    sb.Append(selectPart);
                    AddSkobki(partSB, count);

                    whereSB.Append(tablePart);
                    if (count > 0) whereSB.Append(")");
                }

                //Если мы хотим получить родительский объект привязки то берем его. 
                if (getParent)
                {
                    sb.Append(", ");
                    bool dynamicLink = false;
                    if (template.LinkTemplateType == LinkTemplateType.Dynamic && template.ChildChapter.ChapterType == ChapterType.Group)
                        dynamicLink = true;

                    // Parent objects come from the template's ParentChapter, aliased "Parent" and
                    // joined on Links.ParentObjId = Parent.Id. The as-cast yields null for any
                    // other chapter type, and then no parent property columns are added.
                    count = GetSelectString(q, null, template.ParentChapter as ChapterElement, "Parent", "Parent", "Links", userId, date, dynamicLink, GetObjectType.GetParent, "", out selectPart, out tablePart, out linkTableName, ref parametrs);
                    sb.Append(selectPart);
                    AddSkobki(partSB, count);

                    whereSB.Append(tablePart);
                    if (count > 0) whereSB.Append(")");
                }
                whereSB.Append(" WHERE ");
            }
            else
            {
                //Виртуальные ОИ
                if (!getParent)
                {
                    // A virtual template without a parent is plain object selection on its child
                    // chapter. items, props and parametrs then come from GetSelectObjectString1.
                    return GetSelectObjectString1(q, template.ChildChapter, out items, userId, date, out props, out parametrs, checkUser);
                }
                else
                {
                    //Получаем значения из Objects
                    int count = GetSelectString(q, null, template.ChildChapter, "Objects", "Object", "", userId, date, false, GetObjectType.None, "", out selectPart, out tablePart, out linkTableName, ref parametrs);
                    sb.Append(selectPart);
                    AddSkobki(partSB, count);

                    whereSB.Append(tablePart);
                    if (count > 0) whereSB.Append(")");

                    //Получаем значения родительских объектов
                    if (getParent)
                    {
                        sb.Append(", ");
                        bool dynamicLink = false;
                        count = GetSelectString(q, null, template.ParentChapter as ChapterElement, "Parent", "Parent", "Objects", userId, date, dynamicLink, GetObjectType.GetVirtualParent, "", out selectPart, out tablePart, out linkTableName, ref parametrs);
                        sb.Append(selectPart);
                        AddSkobki(partSB, count);

                        whereSB.Append(tablePart);
                        if (count > 0) whereSB.Append(")");

                    }

                    whereSB.Append(" WHERE ");
                }
            }

            //Общий процесс подключения Parent & Child To Link
            sb.Append(partSB.ToString());
            sb.Append(whereSB.ToString());

            // 2. Составили полный запрос
            return sb.ToString();

        }

        /// <summary>
        /// Join role for GetSelectString: None selects a base table, GetChild follows ChildObjId,
        /// GetParent follows ParentObjId, GetProperty follows a property column to ObjectId, and
        /// GetVirtualParent follows ParentLinkId.
        /// </summary>
        public enum GetObjectType
        {
            None,
            GetParent,
            GetChild,
            GetProperty,
            GetVirtualParent
        }

        public string GetSelectLinkStringOld()
        {
            return null;
        }

        /// <summary>
        /// Builds INSERT…SELECT that copies the links of an object under negated ids, which
        /// produces a draft owned by userId. Negating ParentObjId and Id keeps the copies apart
        /// from the source rows. Flags and the old Object column are left out of both column lists.
        /// </summary>
        public string GetCheckOutLinksString(int objId, out List<DbParameter> parametrs, int userId)
        {
            StringBuilder linksSB = new StringBuilder();
            parametrs = new List<DbParameter>();

            linksSB.Append("INSERT INTO Links ");
            // Both column lists follow the LinkFields declaration order and skip the same names,
            // so each inserted column lines up with its selected expression.
            string[] names = Enum.GetNames(typeof(LinkFields));

            linksSB.Append("(");
            for (int i = 0; i < names.Length; i++)
            {
                if (names[i] == LinkFields.Flags.ToString() || names[i] == LinkFields.Object.ToString()) continue;
                if(i != 0) linksSB.Append(", ");
                linksSB.Append(names[i]);
            }
            linksSB.Append(") ");
            linksSB.Append(" SELECT ");
            for (int i = 0; i < names.Length; i++)
            {
                string value = names[i];
                if (value == LinkFields.Flags.ToString() || value == LinkFields.Object.ToString()) continue;

                if (i != 0) linksSB.Append(", ");

                if (value == LinkFields.ParentObjId.ToString())
                {
                    value = "-ParentObjId";
                }
                if (value == LinkFields.Id.ToString())
                {
                    value = "-Id";
                }
                if (value == LinkFields.UserId.ToString())
                {
                    value = "@UserId";
                    // Every copied link is stamped with userId as owner, through a parameter.
                    parametrs.Add(LocalConnectorBase.CreateParam(DbType.Int32, "@UserId", userId));
                }
                linksSB.Append(value);
            }
            linksSB.Append(" FROM Links WHERE ParentObjId = @ParentObjId");
            // Math.Abs lets a negative draft id still find the source links, which are stored
            // under the positive parent id.
            parametrs.Add(LocalConnectorBase.CreateParam(DbType.Int32, "@ParentObjId", Math.Abs(objId)));

            return linksSB.ToString();
        }
        /// <summary>
        /// Copies the property rows of every link under the object into the template's property
        /// table. A property row's ParentObjId is a link Id, so negating it points the copy at the
        /// link copied under -Id. Example: link 57 becomes -57, and its property row with
        /// ParentObjId 57 becomes -57 too. The subquery selects source links by the positive parent
        /// id.
        /// </summary>
        public string GetCheckOutLinksPropsString(int objId, LinkTemplate template, out List<DbParameter> parametrs, int userId)
        {
            StringBuilder linksSB = new StringBuilder();
            parametrs = new List<DbParameter>();

            string prefix = DatabaseHelper.GetTableName(template);
            linksSB.Append(string.Format("INSERT INTO {0} ", prefix));

            // The same name list feeds both the column list and the SELECT list, so the two line
            // up.
            string[] names = GetPropNames(template).ToArray();

            linksSB.Append("(");
            for (int i = 0; i < names.Length; i++)
            {
                if (i != 0) linksSB.Append(", ");
                linksSB.Append(names[i]);
            }
            linksSB.Append(") ");
            linksSB.Append(" SELECT ");
            for (int i = 0; i < names.Length; i++)
            {
                string value = names[i];

                if (i != 0) linksSB.Append(", ");

                if (value == "ParentObjId")
                {
                    value = "-ParentObjId";
                }
                linksSB.Append(value);
            }
            linksSB.Append(string.Format(" FROM {0} WHERE ParentObjId IN (SELECT Id FROM Links WHERE ParentObjId = @ParentObjId) ", prefix));
            parametrs.Add(LocalConnectorBase.CreateParam(DbType.Int32, "@ParentObjId", Math.Abs(objId)));

            return linksSB.ToString();
        }

        /// <summary>
        /// Copies the links of object oldId so they hang under newId. Example: oldId 12, newId -12
        /// turns link Id 40 into -40 and owner into the current user. oldId -12, newId 12 turns -40
        /// into 40 and owner into 0. With equal signs the Id is copied unchanged.
        /// </summary>
        public string GetCreateNewLinksString(int oldId, int newId, LinkTemplate template, out List<DbParameter> parametrs, int userId)
        {
            StringBuilder linksSB = new StringBuilder();
            parametrs = new List<DbParameter>();

            // The links are in Links, or with their properties in the table of a template that
            // has its own table.
            bool customTable = template != null && template.IsCustomTable();
            string prefix = customTable ? DatabaseHelper.GetTableName(template) : "Links";
            linksSB.Append(string.Format("INSERT INTO {0} ", prefix));
            List<string> namesList = new List<string>(Enum.GetNames(typeof(LinkFields)));
            // GetPropNames also lists ParentObjId, which is already among the link fields.
            if (customTable) namesList.AddRange(GetPropNames(template).Where(n => n != LinkFields.ParentObjId.ToString()));
            // For a custom table this list holds the LinkFields names followed by the property
            // columns. Flags and Object are skipped in both loops.
            string[] names = namesList.ToArray();

            linksSB.Append("(");
            for (int i = 0; i < names.Length; i++)
            {
                if (names[i] == LinkFields.Flags.ToString() || names[i] == LinkFields.Object.ToString()) continue;
                if (i != 0) linksSB.Append(", ");
                linksSB.Append(names[i]);
            }
            linksSB.Append(") ");
            linksSB.Append(" SELECT ");
            for (int i = 0; i < names.Length; i++)
            {
                string value = names[i];

                if (value == LinkFields.Flags.ToString() || value == LinkFields.Object.ToString()) continue;

                if (i != 0) linksSB.Append(", ");

                if (value == LinkFields.ParentObjId.ToString())
                {
                    value = "@NewParentObjId";
                    // The new parent is written with the sign of newId, so a draft keeps its id.
                    parametrs.Add(LocalConnectorBase.CreateParam(DbType.Int32, "@NewParentObjId", newId));
                }
                if (value == LinkFields.Id.ToString())
                {
                    // The id is negated when newId and oldId have opposite signs.
                    if ((newId < 0) != (oldId < 0))
                        value = "-Id";
                }
                if (value == LinkFields.UserId.ToString())
                {
                    // A negative newId is a draft and gets the current user as owner. A
                    // non-negative one gets owner 0.
                    if (newId < 0)
                    {
                        value = "@UserId";
                        parametrs.Add(LocalConnectorBase.CreateParam(DbType.Int32, "@UserId", User.CurrentUser.Id));
                    }
                    else
                    {
                        value = "@UserId";
                        parametrs.Add(LocalConnectorBase.CreateParam(DbType.Int32, "@UserId", 0));
                    }
                }
                linksSB.Append(value);
            }
            linksSB.Append(string.Format(" FROM {0} WHERE ParentObjId = @ParentObjId", prefix));
            // oldId is used with its sign, unlike the check-out query, which takes Math.Abs.
            parametrs.Add(LocalConnectorBase.CreateParam(DbType.Int32, "@ParentObjId", oldId));

            return linksSB.ToString();
        }

        /// <summary>
        /// Copies the property rows of oldId's links. ParentObjId is negated under the same sign
        /// rule GetCreateNewLinksString applies to link Ids, so each copy refers to its new link.
        /// Example: link 40 re-created as -40 gives property ParentObjId -40.
        /// </summary>
        public string GetCreateNewLinksPropsString(int oldId, int newId, LinkTemplate template, out List<DbParameter> parametrs, int userId)
        {
            StringBuilder linksSB = new StringBuilder();
            parametrs = new List<DbParameter>();

            string prefix = DatabaseHelper.GetTableName(template);
            linksSB.Append(string.Format("INSERT INTO {0} ", prefix));

            string[] names = GetPropNames(template).ToArray();

            linksSB.Append("(");
            for (int i = 0; i < names.Length; i++)
            {
                if (i != 0) linksSB.Append(", ");
                linksSB.Append(names[i]);
            }
            linksSB.Append(") ");
            linksSB.Append(" SELECT ");
            for (int i = 0; i < names.Length; i++)
            {
                string value = names[i];

                if (i != 0) linksSB.Append(", ");

                if (value == "ParentObjId")
                {
                    // The column is negated when newId and oldId have opposite signs.
                    if ((newId < 0) != (oldId < 0))
                        value = "-ParentObjId";
                }
                linksSB.Append(value);
            }
            // The subquery matches links by oldId, so it finds the source links and not the copies
            // made under newId.
            linksSB.Append(string.Format(" FROM {0} WHERE ParentObjId IN (SELECT Id FROM Links WHERE ParentObjId = @ParentObjId) ", prefix));
            parametrs.Add(LocalConnectorBase.CreateParam(DbType.Int32, "@ParentObjId", oldId));

            return linksSB.ToString();
        }
    }
}
