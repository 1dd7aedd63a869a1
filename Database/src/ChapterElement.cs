/*
 * Defines a configuration chapter that describes one object type: its row template, allowed child
 * chapters, forms, reports, documents, script hooks, status schema and optimization settings.
 * Objects of the type are loaded through the connector, with an event hook that can take over
 * first and, for custom-table chapters, a direct SQL fallback for deleted objects. Unknown dynamic
 * members and methods are forwarded to the chapter's script, and ExecuteScriptMethod searches the
 * chapter script, then the base script, then the form script. State is saved three ways: a
 * versioned binary stream (GetObject/SetObject, with saver-type fallbacks on failure), XML
 * elements, and ISerializable. Several related-chapter lists are computed once on first access and
 * then cached.
 */
namespace Calculation.Database {
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Data;
    using System.Diagnostics;
    using System.Dynamic;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Security.Permissions;
    using System.Xml;
    using System.Xml.Serialization;
    using System.Xml.Schema;
    using Calculation.Database;
    using Calculation.Database.Service;
    using Calculation.Interfaces;
    using Calculation.Database.Interfaces;
    using System.Collections.Generic;
    using System.Linq;
    using Calculation.BaseControls;
    using System.Threading;
    using global::Service;
    using global::Interfaces;

    /// <summary>
    /// Раздел конфигурации
    /// </summary>
    [Serializable]
    public class ChapterElement : Chapter, IChapter, IType, ICustomTableChapter
    {
        /// <summary>
        /// Override flags for this chapter; written last in the binary stream and read back only
        /// from stream versions above 106.
        /// </summary>
        ChapterElementOverrides overrides = ChapterElementOverrides.None;
        public ChapterElementOverrides ChapterElementOverrides
        {
            get { return overrides; }
            set { overrides = value; }
        }

        #region LoadRows
        /// <summary>
        /// Binds the caller's query to this chapter by setting its PartId and ChapterGuid before
        /// running it, so the same Query object stays bound to this chapter afterwards.
        /// </summary>
        public override ObjectBaseList LoadRows(Query q)
        {
            q.PartId = PartId;
            q.ChapterGuid = ProductId;
            return q.LoadRows();
        }
        #endregion

        #region Родительские разделы
        /// <summary>
        /// Cache for ParentLinksChapters; null means not yet computed, and once assigned it is
        /// reused for the life of the instance.
        /// </summary>
        BaseChapterList parentLinksChapters = null;

        /// <summary>
        /// Родительские разделы, в которых данный раздел может быть использован через связи
        /// </summary>
        [Browsable(false)]
        public BaseChapterList ParentLinksChapters
        {
            // The list is built on first access: a script-aware connector computes it itself,
            // otherwise every chapter of the part's configuration is scanned.
            get
            {
                if (parentLinksChapters == null)
                {
                    if (Connector != null && Connector is IDatabaseScriptConnector)
                    {
                        parentLinksChapters = (Connector as IDatabaseScriptConnector).GetParentLinksChapters(Part, ProductId);
                    }
                    else
                    {
                        parentLinksChapters = new BaseChapterList();

                        // Scan path: a chapter qualifies when one of its ConsistedChapters links
                        // is Virtual and points at this very instance; the match is by reference,
                        // not by type name.
                        foreach (BaseChapter ch in Part.Config.AllChapters.GetAllChapters())
                        {
                            if (ch is ChapterElement ce)
                            {
                                foreach (LinkTemplate item in ce.ConsistedChapters)
                                {
                                    if (item.LinkTemplateType == LinkTemplateType.Virtual && item.ChildChapter == this)
                                    {
                                        // The Contains check keeps a parent from being added twice
                                        // when it has several virtual links to this chapter.
                                        if (!parentLinksChapters.Contains(ce))
                                            parentLinksChapters.Add(ce);
                                    }
                                }
                            }
                        }
                    }

                    // A chapter may be the virtual child of at most one parent; finding two or
                    // more raises an exception that names this chapter's Type.
                    if(parentLinksChapters.Count > 1)
                    {
                        throw new Exception("parentLinksChapters.Count > 1 " + Type);
                    }
                }
                return parentLinksChapters;
            }
        }
        #endregion

        #region Родительские разделы
        /// <summary>
        /// Cache for ParentObjectChapters; filled on the first get and never reset here.
        /// </summary>
        BaseChapterList parentObjectChapters = null;

        /// <summary>
        /// Родительские разделы, в которых данный раздел может быть использован через элементы объекта
        /// </summary>
        [Browsable(false)]
        public BaseChapterList ParentObjectChapters
        {
            get
            {
                if (parentObjectChapters == null)
                {
                    // A script-aware connector supplies the list; otherwise the configuration is
                    // scanned locally.
                    if (Connector != null && Connector is IDatabaseScriptConnector)
                    {
                        parentObjectChapters = (Connector as IDatabaseScriptConnector).GetParentObjectChapters(Part, ProductId);
                    }
                    else
                    {
                        parentObjectChapters = new BaseChapterList();

                        foreach (BaseChapter ch in Part.Config.AllChapters.GetAllChapters())
                        {
                            if (ch is ChapterElement ce)
                            {
                                // Scan path: a chapter qualifies when this chapter's Type string
                                // appears in its OptimizationOptions.LoadedChaptersList, meaning
                                // it loads objects of this type alongside its own rows.
                                foreach (string type in ce.OptimizationOptions.LoadedChaptersList)
                                {
                                    if (type == Type)
                                    {
                                        if (!parentObjectChapters.Contains(ce))
                                            parentObjectChapters.Add(ce);
                                    }
                                }
                            }
                        }
                    }

                    // Fallback for both paths: if nothing was found and the direct parent is
                    // itself a ChapterElement, that parent becomes the only entry. For example, a
                    // subchapter named by no LoadedChapters list still reports its owner.
                    if (ParentChapter is ChapterElement && parentObjectChapters.Count == 0)
                        parentObjectChapters.Add(ParentChapter);
                }
                return parentObjectChapters;
            }
        }
        #endregion

        #region LoadDefaultProperties() - Загрузить свойства по умолчанию
        /// <summary>
        /// Загрузить свойства по умолчанию
        /// </summary>
        public virtual bool LoadDefaultProperties() {
            return false;
        }
        #endregion

        #region Динамическое свойство
        /// <summary>
        /// Members the base dynamic lookup cannot resolve are read from the chapter script through
        /// IDynamicScript.GetPropertyValue, so an unknown name never returns false; it either
        /// yields the script's value or throws.
        /// </summary>
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            bool flag = base.TryGetMember(binder, out result);
            if (!flag)
            {
                // Throws when the script reached through ChapterElement is missing or does not
                // implement IDynamicScript; the message includes the script name resolved by the
                // script manager and the chapter Type.
                if (!(ChapterElement.ChapterScript is IDynamicScript))
                    throw new Exception(string.Format("Скрипт {0} у раздела {1} не найден или не является динамическим скриптом", Connector.ConnectorData.ScriptManager.GetScriptName(this), ChapterElement.Type));
                var v = (ChapterElement.ChapterScript as IDynamicScript).GetPropertyValue(binder.Name);

                result = v;

                return true;
            }
            return flag;
        }

        /// <summary>
        /// Same fallback for assignment: names the base does not handle are passed to the script's
        /// SetPropertyValue, and the method then reports success.
        /// </summary>
        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            bool flag = base.TrySetMember(binder, value);
            if (!flag)
            {
                if (!(ChapterElement.ChapterScript is IDynamicScript))
                    throw new Exception(string.Format("Скрипт {0} у раздела {1} не найден или не является динамическим скриптом", Connector.ConnectorData.ScriptManager.GetScriptName(this), ChapterElement.Type));
                (ChapterElement.ChapterScript as IDynamicScript).SetPropertyValue(binder.Name, value);

                return true;
            }
            return flag;
        }
        #endregion

        #region Динамический метод
        /// <summary>
        /// Unknown dynamic method calls go to ExecuteScriptMethod, so the result is whatever the
        /// script returns, null when the script manager is locked and no method is found, or an
        /// exception from that search.
        /// </summary>
        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            bool flag = base.TryInvokeMember(binder, args, out result);
            if (!flag)
            {
                // Если не смогли вызвать, то пробуем у раздела вызвать метод скрипта
                var v = ExecuteScriptMethod(binder.Name, args);

                result = v;

                return true;
            }
            return flag;
        }
        #endregion

        #region InitNew() - Инициализация нового объекта
        /// <summary>
        /// Инициализация нового объекта
        /// </summary>
        public override void InitNew() {
            // Defaults are loaded first, then the custom-table option is switched on before base
            // initialization, so every newly initialized chapter of this class starts with
            // CustomTable set.
            LoadDefaultProperties();
            OptimizationOptions.CustomTable = true;
            base.InitNew();
        }
        #endregion

        #region GetObject() - Получить объект
        /// <summary>
        /// Получить объект
        /// </summary>
        /// <returns>Объект</returns>
        public override byte[] GetObject() {
            // Stream format version 107; SetObject uses this number to decide which trailing
            // fields exist, so a new field must be appended at the end together with a version
            // bump and a matching Version check in SetObject.
            SerializationWriter writer = SerializationWriter.GetWriter(107);

            // The base class's serialized bytes are embedded as one byte array at the front;
            // SetObject reads this array first and hands it to the base.
            writer.Write(base.GetObject());

            writer.Write(FormName);
            writer.Write(ReportName);
            writer.Write(DocumentName);
            writer.Write(ScriptName);
            writer.Write(BeforeCreate);
            writer.Write(AfterCreate);
            writer.Write(BeforeDelete);
            writer.Write(AfterDelete);
            writer.Write(BeforeCheckIn);
            writer.Write(AfterCheckIn);
            writer.Write(BeforeCalculate);
            writer.Write(AfterCalculate);
            writer.Write(BeforeSave);
            writer.Write(AfterSave);
            writer.Write(CommitScript);
            writer.Write(EditProp);
            writer.Write(CreateClone);
            writer.Write(Cache);
            // LoadedChapters and Cache are written here as plain values and again inside
            // OptimizationOptions further down; on reading, the copies held in OptimizationOptions
            // win.
            writer.Write(LoadedChapters);
            writer.Write((int)ChapterElementFlags);
            writer.WriteRemotableObject(Options);
            writer.WriteRemotableObject(RowTemplate);
            writer.WriteRemotableObject(ConsistedChapters);
            writer.Write(ContextName);
            writer.WriteRemotableObject(OptimizationOptions);
            writer.Write(StatusSchemaGuid);
            // Enums are stored as Int32, so the numeric values of ChapterElementFlagsEnum and
            // ChapterElementOverrides are part of the stream format.
            writer.Write((int)ChapterElementOverrides);

            return writer.GetStream();
        }
        #endregion

        #region SetObject() - Установить объект
        /// <summary>
        /// Установить объект
        /// </summary>
        /// <param name="obj">Объект</param>
        public override void SetObject(byte[] obj) {
            // Restores state written by GetObject, accepting older stream versions; any exception
            // during binary reading falls through to the saver-based loaders in the catch block.
            try
            {
                // A null or empty buffer leaves the object unchanged without reaching the catch
                // block.
                if (obj != null && obj.Length != 0)
                {
                    SerializationReader m_eventReader = SerializationReader.GetReader(obj);
                    // The first item should be the embedded base payload written by GetObject.
                    byte[] byteArray = m_eventReader.ReadByteArray();

                    // A null array means the buffer is not in the nested format; the reader is
                    // reopened and the whole buffer is passed to the base, and the reference check
                    // below then skips every field of this class.
                    if (byteArray == null)
                    {
                        m_eventReader = SerializationReader.GetReader(obj);
                        byteArray = obj;
                    }

                    base.SetObject(byteArray);

                    // Reference comparison: only the nested format, where byteArray is a separate
                    // array, carries the fields of this class.
                    if (byteArray != obj)
                    {                        
                        FormName = m_eventReader.ReadString();

                        // Fields are read in exactly the order GetObject writes them, each
                        // optional one behind the version that introduced it: Options from 3,
                        // ContextName above 100, CommitScript above 101, ScriptName above 102,
                        // report and document names above 103, OptimizationOptions above 104,
                        // StatusSchemaGuid above 105 and overrides above 106. A version 104
                        // stream, for example, stops after ContextName, and the three newest
                        // values keep what the object already held.
                        if (m_eventReader.Version > 103)
                        {
                            ReportName = m_eventReader.ReadString();
                            DocumentName = m_eventReader.ReadString();
                        }
                        if (m_eventReader.Version > 102)
                        {
                            ScriptName = m_eventReader.ReadString();
                        }
                        BeforeCreate = m_eventReader.ReadString();

                        AfterCreate = m_eventReader.ReadString();

                        BeforeDelete = m_eventReader.ReadString();
                        AfterDelete = m_eventReader.ReadString();
                        BeforeCheckIn = m_eventReader.ReadString();
                        AfterCheckIn = m_eventReader.ReadString();
                        BeforeCalculate = m_eventReader.ReadString();
                        AfterCalculate = m_eventReader.ReadString();
                        BeforeSave = m_eventReader.ReadString();
                        AfterSave = m_eventReader.ReadString();

                        if (m_eventReader.Version > 101)
                        {
                            CommitScript = m_eventReader.ReadString();
                        }
                        EditProp = m_eventReader.ReadString();
                        CreateClone = m_eventReader.ReadBoolean();
                        Cache = m_eventReader.ReadBoolean();
                        LoadedChapters = m_eventReader.ReadString();

                        // The flags are cast from the stored integer without checking that the
                        // value is defined in the enum.
                        ChapterElementFlags = (ChapterElementFlagsEnum)m_eventReader.ReadInt32();

                        if (m_eventReader.Version >= 3)
                        {
                            m_eventReader.ReadObject(Options);
                        }

                        // Fresh RowTemplate and ConsistedChapters instances are bound to this
                        // chapter before reading, so the data read into them already has its owner
                        // set.
                        RowTemplate = new RowTemplate();
                        RowTemplate.Chapter = this;
                        m_eventReader.ReadObject(RowTemplate);

                        ConsistedChapters = new LinkTemplateList();
                        ConsistedChapters.ParentChapter = this;
                        m_eventReader.ReadObject(ConsistedChapters);

                        if (m_eventReader.Version > 100)
                        {
                            ContextName = m_eventReader.ReadString();
                        }

                        // Setting opts to a new instance first makes the OptimizationOptions
                        // getter return it directly, bypassing the shared dictionary lookup, so
                        // the stream is read into a private object.
                        if (m_eventReader.Version > 104)
                        {
                            opts = new OptimizationOptions();
                            m_eventReader.ReadObject(OptimizationOptions);

                            // The values inside OptimizationOptions replace the LoadedChapters and
                            // Cache read earlier, keeping the plain properties in line with the
                            // options object.
                            LoadedChapters = opts.LoadedChapters;

                            Cache = opts.Cache;
                        }

                        if (m_eventReader.Version > 105)
                        {
                            StatusSchemaGuid = m_eventReader.ReadGuid();
                        }

                        if (m_eventReader.Version > 106)
                        {
                            ChapterElementOverrides = (ChapterElementOverrides)m_eventReader.ReadInt32();
                        }
                    }
                }
            }
            catch 
            {
                // Fallback loaders: the buffer is first read as a ChapterElementSaver and, if that
                // throws, as a ChapterSaver; each applies its values to this chapter. A failure of
                // the last loader propagates to the caller.
                try
                {
                    IxsafenStream ms = new IxsafenStream(obj);
                    var data = (ChapterElementSaver)global::Service.SerializeHelper.Load(ms, typeof(ChapterElementSaver));
                    data.SetValuesToChapter(this);
                }
                catch
                {
                    IxsafenStream ms = new IxsafenStream(obj);
                    var data = (ChapterSaver)global::Service.SerializeHelper.Load(ms, typeof(ChapterSaver));
                    data.SetValuesToChapter(this);
                }
            }
        }
        #endregion

        #region Конструкторы
        /// <summary>
        /// Конструктор
        /// </summary>
        public ChapterElement() {
        }
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="parent">Родитель</param>
        public ChapterElement(BaseChapter parent) : base(parent) {
        }
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="parent">Родитель</param>
        /// <param name="type">Тип</param>
        /// <param name="caption">Заголовок</param>
        public ChapterElement(BaseChapter parent, string type, string caption) : base(parent, type, caption) {
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="parent">Родитель</param>
        /// <param name="type">Тип</param>
        /// <param name="caption">Заголовок</param>
        /// <param name="addToParent">Добавить к родителю</param>
        public ChapterElement(BaseChapter parent, string type, string caption, bool addToParent) : base(parent, type, caption)
        {
            // Only this constructor attaches the new chapter to its parent's Chapters collection,
            // and only when a parent exists and addToParent is true.
            if (ParentChapter != null & addToParent) ParentChapter.Chapters.Add(this);
        }
        #endregion
        /// <summary>
        /// Explicit IType implementation that returns the same constant for every instance of this
        /// class.
        /// </summary>
        int IType.TypeId
        {
            get
            {
                return 4001;
            }
        }
        #region Read() - Чтение данных
        /// <summary>
        /// Чтение данных
        /// </summary>
        /// <param name="reader">Поток чтения данных</param>
        public override void Read(SerializationReader reader) {
            base.Read(reader);
        }
        #endregion

        #region Write() - Запись данных
        /// <summary>
        /// Запись данных
        /// </summary>
        /// <param name="writer">Поток записи данных</param>
        public override void Write(SerializationWriter writer) {
            base.Write(writer);
        }
        #endregion

        #region Методы создания разделов
        /// <summary>
        /// Создать простой раздел
        /// </summary>
        /// <returns>Раздел</returns>
        public override BaseChapter CreateChapter()
        {
            // The new chapter is initialized, so CustomTable is on, but it is not attached to this
            // chapter or any parent.
            ChapterElement result = new ChapterElement();
            result.InitNew();
            return result;
        }

        /// <summary>
        /// Создать подраздел
        /// </summary>
        /// <returns>Подраздел</returns>
        public override BaseChapter CreateSubChapter()
        {
            // The Virtual flag is copied before InitNew runs, and the rows type is copied
            // afterwards, so a subchapter of a virtual chapter is virtual too and shares its
            // RowsType.
            SubChapter result = new SubChapter();

            if (FlagExist(ObjectFlags.Virtual))
                result.SetFlag(ObjectFlags.Virtual);

            result.InitNew();

            if (IsVirtual)
                result.RowsType = RowsType;

            return result;
        }

        /// <summary>
        /// Возможность создание простого раздела
        /// </summary>
        /// <returns></returns>
        public override bool CanCreateChapter()
        {
            return true;
        }

        /// <summary>
        /// Возможность создания подраздела
        /// </summary>
        /// <returns></returns>
        public override bool CanCreateSubChapter()
        {
            return true;
        }
        #endregion

        /// <summary>
        /// Преобразование в строку
        /// </summary>
        /// <returns>Строка</returns>
        public override string ToString() {
            // The caption is preferred; Type is used when the caption is null or empty.
            if (!string.IsNullOrEmpty(Caption))
                return Caption;
            return Type;
        }

        ChapterElementFlagsEnum сhapterFlags = ChapterElementFlagsEnum.None;
        /// <summary>
        /// Флаги раздела
        /// </summary>
        [DisplayName("Флаги раздела")]
        [Description("Флаги раздела")]
        [Category("Общие")]
        public ChapterElementFlagsEnum ChapterElementFlags {
            get {
                return сhapterFlags;
            }
            set {
                сhapterFlags = value;
            }
        }

        /// <summary>
        /// Holds the default child property type; starts empty.
        /// </summary>
        string editProp = "";
        /// <summary>
        /// Тип подчиненного свойства по умолчанию, который будет автоматически добавлен при нажатии кнопки "Вставить"
        /// </summary>
        [Browsable(true)]
        [DisplayName("Свойство для редактирования")]
        [Description("Свойство по которому создается новый объект при редактировании в элементах управления")]
        [Category("Настройки общих данных")]
        public virtual string EditProp {
            get {
                return editProp;
            }
            set {
                editProp = value;
            }
        }

        /// <summary>
        /// Загрузить объект раздела
        /// </summary>
        /// <param name="id">ID объекта</param>
        /// <param name="loadData">Загружать данные</param>
        /// <param name="objectType">Тип объекта</param>
        /// <returns>Объект</returns>
        public override DBObject LoadObject(int id, bool loadData, ObjectType objectType = ObjectType.Normal)
        {
            // Lookup by integer Id. Only full loads of normal objects go through the
            // DatabaseHelper.OnLoadObject hook; if a handler marks the arguments as handled, its
            // Result is returned and the connector is never called.
            if (loadData && objectType == ObjectType.Normal)
            {
                LoadObjectEventArgs args = new LoadObjectEventArgs
                {
                    Id = id,
                    Chapter = this
                };

                DatabaseHelper.OnLoadObject(args);
                if (args.Handled)
                {
                    return args.Result;
                }
            }

            DBObject row = null;
            // Both branches load through the connector in the same way; the custom-table branch
            // then adds a fallback for deleted objects.
            if (!OptimizationOptions.CustomTable)
                row = Connector.LoadObject(id, typeof(ObjectBase), loadData, objectType, this);
            else
            {
                row = Connector.LoadObject(id, typeof(ObjectBase), loadData, objectType, this);
                ObjectBase r = row as ObjectBase;
                // The fallback runs when nothing came back or the row belongs to another chapter,
                // and only for ObjectType.Deleted.
                if (r == null || r.Chapter == null || r.Chapter.IChapter != this)
                {
                    if (objectType == ObjectType.Deleted)
                    {
                        try
                        {
                            // Reads the row straight from the table named by Type using a
                            // parameterized Id; any exception here is caught and the connector's
                            // result is returned unchanged.
                            Query q = Query.Create(string.Format("SELECT * FROM {0} WHERE Id = ?", Type), objectType, new object[] { id });
                            q.LoadData = loadData;
                            q.ChapterGuid = ProductId;
                            q.PartId = PartId;
                            row = q.LoadRows().First;
                        }
                        catch
                        {
                        }
                    }
                }
            }
            return row;
        }

        /// <summary>
        /// Загрузить объект раздела
        /// </summary>
        /// <param name="objectId">Гуид объекта</param>
        /// <param name="loadData">Загружать данные</param>
        /// <param name="objectType">Тип объекта</param>
        /// <returns>Объект</returns>
        public override DBObject LoadObject(Guid objectId, bool loadData, ObjectType objectType = ObjectType.Normal)
        {
            DBObject row = null;

            // Same flow as the Id overload, keyed by object Guid.
            if (loadData && objectType == ObjectType.Normal)
            {
                LoadObjectEventArgs args = new LoadObjectEventArgs
                {
                    ObjectId = objectId,
                    Chapter = this
                };
                DatabaseHelper.OnLoadObject(args);
                if (args.Handled)
                {
                    return args.Result;
                }
            }

            if (!OptimizationOptions.CustomTable)
                row = Connector.LoadObject(objectId, typeof(ObjectBase), loadData, objectType, this);
            else
            {
                row = Connector.LoadObject(objectId, typeof(ObjectBase), loadData, objectType, this);
                ObjectBase r = row as ObjectBase;
                // As in the Id overload, the fallback runs when nothing was found or the row
                // belongs to another chapter, and only for ObjectType.Deleted.
                if (r == null || r.Chapter == null || r.Chapter.IChapter != this)
                {
                    if (objectType == ObjectType.Deleted)
                    {
                        try
                        {
                            // Direct query on the ObjectId column of the table named by Type.
                            Query q = Query.Create(string.Format("SELECT * FROM {0} WHERE ObjectId = ?", Type), objectType, new object[] { objectId });
                            q.ChapterGuid = ProductId;
                            q.PartId = PartId;
                            q.LoadData = loadData;
                            row = q.LoadRows().First;
                        }
                        catch
                        {
                        }
                    }
                }
            }
            return row;
        }

        /// <summary>
        /// Загрузить объект раздела
        /// </summary>
        /// <param name="productId">Гуид информации об объекте</param>
        /// <param name="date">Срез</param>
        /// <param name="loadData">Загружать данные</param>
        /// <param name="objectType">Тип объекта</param>
        /// <returns>Объект</returns>
        public override ObjectBase LoadObject(Guid productId, DateTime date, bool loadData, ObjectType objectType = ObjectType.Normal)
        {
            // Lookup by product Guid and time slice; the hook result is cast to ObjectBase, so a
            // handled result of another type comes back as null.
            if (loadData && objectType == ObjectType.Normal)
            {
                var args = new LoadObjectEventArgs
                {
                    ProductId = productId,
                    Time = date,
                    Chapter = this
                };
                DatabaseHelper.OnLoadObject(args);
                if (args.Handled)
                {
                    return args.Result as ObjectBase;
                }
            }

            ObjectBase row = null;
            if (!OptimizationOptions.CustomTable)
                row = Connector.LoadObject(productId, PartId, date, loadData, objectType, this);
            else
            {
                row = Connector.LoadObject(productId, PartId, date, loadData, objectType, this);
                if (row == null || row.Chapter == null || row.Chapter.IChapter != this)
                {
                    if (objectType == ObjectType.Deleted)
                    {
                        try
                        {
                            // For deleted objects the newest row by CreationTime is taken, and
                            // Count = 1 limits the query to that single row. The date argument is
                            // not used in this query.
                            Query q = Query.Create(string.Format("SELECT * FROM {0} WHERE ProductId = ? ORDER BY CreationTime DESC", Type), objectType, new object[] { productId });
                            q.LoadData = loadData;
                            q.Count = 1;
                            q.ChapterGuid = ProductId;
                            q.PartId = PartId;
                            row = q.LoadRows().First;
                        }
                        catch
                        {
                        }
                    }
                }
            }
            return row;
        }


        /// <summary>
        /// Backing list of child chapter links; the property keeps it non-null and owned by this
        /// chapter.
        /// </summary>
        LinkTemplateList consistedChapters = null;

        /// <summary>
        /// Возможные подчиненные разделы
        /// </summary>
        [Browsable(true)]
        [DisplayName("Разделы")]
        [Description("Использующиеся разделы в составе объекта")]
        [Category("Данные")]
        [Editor("Calculation.Controls.Converters.ConsistedChaptersEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [TypeConverter(typeof(LinkTemplateListConverter))]
        public LinkTemplateList ConsistedChapters {
            get {
                // Created lazily with this chapter as owner, so readers never see null.
                if (consistedChapters == null)
                    consistedChapters = new LinkTemplateList(this);
                return consistedChapters;
            }
            // Assigning null installs an empty list, and any assigned list is re-parented to this
            // chapter.
            set {
                consistedChapters = value;
                if (value == null)
                    consistedChapters = new LinkTemplateList(this);

                consistedChapters.ParentChapter = this;
            }
        }

        /// <summary>
        /// Cache for ApplicabilityChapters, filled on first access.
        /// </summary>
        LinkTemplateList applicabilityChapters = null;
        /// <summary>
        /// Разделы, которые могут содержать данны разделы
        /// </summary>
        [Browsable(false)]
        public LinkTemplateList ApplicabilityChapters {
            get {
                if (applicabilityChapters == null)
                {
                    if (Connector != null && Connector is IDatabaseScriptConnector) {
                        // A script-aware connector supplies the links; otherwise every
                        // ChapterElement's ConsistedChapters is scanned.
                        applicabilityChapters = (Connector as IDatabaseScriptConnector).GetApplicabilityChapters(Part, ProductId);
                    } else {
                        applicabilityChapters = new LinkTemplateList();

                        foreach (BaseChapter ch in Part.Config.AllChapters.GetAllChapters()) {
                            if (ch is ChapterElement ce) {
                                foreach (LinkTemplate item in ce.ConsistedChapters) {
                                    // Links match by child Type string, not by reference, so a
                                    // link to another instance with the same Type also counts;
                                    // links without a child chapter are skipped.
                                    if (item.ChildChapter != null && item.ChildChapter.Type == Type) {
                                        if (!applicabilityChapters.Contains(item))
                                            applicabilityChapters.Add(item);
                                    }
                                }
                            }
                        }
                    }
                }
                return applicabilityChapters;
            }
        }

        /// <summary>
        /// Разделы, которые могут содержать данны раздел
        /// </summary>
        public ObjectBaseList ApplicabilityChapterElements {
            get {
                // Built anew on each access from the ParentChapter of every applicability link; a
                // parent that has several links to this type appears once per link.
                ObjectBaseList result = new ObjectBaseList();
                foreach (LinkTemplate item in ApplicabilityChapters) {
                    result.Add(item.ParentChapter);
                }
                return result;
            }
        }

        string formName = "";
        /// <summary>
        /// Класс формы
        /// </summary>
        [Browsable(true)]
        [DisplayName("Форма")]
        [Description("Форма назначенная данному типу")]
        [Category("Формы")]
        [Editor("Calculation.Controls.Converters.ChapterFormNameEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public string FormName {
            get {
                return formName;
            }
            set {
                formName = value;
            }
        }

        string reportName = "";
        /// <summary>
        /// Класс отчета
        /// </summary>
        [Browsable(true)]
        [DisplayName("Отчет")]
        [Description("Отчеты создаваемые по данному типу")]
        [Category("Формы")]
        public string ReportName {
            get {
                return reportName;
            }
            set {
                reportName = value;
            }
        }
        /// <summary>
        /// Never null: returns a copy of ReportNames, or an empty array when no reports are set.
        /// </summary>
        public string[] AllReportNames {
            get {
                List<string> names = new List<string>();
                if (ReportNames != null) names = new List<string>(ReportNames);

                return names.ToArray();
            }
        }
        /// <summary>
        /// Отчеты создаваемые по данному типу
        /// </summary>
        [DisplayName("Отчеты")]
        [Description("Отчеты создаваемые по данному типу")]
        [Category("Формы")]
        [Browsable(false)]
        public string[] ReportNames {
            get {
                // Returns null, not an empty array, when ReportName is empty or whitespace;
                // otherwise it splits on ';', so "A;B" gives ["A", "B"].
                if (ReportName.Trim() != string.Empty)
                    return ReportName.Split(new char[] { ';' });
                return null;
            }
            set {
                // Joins non-blank entries with ';' and skips null or blank ones. For example,
                // ["A", " ", "B"] gives "A;" after the first entry, the blank is skipped, and "B"
                // is the last index, so the result is "A;B".
                string result = "";

                if (value != null) {
                    for (int i = 0; i < value.Length; i++) {
                        string item = value[i];
                        if (item != null && item.Trim() != string.Empty) {
                            result += item;
                            if (i != value.Length - 1)
                                result += ";";
                        }
                    }
                }

                ReportName = result;
            }
        }

        string documentName = "";
        /// <summary>
        /// Класс документа
        /// </summary>
        [Browsable(true)]
        [DisplayName("Документ")]
        [Description("Документы создаваемые по данному типу")]
        [Category("Формы")]
        public string DocumentName {
            get {
                return documentName;
            }
            set {
                documentName = value;
            }
        }
        /// <summary>
        /// Документы создаваемые по данному типу
        /// </summary>
        [DisplayName("Документы")]
        [Description("Документы создаваемые по данному типу")]
        [Category("Формы")]
        [Browsable(false)]
        public string[] DocumentNames {
            // Same ';'-separated list scheme as ReportNames, applied to DocumentName.
            get {
                if (DocumentName.Trim() != string.Empty)
                    return DocumentName.Split(new char[] { ';' });
                return null;
            }
            set {
                // The same joining rule as the ReportNames setter; a null array stores an empty
                // string.
                string result = "";

                if (value != null) {
                    for (int i = 0; i < value.Length; i++) {
                        string item = value[i];
                        if (item != null && item.Trim() != string.Empty) {
                            result += item;
                            if (i != value.Length - 1)
                                result += ";";
                        }
                    }
                }

                DocumentName = result;
            }
        }

        /// <summary>
        /// Chapter options, serialized through WriteRemotableObject and read back only from stream
        /// versions 3 and later.
        /// </summary>
        ChapterElementOptions options = new ChapterElementOptions();
        /// <summary>
        /// Настройки раздела
        /// </summary>
        [Browsable(true)]
        [DisplayName("Настройки")]
        [Description("Настройки раздела")]
        [Category("Настройки")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public ChapterElementOptions Options {
            get {
                return options;
            }
            set {
                options = value;
            }
        }

        /// <summary>
        /// Cached options object; null until the first get or until SetObject reads options from a
        /// stream.
        /// </summary>
        OptimizationOptions opts = null;
        /// <summary>
        /// Настройки оптимизации
        /// </summary>
        [Browsable(true)]
        [DisplayName("Оптимизация")]
        [Description("Настройки оптимизации работы с разделом")]
        [Category("Настройки")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public OptimizationOptions OptimizationOptions {
            get
            {
                // Chapters under a MainConfigChapter share one options object per ProductId held
                // in that chapter's OptimizationOptionsDict, so every instance with the same
                // ProductId sees the same settings.
                if (opts == null)
                {
                    if (TopChapter is MainConfigChapter)
                    {
                        if(!(TopChapter as MainConfigChapter).OptimizationOptionsDict.ContainsKey(ProductId))
                        {
                            (TopChapter as MainConfigChapter).OptimizationOptionsDict[ProductId] = new OptimizationOptions();
                        }
                        opts = (TopChapter as MainConfigChapter).OptimizationOptionsDict[ProductId];
                        // LoadedChapters seeds the shared entry only while it is empty, so a value
                        // already stored there is not overwritten.
                        if (opts.LoadedChapters == string.Empty)
                            opts.LoadedChapters = LoadedChapters;

                        // Cache is pushed into the options only on this first resolution; later
                        // changes to Cache are not copied over by this getter.
                        opts.Cache = Cache;
                        return opts;
                    }

                    // Outside a MainConfigChapter tree the chapter gets a private, default options
                    // object.
                    opts = new OptimizationOptions();
                }

                return opts;
            }
        }

        /// <summary>
        /// Resolved context, looked up from contextName on demand.
        /// </summary>
        ChapterContext context = null;

        /// <summary>
        /// Область применения
        /// </summary>
        [Browsable(true)]
        [DisplayName("Область применения")]
        [Description("Область применения")]
        [Category("Область применения")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [Editor("Calculation.Controls.Converters.ChapterContextEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public ChapterContext Context
        {
            get
            {
                // The lookup by name repeats on every get while it finds nothing, because context
                // stays null.
                if (context == null && contextName != string.Empty)
                {
                    context = Part.Config.AllChapters.DefaultContexts.FindByName(contextName);
                }

                return context;
            }
            set
            {
                // ContextName is what the binary stream stores, so the setter keeps it in step
                // with the object; null clears it to an empty string.
                context = value;
                if(context != null)
                {
                    ContextName = context.Name;
                }
                else
                {
                    ContextName = string.Empty;
                }
            }
        }

        string contextName = string.Empty;
        /// <summary>
        /// Internal name of the context as serialized; setting it directly does not clear an
        /// already resolved context.
        /// </summary>
        internal string ContextName
        {
            get
            {
                return contextName;
            }
            set
            {
                contextName = value;
            }
        }

        bool createClone = true;
        /// <summary>
        /// Создавать клона?
        /// </summary>
        [Browsable(true)]
        [DisplayName("Создавать клона")]
        [Description("Создавать клоны для объектов данного типа")]
        [Category("Общие")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool CreateClone {
            get {
                return createClone;
            }
            set {
                createClone = value;
            }
        }

        /// <summary>
        /// Server-side caching flag, also carried inside OptimizationOptions when it is resolved.
        /// </summary>
        bool cache = false;
        /// <summary>
        /// Кешировать текущий раздел в конфигурации
        /// </summary>
        [Browsable(true)]
        [DisplayName("Кешировать на сервере")]
        [Description("Кешировать на сервере")]
        [Category("Оптимимизация")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool Cache {
            get {
                return cache;
            }
            set {
                cache = value;
            }
        }
        /// <summary>
        /// Client-side caching flag; GetObject and SetObject do not store it.
        /// </summary>
        bool cacheClient = false;
        /// <summary>
        /// Кешировать текущий раздел в конфигурации
        /// </summary>
        [Browsable(true)]
        [DisplayName("Кешировать на клиенте")]
        [Description("Кешировать на клиенте")]
        [Category("Оптимимизация")]
        [TypeConverter(typeof(CustomBooleanConverter))]
        public bool CacheClient {
            get {
                return cacheClient;
            }
            set {
                cacheClient = value;
            }
        }

        /// <summary>
        /// Field behind LoadedChapters; the setter never leaves it null.
        /// </summary>
        string loadedChaps = "";
        /// <summary>
        /// Загружаемые раделы на одном уровне со свойствами
        /// </summary>
        [Browsable(true)]
        [DisplayName("Загружаемые разделы")]
        [Description("Разделы для которых идет отдельная загрузка принадлежащих объектов, для ускорения работы системы")]
        [Category("Оптимимизация")]
        public virtual string LoadedChapters {
            get {
                return loadedChaps;
            }
            set {
                loadedChaps = value;
                // Null becomes an empty string, which the OptimizationOptions getter relies on
                // when it tests for string.Empty before seeding the shared options.
                if (loadedChaps == null)
                    loadedChaps = string.Empty;
            }
        }

        /// <summary>
        /// Дочерние разделы
        /// </summary>
        public BaseChapterList ChildRowsChapters
        {
            // A new list on each access, holding the chapters named in
            // OptimizationOptions.LoadedChaptersList.
            get
            {
                BaseChapterList result = new BaseChapterList();

                string[] names = OptimizationOptions.LoadedChaptersList;

                if (names != null && names.Length > 0)
                {                    
                    foreach (string item in names)
                    {
                        // Names that Part.FindChapter cannot resolve are skipped, so the result
                        // can be shorter than the name list.
                        BaseChapter ch = Part.FindChapter(item);
                        if (ch != null)
                            result.Add(ch);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Скрипт раздела
        /// </summary>
        [Browsable(false)]
        public IScript2 ChapterScript
        {
            // Resolved on each access through the script manager: the chapter's assigned script
            // name is looked up, and null is returned when no name is assigned or the script does
            // not implement IScript2.
            get
            {
                IScript2 script = null;

                // Получаем скрипт, назначенный данному разделу
                string scriptName = Connector.ConnectorData.ScriptManager.GetScriptName(this);

                if (scriptName != null)
                {
                    // Passing true here, unlike ChapterBaseScript, requests the script variant
                    // that ChapterScript returns.
                    script = Connector.ConnectorData.ScriptManager.GetScriptByName(scriptName, true) as IScript2;
                }

                return script;
            }
        }

        /// <summary>
        /// Скрипт раздела без клиентской части
        /// </summary>
        [Browsable(false)]
        public IScript2 ChapterBaseScript
        {
            get
            {
                IScript2 script = null;

                // Получаем скрипт, назначенный данному разделу
                string scriptName = Connector.ConnectorData.ScriptManager.GetScriptName(this);

                if (scriptName != null)
                {
                    // Same lookup with false, giving the script variant that has no client part.
                    script = Connector.ConnectorData.ScriptManager.GetScriptByName(scriptName, false) as IScript2;
                }

                return script;
            }
        }

        /// <summary>
        /// Скрипт, назначенный форме раздела
        /// </summary>
        [Browsable(false)]
        public IScript2 ChapterFormScript
        {
            // The script is found through the chapter's form name rather than its script name.
            get
            {
                IScript2 scriptForm = null;

                // Получаем скрипт формы, назначенной данному разделу
                string formName = Connector.ConnectorData.ScriptManager.GetFormName(this);

                if (formName != null)
                {
                    scriptForm = Connector.ConnectorData.ScriptManager.GetScriptByName(formName, true) as IScript2;
                }

                return scriptForm;
            }
        }

        /// <summary>
        /// Создать отчет по типу объекта
        /// </summary>
        /// <param name="name">Имя отчета</param>
        /// <param name="objects">Объекты</param>
        public void CreateReport(ReportNameStruct name, ObjectBaseList objects)
        {
            // The chapter script is tried first and the form script second; if neither implements
            // ICreateReport, nothing is done and no wait form is shown.
            var meth = ChapterScript as ICreateReport;
            if (meth == null) meth = ChapterFormScript as ICreateReport;
            if (meth != null)
            {
                Wait.ShowWaitForm();
                try {
                    Document document = meth.CreateReport(name, objects);                    
                    // A null document from the script is taken to mean the script did not build
                    // the report, so a document set is created through API.CreateComplect, but
                    // only when API.GetReport finds a report by that name.
                    if (document == null)
                    {
                        IReport rep = API.GetReport(name.Name);
                        if (rep != null)
                            API.CreateComplect(
                                string.Format("Комплект документов '{0}'", Caption),
                                null,
                                objects, new string[] { name.Name },
                                name.Args.ToArray()
                                );
                    }
                }
                finally {
                    // The wait form is hidden even when report creation throws.
                    Wait.HideWaitForm();
                }
            }
        }

        /// <summary>
        /// Создать документ по типу объекта
        /// </summary>
        /// <param name="docType">Раздел документа</param>
        /// <param name="objects">Объекты</param>
        public void CreateDocument(ChapterElement docType, ObjectBaseList objects) {
            // The wait form is shown before the script is resolved, so it also appears briefly
            // when no script supports ICreateDocument.
            Wait.ShowWaitForm();
            try {
                var meth = ChapterScript as ICreateDocument;
                if (meth == null) meth = ChapterFormScript as ICreateDocument;
                if (meth != null) {
                    ObjectBaseList resObj = new ObjectBaseList();
                    ObjectBaseList rest = new ObjectBaseList();
                    // Each object is first offered to CreateDocument one at a time; objects for
                    // which the script returns null are collected in rest for the batch call
                    // below.
                    foreach (ObjectBase ob in objects) {
                        Row result = meth.CreateDocument(docType, ob);
                        if (result != null) {
                            // A document the script left without a source gets the object it was
                            // created from; documents from the batch call below are saved as
                            // returned.
                            if (result.Document == null)
                                result.Document = ob;
                            result.SaveAll();
                            API.PrintOutput(new ImportEvent(string.Format("Создан документ {0}", result.ToString()), EventResult.Success, group: "Создание документов", tag: result));
                            resObj.Add(result);
                        } else rest.Add(ob);
                    }
                    // The batch method CreateDocuments is called only for the remaining objects,
                    // and a null result is ignored.
                    if (rest.Count > 0) {
                        ObjectBaseList l = meth.CreateDocuments(docType, rest);
                        if (l != null) {
                            foreach (Row result in l) {
                                result.SaveAll();
                                API.PrintOutput(new ImportEvent(string.Format("Создан документ {0}", result.ToString()), EventResult.Success, group: "Создание документов", tag: result));
                                resObj.Add(result);
                            }
                        }
                    }
                    // The created document is opened only when exactly one was produced; with
                    // several, they are only logged.
                    if (resObj.Count == 1) {
                        API.Open(resObj[0]);
                    }
                }
            }
            finally {
                Wait.HideWaitForm();
            }
        }

        /// <summary>
        /// Проверка наличия метода
        /// </summary>
        /// <param name="name">Имя метода</param>
        /// <returns>Метод присутствует</returns>
        public bool HasMethod(string name)
        {
            // The chapter script is checked first; the form script counts only when the process
            // runs on the client platform.
            IScript2 script = ChapterScript;
            if (script != null && script.HasMethod(name)) 
            {
                return true;
            }
            else
            {
                if (ApplicationOptions.Platform.HasFlag(global::Service.Platform.Client))
                {
                    script = ChapterFormScript;
                    if(script != null && script.HasMethod(name))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        
        /// <summary>
        /// Запуск скрипта
        /// </summary>
        /// <param name="name">Имя метода</param>
        /// <param name="parameters">Параметры метода</param>
        public object ExecuteScriptMethod(string name, params object[] parameters)
        {
            // A null or empty name returns null before any other check, including the
            // system-session check.
            if (name == null || name == string.Empty)
            {
                return null;
            }
            else
            {
                // Script methods are refused in a system session.
                if(Connector.IsSystem)                
                    throw new Exception("Запрещен расчет свойств в системной сессии");

                IScript2 script = ChapterScript;
                // A missing chapter script is an error unless ScriptManager.Lock is set; when it
                // is set, the search continues and may end in null.
                if (script == null && !ScriptManager.Lock)
                    throw new Exception(string.Format("Скрипт {0} у раздела {1} не найден",
                        Connector.ConnectorData.ScriptManager.GetScriptName(this), ChapterElement.Type));
                if (script != null && script.HasMethod(name))
                {
                    return script.ExecuteMethod(name, parameters);
                }
                else
                {
                    // When the chapter script's DataFormName ends with '.' plus
                    // ApplicationOptions.ScriptCode, the base script variant is searched as well;
                    // for example, with a ScriptCode of Client a name ending in ".Client" triggers
                    // this step.
                    if (script != null && ((script as IScript)).DataFormName.EndsWith("." + ApplicationOptions.ScriptCode))
                    {
                        script = ChapterBaseScript;
                        if(script != null && script.HasMethod(name))
                        {
                            return script.ExecuteMethod(name, parameters);
                        }
                    }

                    // On the client the form script is the last resort, and it is called without a
                    // HasMethod check, so a missing method there surfaces as whatever
                    // ExecuteMethod does.
                    if (ApplicationOptions.Platform.HasFlag(global::Service.Platform.Client))
                    {
                        script = ChapterFormScript;
                        if (script == null && !ScriptManager.Lock)
                            throw new Exception(string.Format("Скрипт {0} у раздела {1} не найден",
                                Connector.ConnectorData.ScriptManager.GetFormName(this), ChapterElement.Type));

                        if (script != null)
                        {
                            return script.ExecuteMethod(name, parameters);
                        }
                    }

                    // When nothing handled the call, an exception naming the method and chapter is
                    // raised, except under ScriptManager.Lock, where null is returned.
                    if (!ScriptManager.Lock)
                    {
                        throw new Exception(string.Format("Метод {0} у раздела {1} не найден", name, ChapterElement.Type));
                    }

                    return null;
                }
            }
        }

        #region Скрипты
        
        /// <summary>
        /// Script name stored with the chapter; script lookups in this class go through the script
        /// manager's GetScriptName rather than reading this field.
        /// </summary>
        string scriptName = string.Empty;
        /// <summary>
        /// Скрипт
        /// </summary>
        [Browsable(true)]
        [DisplayName("Скрипт")]
        [Description("Скрипт, в котором находятся действия, производимые с данным объектом")]
        [Category("Скрипты")]
        [Editor("Calculation.Controls.Converters.ChapterFormNameEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public string ScriptName
        {
            get
            {
                return scriptName;
            }
            set
            {
                scriptName = value;
            }
        }

        /// <summary>
        /// The hook texts below are stored as plain strings and serialized by GetObject; this class
        /// does not run them itself.
        /// </summary>
        string beforeCreate = string.Empty;
        /// <summary>
        /// Скрипт выполняемый перед созданием объекта. В нем следует производить начальное заполнение полей нового объекта
        /// </summary>
        [Browsable(true)]
        [DisplayName("Перед созданием объекта")]
        [Description("Скрипт, выполняемый перед созданием нового объекта")]
        [Category("Скрипты")]
        [Editor("Calculation.Controls.Converters.FormulaEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public string BeforeCreate
        {
            get
            {
                return beforeCreate;
            }
            set
            {
                beforeCreate = value;
            }
        }

        string afterCreate = string.Empty;
        /// <summary>
        /// Скрипт выполняемый после создания объекта. Можно сделать назначение дочерним строкам объекта, создание дочерних объектов, установление дополнительных значений свойств объекта
        /// </summary>
        [Browsable(true)]
        [DisplayName("После создания объекта")]
        [Description("Скрипт, выполняемый после создания объекта")]
        [Category("Скрипты")]
        [Editor("Calculation.Controls.Converters.FormulaEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public string AfterCreate
        {
            get
            {
                return afterCreate;
            }
            set
            {
                afterCreate = value;
            }
        }

        string beforeDelete = string.Empty;
        /// <summary>
        /// Скрипт выполняемый перед удалением объекта. Следует производить проверки на возможность удаления объекта. При необходимости применить Abort для остановки удаления
        /// </summary>
        [Browsable(true)]
        [DisplayName("Перед удалением объекта")]
        [Description("Скрипт, выполняемый перед удалением объекта")]
        [Category("Скрипты")]
        [Editor("Calculation.Controls.Converters.FormulaEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public string BeforeDelete
        {
            get
            {
                return beforeDelete;
            }
            set
            {
                beforeDelete = value;
            }
        }
        string afterDelete = string.Empty;
        /// <summary>
        /// Скрипт выполняемый после удаления объекта. В нем следует удалить различные записи, которые содержат ссылки на данный объект и в которых не контролируются эти связи
        /// </summary>
        [Browsable(true)]
        [DisplayName("После удаления объекта")]
        [Description("Скрипт, выполняемый после удаления объекта")]
        [Category("Скрипты")]
        [Editor("Calculation.Controls.Converters.FormulaEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public string AfterDelete
        {
            get
            {
                return afterDelete;
            }
            set
            {
                afterDelete = value;
            }
        }

        /// <summary>
        /// Guid.Empty means no status schema is assigned.
        /// </summary>
        Guid statusSchemaGuid = Guid.Empty;
        /// <summary>
        /// Гуид схемы статуса для данного раздела
        /// </summary>
        public Guid StatusSchemaGuid
        {
            get { return statusSchemaGuid; }
            set { statusSchemaGuid = value; }
        }

        /// <summary>
        /// Cached schema row, loaded lazily from StatusSchemaGuid.
        /// </summary>
        StatusSchemaRow schema = null;
        /// <summary>
        /// Схема статуса для раздела
        /// </summary>
        [Browsable(true)]
        [DisplayName("Схема статусов")]
        [Description("Схема статусов для данного раздела")]
        [Category("Скрипты")]
        [Editor("Calculation.Controls.Converters.ChapterStatusEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public StatusSchemaRow StatusSchema
        {
            get
            {
                // Loaded once from the status schema chapter when a Guid is set; this step assumes
                // Part.FindChapter returns a StatusSchemaChapter for GuidHelper.StatusSchema.
                if (schema == null && StatusSchemaGuid != Guid.Empty)
                {
                    schema = (Part.FindChapter(GuidHelper.StatusSchema) as StatusSchemaChapter).LoadObject(StatusSchemaGuid, true) as StatusSchemaRow;
                    if (schema == null)
                    {
                        // A failed load stores an empty placeholder row, so schema is no longer
                        // null and later gets do not repeat the load.
                        schema = new StatusSchemaRow();
                    }
                }
                // A row whose ObjectId is Guid.Empty is reported to callers as no schema.
                if (schema != null && schema.ObjectId == Guid.Empty)
                    return null;
                return schema;
            }
            set
            {
                // Assigning a row also stores its ObjectId as the Guid, and null clears the Guid,
                // so the value that gets serialized always follows the assigned row.
                schema = value;
                if (schema != null)
                    StatusSchemaGuid = schema.ObjectId;
                else
                    StatusSchemaGuid = Guid.Empty;
            }
        }

        string beforeSave = string.Empty;
        /// <summary>
        /// Скрипт выполняемый перед сохранением объекта в бд. Можно проверить полноту и корректность заполнения необходимых данных, сделать необходимые вычисляемые поля
        /// </summary>
        [Browsable(true)]
        [DisplayName("Перед сохранением объекта")]
        [Description("Скрипт, выполняемый перед сохранением объекта")]
        [Category("Скрипты")]
        [Editor("Calculation.Controls.Converters.FormulaEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public string BeforeSave
        {
            get
            {
                return beforeSave;
            }
            set
            {
                beforeSave = value;
            }
        }

        string afterSave = string.Empty;
        /// <summary>
        /// Скрипт выполняемый после сохранения объекта в бд. Можно запустить создание различных объектов
        /// </summary>
        [Browsable(true)]
        [DisplayName("После сохранения объекта")]
        [Description("Скрипт, выполняемый после сохранения объекта")]
        [Category("Скрипты")]
        [Editor("Calculation.Controls.Converters.FormulaEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public string AfterSave
        {
            get
            {
                return afterSave;
            }
            set
            {
                afterSave = value;
            }
        }

        string beforeCheckIn = string.Empty;
        /// <summary>
        /// Скрипт выполняемый перед сдачей объекта. Можно проверить возможность сдачи и применить Abort в случае невозможности сдачи. В этом скрипте можно предупредить о необходимости обновить версии во внутренних объектах и применить эти обновления.
        /// </summary>
        [Browsable(true)]
        [DisplayName("Перед сдачей изменений")]
        [Description("Скрипт, выполняемый перед сдачей изменений")]
        [Category("Скрипты")]
        [Editor("Calculation.Controls.Converters.FormulaEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public string BeforeCheckIn
        {
            get
            {
                return beforeCheckIn;
            }
            set
            {
                beforeCheckIn = value;
            }
        }

        string afterCheckIn = string.Empty;
        /// <summary>
        /// Скрипт выполняемый после сдачи объекта в базу данных.
        /// </summary>
        [Browsable(true)]
        [DisplayName("После сдачи изменений")]
        [Description("Скрипт, выполняемый после сдачи изменений")]
        [Category("Скрипты")]
        [Editor("Calculation.Controls.Converters.FormulaEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public string AfterCheckIn
        {
            get
            {
                return afterCheckIn;
            }
            set
            {
                afterCheckIn = value;
            }
        }

        string commit = string.Empty;
        /// <summary>
        /// Скрипт выполняемый перед констатацией документа
        /// </summary>
        [Browsable(true)]
        [DisplayName("Скрипт применения документа")]
        [Description("Скрипт применения документа")]
        [Category("Скрипты")]
        [Editor("Calculation.Controls.Converters.FormulaEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public string CommitScript
        {
            get
            {
                return commit;
            }
            set
            {
                commit = value;
            }
        }

        string beforeCalculate = string.Empty;
        /// <summary>
        /// Вычисления перед получением действительности
        /// </summary>
        [Browsable(true)]
        [DisplayName("Перед пересчетом")]
        [Description("Скрипт, выполняемый перед пересчетом")]
        [Category("Скрипты")]
        [Editor("Calculation.Controls.Converters.FormulaEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public string BeforeCalculate
        {
            get
            {
                return beforeCalculate;
            }
            set
            {
                beforeCalculate = value;
            }
        }

        string afterCalculate = string.Empty;
        /// <summary>
        /// Вычисления после получением действительности
        /// </summary>
        [Browsable(true)]
        [DisplayName("После пересчета")]
        [Description("Скрипт, выполняемый после пересчета")]
        [Category("Скрипты")]
        [Editor("Calculation.Controls.Converters.FormulaEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public string AfterCalculate
        {
            get
            {
                return afterCalculate;
            }
            set
            {
                afterCalculate = value;
            }
        }
        #endregion

        #region Объекты данных раздела

        /// <summary>
        /// Тип
        /// </summary>
        [Browsable(true)]
        public override string Type {
            get {
                return base.Type;
            }
            set {
                base.Type = value;
            }
        }

        /// <summary>
        /// The row template starts non-null, and both accessors make sure it points back to this
        /// chapter.
        /// </summary>
        RowTemplate rowTemplate = new RowTemplate();
        /// <summary>
        /// Шаблон данных объекта
        /// </summary>
        [Browsable(false)]
        public RowTemplate RowTemplate {
            // The owner is re-attached on read if it was lost, for example after deserialization
            // left Chapter unset.
            get {
                if (rowTemplate.Chapter == null) {
                    rowTemplate.Chapter = this;
                }
                return rowTemplate;
            }
            // The new template is always bound to this chapter.
            set {
                rowTemplate = value;
                rowTemplate.Chapter = this;
            }
        }

        /// <summary>
        /// Шаблоны объектов
        /// </summary>
		[XmlIgnore]
        [Browsable(true)]
        [DisplayName("Свойства")]
        [Description("Свойства данных раздела")]
        [Category("Данные")]
        [Editor("Calculation.Controls.Converters.PropertyTemplatesEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [TypeConverter(typeof(PropertyTemplatesConverter))]
        public PropertyTemplateList Properties {
            // Shortcut to the row template's property list; it is marked XmlIgnore because the
            // template itself is written as an XML element.
            get {
                return RowTemplate.Properties;
            }
            set {
                RowTemplate.Properties = value;
            }
        }
        #endregion

        #region XML Сериализация

        /// <summary>
        /// Чтение атрибута
        /// </summary>
        /// <param name="reader">Поток чтения</param>
        public override void ReadAttributes(XmlReader reader)
        {
            base.ReadAttributes(reader);
        }

        /// <summary>
        /// Чтение внутреннего элемента
        /// </summary>
        /// <param name="reader">Поток чтения</param>
        public override void ReadElement(XmlReader reader)
        {
            // Elements are matched by local name, so their order in the XML does not matter; names
            // not handled here go to the base class.
            switch (reader.LocalName)
            {
                // Fresh instances are created and bound to this chapter before ReadXml, so the
                // data read replaces any earlier contents rather than merging with them.
                case "RowTemplate":
                    this.RowTemplate = new RowTemplate();
                    this.RowTemplate.Chapter = this;
                    this.RowTemplate.ReadXml(reader);

                    break;
                case "ConsistedChapters":
                    ConsistedChapters = new LinkTemplateList();
                    ConsistedChapters.ParentChapter = this;

                    ConsistedChapters.ReadXml(reader);
                    
                    break;
                default:
                    base.ReadElement(reader);
                    break;
            }
        }

        /// <summary>
        /// Запись атрибутов
        /// </summary>
        /// <param name="writer">Поток записи</param>
        public override void WriteAttributes(XmlWriter writer)
        {
            base.WriteAttributes(writer);
        }

        /// <summary>
        /// Записываем внутренние элементы
        /// </summary>
        /// <param name="writer">Поток записи</param>
        public override void WriteElements(XmlWriter writer)
        {
            // The base elements come first, followed by a RowTemplate element and a
            // ConsistedChapters element, whose names must match the cases in ReadElement.
            base.WriteElements(writer);

            writer.WriteStartElement("RowTemplate");

            RowTemplate.WriteXml(writer);

            writer.WriteEndElement();

            writer.WriteStartElement("ConsistedChapters");

            ConsistedChapters.WriteXml(writer);

            writer.WriteEndElement();
        }
        #endregion

        #region ISerializable members
        /// <summary>
        /// The deserialization constructor only calls the base constructor; this class's data is
        /// restored in SetObjectData.
        /// </summary>
        protected ChapterElement(SerializationInfo info, StreamingContext context) : base(info, context) {
        }

        /// <summary>
        /// Получение данных для сериализации
        /// </summary>
        /// <param name="info">Хранилище данных</param>
        /// <param name="context">Контекст</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            // Stores the two values under the same keys SetObjectData reads back.
            info.AddValue("RowTemplate", RowTemplate);
            info.AddValue("ConsistedChapters", ConsistedChapters);

            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Установка данных для сериализации
        /// </summary>
        /// <param name="info">Хранилище данных</param>
        /// <param name="context">Контекст</param>
        public override void SetObjectData(SerializationInfo info, StreamingContext context) {
            // Owners are re-bound after each value is read; both values are expected to be present
            // in the stored data.
            RowTemplate = info.GetValue("RowTemplate", typeof(RowTemplate)) as RowTemplate;
            RowTemplate.Chapter = this;

            ConsistedChapters = info.GetValue("ConsistedChapters", typeof(LinkTemplateList)) as LinkTemplateList;
            ConsistedChapters.ParentChapter = this;

            base.SetObjectData(info, context);
        }
        #endregion
        /// <summary>
        /// Exposes the custom-table option through ICustomTableChapter; reading it may create or
        /// share the OptimizationOptions instance.
        /// </summary>
        bool ICustomTableChapter.IsCustom
        {
            get
            {
                return OptimizationOptions.CustomTable;
            }
        }

        /// <summary>
        /// Forwards the SaveFlags option from OptimizationOptions in the same way.
        /// </summary>
        bool ICustomTableChapter.SaveFlags
        {
            get
            {
                return OptimizationOptions.SaveFlags;
            }
        }
    }
}
