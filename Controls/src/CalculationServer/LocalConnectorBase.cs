namespace CalculationServer
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.OleDb;
    using System.Text;
    using Calculation.Database;
    using Calculation.Interfaces;
    using Calculation.Controls.Service;
    using Service;

    /// <summary>
    /// Connector of the server side: owns the database connections (the working database and the
    /// database of deleted objects) and reads objects, links and properties from them. The write
    /// side is the derived connector's.
    /// </summary>
    public abstract class LocalConnectorBase : IDatabaseConnector
    {
        #region Fields

        private static ServerDBCache dbCacheStatic = new ServerDBCache(-1);

        private DbConnection connection;
        private DbConnection connection1;
        private LocalConnectorHelper lc;
        private QuerySelector querySelector;
        private DatabaseConnectorData connectorData = new DatabaseConnectorData();
        private string connectionString;
        private string connectionStringDeleted;
        private DBType dataBaseType;
        private Part currentPart;

        #endregion

        #region Connections

        /// <summary>
        /// Connection to the working database.
        /// </summary>
        public DbConnection Connection
        {
            get { return connection; }
            set { connection = value; }
        }

        /// <summary>
        /// Connection to the database of deleted objects; null when none is configured.
        /// </summary>
        public DbConnection Connection1
        {
            get { return connection1; }
            set { connection1 = value; }
        }

        /// <summary>
        /// Transaction that new commands join.
        /// </summary>
        public IDbTransaction ActiveTransaction { get; set; }

        /// <summary>
        /// SQL helper of this connector.
        /// </summary>
        /// <summary>
        /// Builder of the SELECT texts of this connector.
        /// </summary>
        public QuerySelector QuerySelector
        {
            get
            {
                if (querySelector == null)
                    querySelector = new QuerySelector { Connector = this };
                return querySelector;
            }
        }

        public LocalConnectorHelper LC
        {
            get
            {
                if (lc == null)
                    lc = new LocalConnectorHelper(this);
                return lc;
            }
        }

        public virtual string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value; }
        }

        public virtual string ConnectionStringDeleted
        {
            get { return connectionStringDeleted; }
            set { connectionStringDeleted = value; }
        }

        public virtual DBType DataBaseType
        {
            get { return dataBaseType; }
            set { dataBaseType = value; }
        }

        public DatabaseConnectorData ConnectorData
        {
            get { return connectorData; }
        }

        /// <summary>
        /// Creates a connection of the kind the database type asks for.
        /// </summary>
        protected virtual DbConnection CreateConnection(string connectionString)
        {
            if (DataBaseType == DBType.MySql)
                return new MySqlConnector.MySqlConnection(connectionString);
            if (DataBaseType == DBType.MSSQL)
                return new System.Data.SqlClient.SqlConnection(connectionString);
            return new OleDbConnection(connectionString);
        }

        public virtual bool Connect()
        {
            return Connect(new ConnectData("", ""));
        }

        /// <summary>
        /// Opens the working database and, when configured, the database of deleted objects.
        /// </summary>
        public virtual bool Connect(ConnectData connectData)
        {
            DBType type = DataBaseType;
            if (connection == null || connection.State != ConnectionState.Open)
            {
                connection = CreateConnection(ConnectionString);
                connection.Open();
            }
            string deleted = ConnectionStringDeleted;
            if (!string.IsNullOrEmpty(deleted) && (connection1 == null || connection1.State != ConnectionState.Open))
            {
                connection1 = CreateConnection(deleted);
                connection1.Open();
            }
            DatabaseHelper.DBType = type;
            return true;
        }

        public virtual bool ReConnect()
        {
            Disconnect();
            return Connect(new ConnectData("", ""));
        }

        public virtual bool Disconnect()
        {
            if (connection != null)
                connection.Close();
            if (connection1 != null)
                connection1.Close();
            return true;
        }

        public virtual bool Connected
        {
            get { return connection != null && connection.State == ConnectionState.Open; }
        }

        public virtual bool ConnectedDeleted
        {
            get { return connection1 != null && connection1.State == ConnectionState.Open; }
        }

        /// <summary>
        /// The store a connection belongs to.
        /// </summary>
        public ObjectType GetObjectType(DbConnection connection)
        {
            if (connection != null && connection == connection1)
                return ObjectType.Deleted;
            return ObjectType.Normal;
        }

        /// <summary>
        /// The connection of a store; the working one when there is no database of deleted objects.
        /// </summary>
        protected DbConnection GetConnection(ObjectType objectType)
        {
            if (objectType == ObjectType.Deleted && connection1 != null)
                return connection1;
            return connection;
        }

        #endregion

        #region Session

        public virtual User CurrentUser
        {
            get { return connectorData.CurrentUser; }
            set { connectorData.CurrentUser = value; }
        }

        public virtual Part CurrentPart
        {
            get { return currentPart; }
            set
            {
                currentPart = value;
                connectorData.CurrentPart = value;
            }
        }

        public bool DebugMode { get; set; }

        public virtual bool IsSystem
        {
            get { return true; }
        }

        public T GetService<T>()
        {
            object res = GetService(typeof(T));
            if (res == null)
                return default(T);
            return (T)res;
        }

        protected virtual object GetService(Type type)
        {
            return ServiceProvider.GetService(type);
        }

        #endregion

        #region Cache

        /// <summary>
        /// Object cache shared by all sessions.
        /// </summary>
        public static DBCache DBCacheStatic
        {
            get { return dbCacheStatic; }
        }

        public DBCache DBCache
        {
            get { return dbCacheStatic; }
        }

        #endregion

        #region Parameters and readers

        public static DbParameter CreateParam(DbType type, string name, object value)
        {
            return LocalConnectorHelper.CreateParam(type, name, value);
        }

        public static DbParameter CreateParam(string name, object value)
        {
            return LocalConnectorHelper.CreateParam(name, value);
        }

        /// <summary>
        /// Index of a column of the reader by name, ignoring case; -1 when the reader has none.
        /// </summary>
        public static int ColumnIndexByReaderName(DbDataReader reader, string name)
        {
            for (int i = 0; i < reader.FieldCount; i++)
            {
                if (string.Equals(reader.GetName(i), name, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }

        private static object GetValue(DbDataReader reader, string name)
        {
            int index = ColumnIndexByReaderName(reader, name);
            if (index == -1 || reader.IsDBNull(index))
                return null;
            object value = reader.GetValue(index);
            // tinyint is unsigned where the row classes were made for (SQL Server); MariaDB's is signed
            return value is sbyte ? (byte)(sbyte)value : value;
        }

        private static bool HasColumn(DbDataReader reader, string name)
        {
            return ColumnIndexByReaderName(reader, name) != -1;
        }

        private static int GetInt(DbDataReader reader, string name)
        {
            object o = GetValue(reader, name);
            return o == null ? 0 : Convert.ToInt32(o);
        }

        private static Guid GetGuid(DbDataReader reader, string name)
        {
            object o = GetValue(reader, name);
            if (o == null)
                return Guid.Empty;
            if (o is Guid)
                return (Guid)o;
            if (o is byte[])
                return new Guid((byte[])o);
            string s = Convert.ToString(o);
            return s == "" ? Guid.Empty : new Guid(s);
        }

        private static DateTime GetDate(DbDataReader reader, string name)
        {
            object o = GetValue(reader, name);
            return o == null ? DateTime.MinValue : Convert.ToDateTime(o);
        }

        /// <summary>
        /// Runs a command and keeps the whole result, so that the connection is free for the
        /// commands that follow (one reader at a time on a connection).
        /// </summary>
        protected DataTable ExecuteTable(string text, DbConnection connection, IEnumerable<DbParameter> parameters)
        {
            using (DbCommand command = LC.CreateCommand(text, connection))
            {
                if (parameters != null)
                    foreach (DbParameter p in parameters)
                        command.Parameters.Add(p);
                DataTable table = new DataTable();
                using (DbDataReader reader = command.ExecuteReader1())
                {
                    table.Load(reader);
                }
                return table;
            }
        }

        #endregion

        #region Tables

        /// <summary>
        /// Table that holds the objects of a chapter.
        /// </summary>
        protected static string GetObjectsTable(BaseChapter chapter)
        {
            if (chapter != null)
            {
                ICustomTableChapter ch = chapter.IChapter as ICustomTableChapter;
                if (ch != null && ch.IsCustom)
                    return DatabaseHelper.GetTableName(chapter.IChapter);
            }
            return "Objects";
        }

        private static bool IsCustom(BaseChapter chapter)
        {
            if (chapter == null)
                return false;
            ICustomTableChapter ch = chapter.IChapter as ICustomTableChapter;
            return ch != null && ch.IsCustom;
        }

        // the columns a chapter's rows hold (none of the optional ones for a chapter that is not custom)
        private Calculation.Database.Service.ObjectLoadFields LoadFields(BaseChapter chapter)
        {
            return IsCustom(chapter) ? LC.GetObjectLoadFields(chapter.IChapter as ICustomTableChapter) : new Calculation.Database.Service.ObjectLoadFields();
        }

        /// <summary>
        /// Table that holds the links of a template.
        /// </summary>
        protected static string GetLinksTable(LinkTemplate lt)
        {
            if (lt != null && lt.IsCustomTable())
                return DatabaseHelper.GetTableName(lt);
            return "Links";
        }

        #endregion

        #region Objects

        /// <summary>
        /// Creates the object of a record: by its TypeId, else by its chapter, else by the type asked for.
        /// </summary>
        protected virtual DBObject CreateObject(DbDataReader reader, Type type, BaseChapter chapter)
        {
            Type t = null;
            int typeId = GetInt(reader, "TypeId");
            if (typeId != 0)
                t = DataTypes.GetType(typeId);
            if ((t == null || t == typeof(Row)) && chapter != null)
            {
                // a record of a sub-chapter is made by its own chapter (FillObject sets it too), not by its parent element
                Guid chapterId = GetGuid(reader, "ChapterId");
                BaseChapter own = chapterId != Guid.Empty && chapter.Part != null ? chapter.Part.FindChapter(chapterId) : null;
                BaseChapter ich = own ?? chapter.IChapter;
                ObjectBase obj = ich.CreateEmptyObject(this);
                if (obj != null)
                {
                    obj.ResetFlag(ObjectFlags.Virtual);
                    return obj;
                }
                if (t == null)
                    t = ich.GetDataType();
                // before the part's row classes are loaded (no Part_<id>.dll yet) an enum's rows are made by the class
                // built for its chapter, as a virtual chapter makes its rows; EnumRow itself has no public constructor
                if (t == typeof(EnumRow))
                {
                    if (ich.RowsType == null)
                        ich.RowsType = DBWrapperCreator.GetCodeType(ich as Chapter);
                    t = ich.RowsType;
                }
            }
            if (t == null && type != null && !type.IsAbstract && type != typeof(ObjectBase))
                t = type;
            if (t == null)
                t = typeof(Row);
            return (DBObject)Activator.CreateInstance(t);
        }

        /// <summary>
        /// Fills an object from the system columns of its record; properties too when loadData is set.
        /// </summary>
        protected virtual void FillObject(DBObject obj, DbDataReader reader, bool loadData, ObjectType objectType, BaseChapter chapter, DbConnection connection)
        {
            obj.Connector = this;
            obj.Id = GetInt(reader, "Id");
            int partId = GetInt(reader, "PartId");
            if (partId == 0 && chapter != null)
                partId = chapter.PartId;
            obj.PartId = partId;
            ObjectBase ob = obj as ObjectBase;
            if (ob != null)
            {
                Guid chapterId = GetGuid(reader, "ChapterId");
                BaseChapter ch = null;
                if (chapterId != Guid.Empty && obj.Part != null)
                    ch = obj.Part.FindChapter(chapterId);
                if (ch == null)
                    ch = chapter;
                if (ch != null && !(ob is BaseChapter))
                    ob.Chapter = ch;
                if (chapterId != Guid.Empty)
                    ob.ChapterId = chapterId;
                ob.MainProductId = GetGuid(reader, "MainProductId");
                ob.ObjectId = GetGuid(reader, "ObjectId");
                ob.ProductId = HasColumn(reader, "ProductId") ? GetGuid(reader, "ProductId") : ob.ObjectId;
                ob.VersionId = HasColumn(reader, "VersionId") ? GetGuid(reader, "VersionId") : ob.ObjectId;
                ob.ParentObjId = GetInt(reader, "ParentObjId");
                ob.ParentId = GetGuid(reader, "ParentId");
                ob.ObjectFlags = (ObjectFlags)GetInt(reader, "ObjectFlags");
                ob.OwnerId = GetInt(reader, "OwnerId");
                ob.UserId = GetInt(reader, "UserId");
                ob.CreationTime = GetDate(reader, "CreationTime");
                ob.ChangedTime = GetDate(reader, "ChangedTime");
                ob.PrevId = GetGuid(reader, "PrevId");
                ob.NextId = GetGuid(reader, "NextId");
                ob.Version = (VersionType)GetInt(reader, "Version");
                byte[] permission = GetValue(reader, "Permission") as byte[];
                ob.Permissions = ObjectPermissionsList.SetObject(permission);
                ob.Permissions.Parent = ob;
                ob.Locked = GetInt(reader, "Deleted1");
                ob.ReplacedId = GetGuid(reader, "ReplacedId");
                ob.ParentLinkId = GetInt(reader, "ParentLinkId");
                ob.DocumentID = GetGuid(reader, "DocumentID");
                ob.DocumentType = GetGuid(reader, "DocumentType");
            }
            BaseLink link = obj as BaseLink;
            if (link != null)
            {
                link.ObjectId = GetGuid(reader, "ObjectId");
                link.ReplacedId = GetGuid(reader, "ReplacedId");
                link.SubstituteId = GetGuid(reader, "SubstituteId");
                link.RowId = GetInt(reader, "ParentObjId");
                if (HasColumn(reader, "ParentChapterId"))
                    link.ParentChapterId = GetGuid(reader, "ParentChapterId");
                link.ChildRowId = GetGuid(reader, "ChildObjId");
                if (HasColumn(reader, "ChildChapterId"))
                    link.ChildChapterId = GetGuid(reader, "ChildChapterId");
                link.LinkFlags = (LinkFlags)GetInt(reader, "ObjectFlags");
                link.CreationTime = GetDate(reader, "CreationTime");
                link.DocumentID = GetGuid(reader, "DocumentID");
                link.DocumentType = GetGuid(reader, "DocumentType");
                link.UserId = GetInt(reader, "UserId");
            }
            byte[] data = GetValue(reader, "ObjectData") as byte[];
            if (data != null && data.Length > 0 && obj is IObject)
                (obj as IObject).SetObject(data);
            obj.Deleted = objectType == ObjectType.Deleted;
            IElementWithProperties props = obj as IElementWithProperties;
            if (props != null)
            {
                bool custom = (obj is Link) ? (obj as Link).LinkTemplate != null && (obj as Link).LinkTemplate.IsCustomTable() : IsCustom((obj as ObjectBase) != null ? (obj as ObjectBase).Chapter : null);
                if (custom)
                    ReadProperties(props, reader);
                else if (loadData)
                    LoadPropertiesTable(props, connection);
            }
            obj.IsNew = false;
            obj.IsChanged = false;
        }

        /// <summary>
        /// Sets the property values of an object from the columns named after its property templates.
        /// </summary>
        protected void ReadProperties(IElementWithProperties obj, DbDataReader reader)
        {
            foreach (PropertyTemplate pt in obj.PropertiesTemplates)
            {
                if (pt == null || !HasColumn(reader, pt.Name))
                    continue;
                obj.SetDBValue(pt.Name, GetValue(reader, pt.Name));
                if (HasColumn(reader, pt.Name + "_F"))
                    obj.SetPropertyFlags(pt.Name, (PropertyFlags)GetInt(reader, pt.Name + "_F"));
                if (HasColumn(reader, pt.Name + "_C"))
                    obj.SetPropertyCaption(pt.Name, Convert.ToString(GetValue(reader, pt.Name + "_C")));
            }
        }

        /// <summary>
        /// Reads the property values of an object kept in the table of its chapter or link template.
        /// </summary>
        protected void LoadPropertiesTable(IElementWithProperties obj, DbConnection connection)
        {
            string tableName = "";
            if (obj is Row && (obj as Row).ChapterElement != null)
                tableName = DatabaseHelper.GetTableName((obj as Row).ChapterElement);
            if (obj is Link && (obj as Link).LinkTemplate != null)
                tableName = DatabaseHelper.GetTableName((obj as Link).LinkTemplate);
            if (tableName == "" || tableName == "Objects" || tableName == "Links" || obj.PropertiesTemplates.Count == 0)
                return;
            DataTable table = ExecuteTable("SELECT * FROM " + tableName + " WHERE ParentObjId = @ParentObjId", connection,
                new[] { CreateParam(DbType.Int32, "@ParentObjId", (obj as DBObject).Id) });
            using (DbDataReader reader = table.CreateDataReader())
            {
                if (reader.Read())
                    ReadProperties(obj, reader);
            }
        }

        /// <summary>
        /// Reads the objects of a result, one per record.
        /// </summary>
        protected List<DBObject> ReadObjects(DataTable table, Type type, bool loadData, ObjectType objectType, BaseChapter chapter, DbConnection connection)
        {
            List<DBObject> res = new List<DBObject>();
            using (DbDataReader reader = table.CreateDataReader())
            {
                while (reader.Read())
                {
                    DBObject obj;
                    if (typeof(Part).IsAssignableFrom(type))
                        obj = ReadPart(reader);
                    else
                    {
                        obj = CreateObject(reader, type, chapter);
                        FillObject(obj, reader, loadData, objectType, chapter, connection);
                    }
                    res.Add(obj);
                }
            }
            return res;
        }

        private Part ReadPart(DbDataReader reader)
        {
            Part part = new Part();
            part.Connector = this;
            part.Id = GetInt(reader, "Id");
            part.OwnerId = GetInt(reader, "OwnerId");
            part.UserId = GetInt(reader, "UserId");
            byte[] data = GetValue(reader, "Object") as byte[];
            if (data != null && data.Length > 0)
                (part as IObject).SetObject(data);
            part.IsNew = false;
            part.IsChanged = false;
            return part;
        }

        /// <summary>
        /// Loads the objects of a table that match a condition.
        /// </summary>
        protected List<DBObject> LoadObjects(string where, List<DbParameter> parameters, Type type, bool loadData, ObjectType objectType, BaseChapter chapter, string order = null)
        {
            DbConnection con = GetConnection(objectType);
            string table;
            if (type != null && typeof(Part).IsAssignableFrom(type))
                table = "Parts";
            else if (type != null && typeof(BaseLink).IsAssignableFrom(type))
                table = "Links";
            else
                table = GetObjectsTable(chapter);
            string text = "SELECT * FROM " + table;
            if (!string.IsNullOrEmpty(where))
                text += " WHERE " + where;
            if (!string.IsNullOrEmpty(order))
                text += " ORDER BY " + order;
            DataTable dt = ExecuteTable(text, con, parameters);
            return ReadObjects(dt, type, loadData, objectType, chapter, con);
        }

        private static ObjectBaseList ToRows(List<DBObject> objects)
        {
            ObjectBaseList res = new ObjectBaseList();
            foreach (DBObject obj in objects)
            {
                if (obj is ObjectBase)
                    res.Add(obj as ObjectBase);
            }
            return res;
        }

        /// <summary>
        /// Loads an object by its id.
        /// </summary>
        public DBObject LoadObjectInternalId(int id, Type type, bool loadData, bool check, ObjectType objectType, BaseChapter chapter)
        {
            List<DbParameter> parameters = new List<DbParameter> { CreateParam(DbType.Int32, "@Id", id) };
            List<DBObject> res = LoadObjects("Id = @Id", parameters, type, loadData, objectType, chapter);
            return res.Count > 0 ? res[0] : null;
        }

        /// <summary>
        /// Loads an object by its ObjectId; the checked-in record comes first.
        /// </summary>
        public DBObject LoadObjectInternal(Guid objectId, Type type, bool loadData, ObjectType objectType, BaseChapter chapter, DbConnection connection)
        {
            List<DbParameter> parameters = new List<DbParameter> { CreateParam(DbType.Guid, "@ObjectId", objectId) };
            List<DBObject> res = LoadObjects("ObjectId = @ObjectId", parameters, type, loadData, objectType, chapter, "Id DESC");
            return res.Count > 0 ? res[0] : null;
        }

        public virtual DBObject LoadObject(int id, Type type, bool loadData, ObjectType objectType, BaseChapter chapter)
        {
            return LoadObjectInternalId(id, type, loadData, true, objectType, chapter);
        }

        public virtual DBObject LoadObject(int id, Type type, bool loadData, BaseChapter chapter)
        {
            return LoadObject(id, type, loadData, ObjectType.Normal, chapter);
        }

        public virtual DBObject LoadObject(int id, Type type, bool loadData, bool check, BaseChapter chapter)
        {
            return LoadObjectInternalId(id, type, loadData, check, ObjectType.Normal, chapter);
        }

        public virtual DBObject LoadObject(Guid objectId, Type type, bool loadData, ObjectType objectType, BaseChapter chapter)
        {
            if (type != null && typeof(BaseLink).IsAssignableFrom(type))
                return LoadLink(objectId, type, loadData, chapter, null);
            List<DbParameter> parameters = new List<DbParameter> { CreateParam(DbType.Guid, "@ObjectId", objectId) };
            string order = "Id DESC";
            // the user's own row taken for change (Id below 0) comes first and stands for the checked-in one, as the dated load reads it
            if (CurrentUser != null && LoadFields(chapter).UserId && (type == null || !typeof(Part).IsAssignableFrom(type)))
            {
                parameters.Add(CreateParam(DbType.Int32, "@UserId", CurrentUser.Id));
                order = "CASE WHEN UserId = @UserId AND Id < 0 THEN 0 ELSE 1 END, Id DESC";
            }
            List<DBObject> res = LoadObjects("ObjectId = @ObjectId", parameters, type, loadData, objectType, chapter, order);
            return res.Count > 0 ? res[0] : null;
        }

        public virtual DBObject LoadObject(Guid objectId, Type type, bool loadData, BaseChapter chapter)
        {
            return LoadObject(objectId, type, loadData, ObjectType.Normal, chapter);
        }

        /// <summary>
        /// The version of a product that was current at the date.
        /// </summary>
        public virtual ObjectBase LoadObject(Guid productId, int partId, DateTime date, bool loadData, ObjectType objectType, BaseChapter chapter)
        {
            List<DbParameter> parameters = new List<DbParameter>
            {
                CreateParam(DbType.Guid, "@ProductId", productId),
                CreateParam(DbType.DateTime, "@CreationTime", date)
            };
            var fields = LoadFields(chapter);
            string field = fields.ProductId ? "ProductId" : "ObjectId";
            // the user's own rows taken for change (Id below 0) stand for the checked-in ones, as QuerySelector reads them
            string current = "Id > 0";
            if (CurrentUser != null && fields.UserId)
            {
                current = "((UserId = @UserId AND Id < 0) OR (UserId <> @UserId AND Id > 0))";
                parameters.Add(CreateParam(DbType.Int32, "@UserId", CurrentUser.Id));
            }
            List<DBObject> res = LoadObjects(field + " = @ProductId AND CreationTime <= @CreationTime AND " + current, parameters, typeof(ObjectBase), loadData, objectType, chapter, "CreationTime DESC");
            if (res.Count == 0)
                res = LoadObjects(field + " = @ProductId AND " + current, parameters.FindAll(p => p.ParameterName != "@CreationTime"), typeof(ObjectBase), loadData, objectType, chapter, "CreationTime DESC");
            return res.Count > 0 ? res[0] as ObjectBase : null;
        }

        public virtual ObjectBase LoadObject(Guid productId, int partId, DateTime date, bool loadData, BaseChapter chapter)
        {
            return LoadObject(productId, partId, date, loadData, ObjectType.Normal, chapter);
        }

        #endregion

        #region Rows

        public virtual ObjectBaseList LoadRows(Guid productId, Guid versionId, int partId, int typeId, ObjectType objectType, BaseChapter chapter)
        {
            return LoadRowsInternal(Guid.Empty, productId, versionId, partId, typeId, objectType, chapter);
        }

        /// <summary>
        /// Rows by main product, product and version; empty ids do not restrict.
        /// </summary>
        public ObjectBaseList LoadRowsInternal(Guid mainProductId, Guid productId, Guid versionId, int partId, int typeId, ObjectType objectType, BaseChapter chapter)
        {
            List<DbParameter> parameters = new List<DbParameter>();
            StringBuilder where = new StringBuilder();
            var fields = LoadFields(chapter);
            if (mainProductId != Guid.Empty)
            {
                where.Append("MainProductId = @MainProductId AND ");
                parameters.Add(CreateParam(DbType.Guid, "@MainProductId", mainProductId));
            }
            if (productId != Guid.Empty)
            {
                // a custom table without a ProductId column keeps the product in ObjectId (as LoadObject above reads it)
                where.Append((fields.ProductId ? "ProductId" : "ObjectId") + " = @ProductId AND ");
                parameters.Add(CreateParam(DbType.Guid, "@ProductId", productId));
            }
            // nor is a version kept there without a VersionId column
            if (versionId != Guid.Empty && fields.VersionId)
            {
                where.Append("VersionId = @VersionId AND ");
                parameters.Add(CreateParam(DbType.Guid, "@VersionId", versionId));
            }
            AppendChapter(where, parameters, chapter);
            return ToRows(LoadObjects(TrimWhere(where), parameters, typeof(ObjectBase), true, objectType, chapter, "Id"));
        }

        public virtual ObjectBaseList LoadRows(int parentObjId, int typeId, ObjectType objectType, BaseChapter chapter)
        {
            return LoadRows(parentObjId, typeId, objectType, true, chapter);
        }

        /// <summary>
        /// Child rows of an object; their properties too when loadData is set.
        /// </summary>
        public ObjectBaseList LoadRows(int parentObjId, int typeId, ObjectType objectType, bool loadData, BaseChapter chapter)
        {
            // The child chapters of the chapter: the ones it loads its rows' children from (LoadedChaptersList, which the
            // check-in clears) and, by default, its sub-chapters (as ChapterElement.ParentObjectChapters has it).
            ChapterElement ce = chapter != null ? chapter.IChapter as ChapterElement : null;
            List<BaseChapter> childs = new List<BaseChapter>();
            if (ce != null)
            {
                foreach (string name in ce.OptimizationOptions.LoadedChaptersList)
                    childs.Add(ce.Part.FindChapter(name));
                foreach (BaseChapter sub in ce.Chapters)
                    if (sub is ChapterElement && !childs.Contains(sub))
                        childs.Add(sub);
            }
            ObjectBaseList rows = new ObjectBaseList();
            // a table of the chapter's own holds children only where the chapter is a child chapter of itself (its ids
            // are its own, a parent's id may stand for one of them)
            if (!IsCustom(chapter) || childs.Contains(ce))
            {
                StringBuilder where = new StringBuilder("ParentObjId = @ParentObjId AND ");
                List<DbParameter> parameters = new List<DbParameter> { CreateParam(DbType.Int32, "@ParentObjId", parentObjId) };
                AppendChapter(where, parameters, chapter);
                rows = ToRows(LoadObjects(TrimWhere(where), parameters, typeof(ObjectBase), loadData, objectType, chapter, "Id"));
            }
            foreach (BaseChapter child in childs)
                if (child != null && child != ce && IsCustom(child))
                    rows.AddRange(ToRows(LoadObjects("ParentObjId = @ParentObjId", new List<DbParameter> { CreateParam(DbType.Int32, "@ParentObjId", parentObjId) }, typeof(ObjectBase), loadData, objectType, child, "Id")));
            return rows;
        }

        public virtual ObjectBaseList LoadRows(Guid parentId, int partId, int typeId, ObjectType objectType, BaseChapter chapter)
        {
            StringBuilder where = new StringBuilder("ParentId = @ParentId AND ");
            List<DbParameter> parameters = new List<DbParameter> { CreateParam(DbType.Guid, "@ParentId", parentId) };
            AppendChapter(where, parameters, chapter);
            return ToRows(LoadObjects(TrimWhere(where), parameters, typeof(ObjectBase), true, objectType, chapter, "Id"));
        }

        public virtual ObjectBaseList LoadRows(Guid objectId, int typeId, ObjectType objectType, BaseChapter chapter)
        {
            List<DbParameter> parameters = new List<DbParameter> { CreateParam(DbType.Guid, "@ObjectId", objectId) };
            return ToRows(LoadObjects("ObjectId = @ObjectId", parameters, typeof(ObjectBase), true, objectType, chapter, "Id"));
        }

        /// <summary>
        /// Rows of the shared Objects table are kept to the chapter asked for.
        /// </summary>
        private static void AppendChapter(StringBuilder where, List<DbParameter> parameters, BaseChapter chapter)
        {
            if (chapter != null && !IsCustom(chapter) && chapter.IChapter is ChapterElement)
            {
                where.Append("ChapterId = @ChapterId AND ");
                parameters.Add(CreateParam(DbType.Guid, "@ChapterId", chapter.ProductId));
            }
        }

        private static string TrimWhere(StringBuilder where)
        {
            string s = where.ToString().Trim();
            if (s.EndsWith("AND"))
                s = s.Substring(0, s.Length - 3).Trim();
            return s;
        }

        /// <summary>
        /// Text and parameters of the select of a query: the objects of its chapter under the alias
        /// of the condition type, with the query's WHERE and ORDER BY.
        /// </summary>
        private string GetQueryText(Query query, out BaseChapter chapter, out List<DbParameter> parameters)
        {
            query.Connector = this;
            chapter = query.Chapter;
            if (chapter == null && query.ChapterGuid != Guid.Empty)
            {
                Part part = Part.FindPart(query.PartId);
                if (part != null)
                    chapter = part.FindChapter(query.ChapterGuid);
            }
            string where = query.GetWhereString(out parameters);
            string order = query.GetOrderString();
            // The query names the objects' columns after its condition type.
            string alias = ConditionType.Objects.ToString();
            StringBuilder text = new StringBuilder();
            text.Append("SELECT " + alias + ".* FROM ");
            text.Append(GetObjectsTable(chapter));
            text.Append(" " + alias);
            if (!string.IsNullOrEmpty(where))
            {
                text.Append(" WHERE ");
                text.Append(where);
            }
            if (!string.IsNullOrEmpty(order))
            {
                text.Append(" ORDER BY ");
                text.Append(order);
            }
            return text.ToString();
        }

        public virtual ObjectBaseList LoadRows(Query query)
        {
            BaseChapter chapter;
            List<DbParameter> parameters;
            string text = GetQueryText(query, out chapter, out parameters);
            DbConnection con = GetConnection(query.ObjectType);
            DataTable dt = ExecuteQuery(text, con, parameters);
            return ToRows(ReadObjects(dt, typeof(ObjectBase), query.LoadData, query.ObjectType, chapter, con));
        }

        public virtual DataTable LoadRowsData(Query query)
        {
            BaseChapter chapter;
            List<DbParameter> parameters;
            string text = GetQueryText(query, out chapter, out parameters);
            return ExecuteQuery(text, GetConnection(query.ObjectType), parameters);
        }

        /// <summary>
        /// Runs the select of a query that came to the server with its entry in the query log of
        /// the server (IServerQueryService): text, user, start, end and rows read.
        /// </summary>
        private DataTable ExecuteQuery(string text, DbConnection connection, List<DbParameter> parameters)
        {
            IServerQueryService log = GetService<IServerQueryService>();
            if (log == null)
                return ExecuteTable(text, connection, parameters);
            QueryLogData data = log.AddQuery();
            data.Query = text;
            data.UserId = CurrentUser != null ? CurrentUser.Id : 0;
            data.Start = IxsafenDateTime.CurrentTime;
            DataTable dt = ExecuteTable(text, connection, parameters);
            data.RowsCount = dt.Rows.Count;
            data.End = IxsafenDateTime.CurrentTime;
            return dt;
        }

        #endregion

        #region Parts

        public virtual DBObjectList LoadParts()
        {
            DBObjectList res = new DBObjectList();
            foreach (DBObject obj in LoadObjects(null, null, typeof(Part), false, ObjectType.Normal, null, "Id"))
                res.Add(obj);
            return res;
        }

        #endregion

        #region Links

        /// <summary>
        /// Links of a parent row: of one template (chapter) or all, of one child or all, created before the date.
        /// </summary>
        protected LinkList LoadLinksInternal(int parentId, Guid childId, BaseChapter chapter, Guid[] childChapters, ObjectType objectType, DateTime? date)
        {
            LinkList res = new LinkList();
            List<LinkTemplate> templates = new List<LinkTemplate>();
            ChapterElement parent = chapter != null ? chapter.IChapter as ChapterElement : null;
            if (parent != null)
            {
                foreach (LinkTemplate lt in parent.ConsistedChapters)
                {
                    if (childChapters != null && childChapters.Length > 0 && lt.ChildChapter != null
                        && Array.IndexOf(childChapters, lt.ChildChapter.ProductId) < 0)
                        continue;
                    templates.Add(lt);
                }
            }
            if (templates.Count == 0)
                templates.Add(null);
            DbConnection con = GetConnection(objectType);
            List<string> tables = new List<string>();
            foreach (LinkTemplate lt in templates)
            {
                string table = GetLinksTable(lt);
                if (table == "Links" && tables.Contains(table))
                    continue;
                tables.Add(table);
                List<DbParameter> parameters = new List<DbParameter> { CreateParam(DbType.Int32, "@ParentObjId", parentId) };
                StringBuilder where = new StringBuilder("ParentObjId = @ParentObjId");
                if (childId != Guid.Empty)
                {
                    where.Append(" AND ChildObjId = @ChildObjId");
                    parameters.Add(CreateParam(DbType.Guid, "@ChildObjId", childId));
                }
                if (date.HasValue)
                {
                    where.Append(" AND CreationTime <= @CreationTime");
                    parameters.Add(CreateParam(DbType.DateTime, "@CreationTime", date.Value));
                }
                if (table == "Links" && lt != null && lt.ChildChapter != null)
                {
                    where.Append(" AND ChildChapterId = @ChildChapterId");
                    parameters.Add(CreateParam(DbType.Guid, "@ChildChapterId", lt.ChildChapter.ProductId));
                }
                DataTable dt = ExecuteTable("SELECT * FROM " + table + " WHERE " + where.ToString() + " ORDER BY Id", con, parameters);
                foreach (DBObject obj in ReadLinks(dt, lt, chapter, objectType, con))
                    res.Add(obj as BaseLink);
            }
            return res;
        }

        private List<DBObject> ReadLinks(DataTable dt, LinkTemplate lt, BaseChapter parentChapter, ObjectType objectType, DbConnection con)
        {
            List<DBObject> res = new List<DBObject>();
            using (DbDataReader reader = dt.CreateDataReader())
            {
                while (reader.Read())
                {
                    Type t = null;
                    int typeId = GetInt(reader, "TypeId");
                    if (typeId != 0)
                        t = DataTypes.GetType(typeId);
                    if (t == null && lt != null && lt.ParentChapter != null && lt.ChildChapter != null)
                        t = DataTypes.GetPartLinkType(lt.ParentChapter.PartId, lt.ParentChapter.ProductId, lt.ChildChapter.ProductId);
                    if (t == null)
                        t = typeof(Link);
                    BaseLink link = (BaseLink)Activator.CreateInstance(t);
                    if (link is Link && lt != null)
                        (link as Link).LinkTemplate = lt;
                    FillObject(link, reader, true, objectType, parentChapter, con);
                    // a template's own table has no chapter columns: the template names both chapters
                    if (lt != null && lt.ParentChapter != null && link.ParentChapterId == Guid.Empty)
                        link.ParentChapterId = lt.ParentChapter.ProductId;
                    if (lt != null && lt.ChildChapter != null && link.ChildChapterId == Guid.Empty)
                        link.ChildChapterId = lt.ChildChapter.ProductId;
                    res.Add(link);
                }
            }
            return res;
        }

        public virtual LinkList LoadLinks(int parentId, Guid childId, BaseChapter chapter, int typeId, ObjectType objectType)
        {
            return LoadLinksInternal(parentId, childId, chapter, null, objectType, null);
        }

        public virtual LinkList LoadLinks(int parentId, Guid childId, BaseChapter chapter, int typeId, ObjectType objectType, DateTime date)
        {
            LinkList res = LoadLinksInternal(parentId, childId, chapter, null, objectType, date);
            // the card's "Состав" and Row.OwnLinks show the links' child rows
            LoadChildRows(res, chapter != null ? chapter.PartId : -1, date, objectType);
            return res;
        }

        public virtual LinkList LoadLinks(int parentId, BaseChapter chapter, Guid[] childChapters, int typeId, ObjectType objectType, DateTime date)
        {
            return LoadLinksInternal(parentId, Guid.Empty, chapter, childChapters, objectType, date);
        }

        public virtual LinkList LoadLinks(Query q, DateTime date)
        {
            LinkList res = new LinkList();
            DataTable dt;
            LinkTemplate lt;
            BaseChapter parentChapter;
            string text = GetLinksQueryText(q, date, out lt, out parentChapter, out dt);
            foreach (DBObject obj in ReadLinks(dt, lt, parentChapter, q.ObjectType, GetConnection(q.ObjectType)))
                res.Add(obj as BaseLink);
            if (q.LoadChilds)
                LoadChildRows(res, q.PartId, date, q.ObjectType);
            return res;
        }

        /// <summary>
        /// The child rows of the links, set on each link and carried with the list (its DataCache) to a remote client.
        /// </summary>
        private void LoadChildRows(LinkList links, int partId, DateTime date, ObjectType objectType)
        {
            Part part = Part.FindPart(partId);
            links.DataCache = new DBObjectListDataCache();
            foreach (BaseLink link in links)
            {
                BaseChapter child = part != null ? part.FindChapter(link.ChildChapterId) : null;
                ObjectBase row;
                if (link is Link && (link as Link).LinkTemplate != null && (link as Link).LinkTemplate.LinkTemplateType == LinkTemplateType.ObjectId)
                    row = LoadObjectInternal(link.ChildRowId, typeof(ObjectBase), true, objectType, child, null) as ObjectBase;
                else
                    row = LoadObject(link.ChildRowId, partId, date, true, objectType, child);
                if (row == null)
                    continue;
                links.DataCache.IdObjDict[row.ObjectId] = row;
                link.ChildRow = row;
            }
        }

        public virtual DataTable LoadLinksData(Query q, DateTime date)
        {
            DataTable dt;
            LinkTemplate lt;
            BaseChapter parentChapter;
            GetLinksQueryText(q, date, out lt, out parentChapter, out dt);
            return dt;
        }

        private string GetLinksQueryText(Query q, DateTime date, out LinkTemplate lt, out BaseChapter parentChapter, out DataTable dt)
        {
            q.Connector = this;
            lt = null;
            parentChapter = q.ParentChapter;
            Part part = Part.FindPart(q.PartId);
            if (parentChapter == null && part != null && q.ParentChapterGuid != Guid.Empty)
                parentChapter = part.FindChapter(q.ParentChapterGuid);
            BaseChapter child = q.ChildChapter ?? q.Chapter;
            if (child == null && part != null && q.ChapterGuid != Guid.Empty)
                child = part.FindChapter(q.ChapterGuid);
            if (parentChapter != null && parentChapter.IChapter is ChapterElement && child != null)
                lt = (parentChapter.IChapter as ChapterElement).ConsistedChapters.FindByChildChapterId(child.ProductId, true);
            List<DbParameter> parameters;
            string where = q.GetWhereString(out parameters);
            string alias = ConditionType.Links.ToString();
            StringBuilder text = new StringBuilder("SELECT " + alias + ".* FROM ");
            text.Append(GetLinksTable(lt));
            text.Append(" " + alias);
            // conditions on the linked objects (Objects.X) and on the rows they belong to (Parent.X)
            if (where != null && where.Contains("Objects."))
                text.Append(" INNER JOIN " + GetObjectsTable(child) + " Objects ON Objects." + (IsCustom(child) && !LC.GetObjectLoadFields(child.IChapter as ICustomTableChapter).ProductId ? "ObjectId" : "ProductId") + " = " + alias + ".ChildObjId");
            if (where != null && where.Contains("Parent."))
                text.Append(" INNER JOIN " + GetObjectsTable(parentChapter) + " Parent ON Parent.Id = " + alias + ".ParentObjId");
            text.Append(" WHERE " + alias + ".CreationTime <= @CreationTime");
            parameters.Add(CreateParam(DbType.DateTime, "@CreationTime", date));
            if (!string.IsNullOrEmpty(where))
            {
                text.Append(" AND ");
                text.Append(where);
            }
            dt = ExecuteQuery(text.ToString(), GetConnection(q.ObjectType), parameters);
            return text.ToString();
        }

        public virtual BaseLink LoadLink(Guid objectId, Type type, bool loadData, BaseChapter parentChapter, BaseChapter childChapter)
        {
            LinkTemplate lt = null;
            if (parentChapter != null && childChapter != null && parentChapter.IChapter is ChapterElement)
                lt = (parentChapter.IChapter as ChapterElement).ConsistedChapters.FindByChildChapterId(childChapter.ProductId, true);
            DbConnection con = GetConnection(ObjectType.Normal);
            DataTable dt = ExecuteTable("SELECT * FROM " + GetLinksTable(lt) + " WHERE ObjectId = @ObjectId", con,
                new[] { CreateParam(DbType.Guid, "@ObjectId", objectId) });
            List<DBObject> res = ReadLinks(dt, lt, parentChapter, ObjectType.Normal, con);
            return res.Count > 0 ? res[0] as BaseLink : null;
        }

        /// <summary>
        /// Loads a link by its id from the table of its template.
        /// </summary>
        public BaseLink LoadLink(int id, LinkTemplate lt, bool loadData, bool check)
        {
            DbConnection con = GetConnection(ObjectType.Normal);
            DataTable dt = ExecuteTable("SELECT * FROM " + GetLinksTable(lt) + " WHERE Id = @Id", con,
                new[] { CreateParam(DbType.Int32, "@Id", id) });
            List<DBObject> res = ReadLinks(dt, lt, lt != null ? lt.ParentChapter : null, ObjectType.Normal, con);
            return res.Count > 0 ? res[0] as BaseLink : null;
        }

        #endregion

        #region Properties

        public virtual BasePropertyList LoadProperties(DBObject parent, int typeId, ObjectType objectType)
        {
            return LoadProperties(parent, typeId, GetConnection(objectType));
        }

        public BasePropertyList LoadProperties(DBObject parent, DbConnection connection)
        {
            return LoadProperties(parent, 0, connection);
        }

        /// <summary>
        /// The properties kept for an object in the Properties table.
        /// </summary>
        public BasePropertyList LoadProperties(DBObject parent, int typeId, DbConnection connection)
        {
            List<DbParameter> parameters = new List<DbParameter>
            {
                CreateParam(DbType.Int32, "@ParentObjId", parent.Id),
                CreateParam(DbType.AnsiStringFixedLength, "@ParentType", DatabaseHelper.GetTableNameForObject(parent))
            };
            string text = "SELECT * FROM Properties WHERE ParentObjId = @ParentObjId AND ParentType = @ParentType";
            if (typeId != 0)
            {
                text += " AND TypeId = @TypeId";
                parameters.Add(CreateParam(DbType.Int32, "@TypeId", typeId));
            }
            DataTable dt = ExecuteTable(text, connection, parameters);
            BasePropertyList res = new BasePropertyList();
            using (DbDataReader reader = dt.CreateDataReader())
            {
                while (reader.Read())
                    res.Add(ReadProperty(reader, parent));
            }
            return res;
        }

        public virtual BaseProperty LoadProperty(DBObject parent, string name, ObjectType objectType)
        {
            DataTable dt = ExecuteTable("SELECT * FROM Properties WHERE ParentObjId = @ParentObjId AND ParentType = @ParentType AND PropName = @PropName",
                GetConnection(objectType), new[]
                {
                    CreateParam(DbType.Int32, "@ParentObjId", parent.Id),
                    CreateParam(DbType.AnsiStringFixedLength, "@ParentType", DatabaseHelper.GetTableNameForObject(parent)),
                    CreateParam(DbType.AnsiStringFixedLength, "@PropName", name)
                });
            using (DbDataReader reader = dt.CreateDataReader())
            {
                if (reader.Read())
                    return ReadProperty(reader, parent);
            }
            return null;
        }

        private BaseProperty ReadProperty(DbDataReader reader, DBObject parent)
        {
            Type t = null;
            int typeId = GetInt(reader, "TypeId");
            if (typeId != 0)
                t = DataTypes.GetType(typeId);
            if (t == null || !typeof(BaseProperty).IsAssignableFrom(t))
                t = typeof(Property);
            BaseProperty prop = (BaseProperty)Activator.CreateInstance(t);
            prop.Parent = parent;
            prop.ObjectId = GetGuid(reader, "Id");
            prop.Name = Convert.ToString(GetValue(reader, "PropName"));
            prop.PropertyFlags = (PropertyFlags)GetInt(reader, "ObjectFlags");
            object s = GetValue(reader, "PropStringValue");
            if (s != null)
                prop.StringValue = Convert.ToString(s);
            object d = GetValue(reader, "PropDoubleValue");
            if (d != null)
                prop.DoubleValue = Convert.ToDouble(d);
            object date = GetValue(reader, "PropDateValue");
            if (date != null)
                prop.DateValue = Convert.ToDateTime(date);
            prop.LinkValue = GetGuid(reader, "PropLinkValue");
            byte[] data = GetValue(reader, "PropValue") as byte[];
            if (data != null)
                prop.DataValue = data;
            return prop;
        }

        /// <summary>
        /// Writes a property into the Properties table of the connection, replacing its earlier record.
        /// </summary>
        public bool SaveProperty(BaseProperty prop, bool check, DbConnection connection, BasePropertyList properties = null)
        {
            DBObject parent = prop.Parent;
            if (check && parent != null && parent.UserId != 0 && CurrentUser != null && parent.UserId != CurrentUser.Id)
                throw new Exception("Попытка сохранить свойство объекта взятого на изменение другим пользователем");
            string parentType = DatabaseHelper.GetTableNameForObject(parent);
            DeleteProperty(prop, false, connection, properties);
            // One record per parent and name: a copy saved under another parent (check-in) takes an id of its own.
            prop.ObjectId = Guid.NewGuid();
            string text = "INSERT INTO `Properties` (`Id`, `ParentObjId`, `ParentType`, `TypeId`, `PropName`, `PropValue`, `PropStringValue`, `PropDoubleValue`, `PropLinkValue`, `ObjectFlags`, `PropDateValue`) " +
                "VALUES (@Id, @ParentObjId, @ParentType, @TypeId, @PropName, @PropValue, @PropStringValue, @PropDoubleValue, @PropLinkValue, @ObjectFlags, @PropDateValue)";
            using (DbCommand command = LC.CreateCommand(text, connection))
            {
                command.Parameters.Add(CreateParam(DbType.Guid, "@Id", prop.ObjectId));
                command.Parameters.Add(CreateParam(DbType.Int32, "@ParentObjId", prop.ParentId));
                command.Parameters.Add(CreateParam(DbType.AnsiStringFixedLength, "@ParentType", parentType));
                command.Parameters.Add(CreateParam(DbType.Int32, "@TypeId", prop is IType ? (prop as IType).TypeId : 0));
                command.Parameters.Add(CreateParam(DbType.AnsiStringFixedLength, "@PropName", prop.Name));
                command.Parameters.Add(CreateParam(DbType.Binary, "@PropValue", (object)prop.DataValue ?? DBNull.Value));
                command.Parameters.Add(CreateParam(DbType.AnsiStringFixedLength, "@PropStringValue", (object)prop.StringValue ?? DBNull.Value));
                command.Parameters.Add(CreateParam(DbType.Double, "@PropDoubleValue", prop.DoubleValue));
                command.Parameters.Add(CreateParam(DbType.Guid, "@PropLinkValue", prop.LinkValue));
                command.Parameters.Add(CreateParam(DbType.Int32, "@ObjectFlags", (int)prop.PropertyFlags));
                command.Parameters.Add(CreateParam(DbType.DateTime, "@PropDateValue", prop.DateValue));
                command.ExecuteNonQuery1();
            }
            if (properties != null)
                properties.Add(prop);
            return true;
        }

        public bool SaveProperty(BaseProperty prop, bool check, DbConnection connection)
        {
            return SaveProperty(prop, check, connection, null);
        }

        /// <summary>
        /// Removes the record of a property from the Properties table of the connection.
        /// </summary>
        public bool DeleteProperty(BaseProperty prop, bool check, DbConnection connection, BasePropertyList properties)
        {
            DBObject parent = prop.Parent;
            if (check && parent != null && parent.UserId != 0 && CurrentUser != null && parent.UserId != CurrentUser.Id)
                throw new Exception("Попытка удалить свойство из объекта взятого на изменение другим пользователем");
            using (DbCommand command = LC.CreateCommand("DELETE FROM Properties WHERE ParentObjId = @ParentObjId AND PropName = @PropName AND ParentType = @ParentType", connection))
            {
                command.Parameters.Add(CreateParam(DbType.Int32, "@ParentObjId", prop.ParentId));
                command.Parameters.Add(CreateParam(DbType.AnsiStringFixedLength, "@PropName", prop.Name));
                command.Parameters.Add(CreateParam(DbType.AnsiStringFixedLength, "@ParentType", DatabaseHelper.GetTableNameForObject(parent)));
                command.ExecuteNonQuery1();
            }
            if (properties != null)
                properties.Remove(prop);
            return true;
        }

        #endregion

        #region Write side (derived connector)

        public abstract bool SaveRow(ObjectBase row);
        public abstract ObjectBase CreateRow(ObjectBase row, bool edit);
        public abstract ObjectBase CreateVersion(ObjectBase obj, ObjectCreateOptions createOptions);
        public abstract DBObject UndoDelete(DBObject obj, ObjectCreateOptions createOptions);
        public abstract DBObject CreateClone(DBObject obj, ObjectCreateOptions createOptions);
        public abstract bool LockRow(ObjectBase obj);
        public abstract bool UnLockRow(ObjectBase obj);
        public abstract bool SavePart(Part part);
        public abstract bool SaveLink(BaseLink link);
        public abstract int NewId(string str, ObjectType objType);
        public abstract bool DeleteObject(DBObject obj);
        public abstract ObjectBase CheckIn(ObjectBase obj, bool createHistory);
        public abstract ObjectBase CheckOut(ObjectBase obj);
        public abstract ObjectBase UndoCheckOut(ObjectBase obj);
        public abstract bool SaveProperty(BaseProperty prop);
        public abstract bool DeleteProperty(BaseProperty prop);
        public abstract Guid BeginTransaction();
        public abstract void Commit(Guid trans);
        public abstract void Rollback(Guid trans);
        public abstract User LoadUser(int userId, string password);
        public abstract User LoadUser(string caption, string password);
        public abstract DBObjectList LoadUsers();
        public abstract bool SaveUser(User user);

        #endregion
    }
}
