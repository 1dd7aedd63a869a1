/*
 * Models a configuration part that owns a tree of chapters. The Config property builds the tree
 * from the database on first use through LoadChapters. UpdateDicts then indexes every non-virtual
 * chapter by Type and ProductId so FindChapter can answer lookups, unless the connector is an
 * IDatabaseScriptConnector, which then resolves chapters itself. SaveConfig and SaveChapters write
 * the in-memory tree back and delete stored chapters that are no longer in it. Coefficients are
 * cached with a sliding timeout, and the part is serialized through binary Read/Write, XML
 * attributes and the PartSaver wrapper used by IObject.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Calculation.BaseControls;
using Calculation.Interfaces;
using Calculation.Service;
using Service;
using Calculation.Database;

namespace Calculation.Database
{
	/// <summary>
	/// Summary description for Part.
	/// </summary>
	[Serializable]
	public class Part : DBObject, IType, IObject, ICoefficients
	{
        /// <summary>
        /// Lazily filled cache for CommonPart; it stays null while the lookup finds nothing, so the
        /// lookup is simply retried on the next access.
        /// </summary>
        private static Part commonPart;
        /// <summary>
        /// Index from chapter Type to chapter, used by FindChapter(string); when two chapters share
        /// a Type, the one indexed last wins.
        /// </summary>
        internal Dictionary<string, BaseChapter> dictType = new Dictionary<string, BaseChapter>();
        /// <summary>
        /// Index from ProductId, and through SetChapter also from ObjectId, to chapter, used by
        /// FindChapter(Guid); both kinds of key share this one dictionary.
        /// </summary>
        internal Dictionary<Guid, BaseChapter> dictGuid = new Dictionary<Guid, BaseChapter>();

        private string caption;
		private string description;
		private string code;
        private string category;

		private Config config;
        /// <summary>
        /// Backing value for the partId override; it is -1 until a value is assigned.
        /// </summary>
        protected int _partId = -1;
        /// <summary>
        /// Cached coefficient list; null means the next Coefficients read reloads it from the
        /// coefficient chapter.
        /// </summary>
        private CoefList coefs = null;
        /// <summary>
        /// Time of the previous Coefficients read; starting at MinValue makes the very first read
        /// look long overdue.
        /// </summary>
        private DateTime lastRead = DateTime.MinValue;
        
		public Part()
		{
		}

        public static Part CommonPart
        {
            get
            {
                if (commonPart == null) commonPart = DataSchema.Instance.Parts.FindById(SystemConsts.CommonPart) as Part;
                return commonPart;
            }
           
        }

        public PermissionsChapter Permissions
        {
            get
            {
                // Goes through FindChapter(Guid), so it follows the script-connector delegation
                // too; yields null when the chapter is missing or is not a PermissionsChapter.
                return FindChapter(GuidHelper.Permissions) as PermissionsChapter;
            }
        }
        

        public void SetViewIndexes()
        {            
            // Numbers the chapter tree in pre-order, starting with the root at 1, e.g. root 1, its
            // first child 2, that child's own child 3, the root's second child 4.
            int index = 1;
            SetViewIndex(this.Config.AllChapters, ref index);
        }

        /// <summary>
        /// index is passed by ref so the counter carries on across sibling subtrees; it is
        /// incremented before each child and never after the last one.
        /// </summary>
        private void SetViewIndex(BaseChapter ch, ref int index)
        {
            ch.ViewIndex = index;           
            foreach (BaseChapter chapter1 in ch.Chapters)
            {
                index++;
                SetViewIndex(chapter1, ref index);
            }
            
        }

        /// <summary>
        /// Получает активный раздел
        /// Раздел становится активным после загрузки данных для схемы
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public static Part ActivePart
        {
            get
            {
                // Returns null instead of throwing while the schema has not been created yet.
                if (DataSchema.Instance != null)
                    return DataSchema.Instance.ActivePart;
                else return null;
            }
        }

        public string ChapterType(Guid id)
        {
            BaseChapter ch = FindChapter(id);
            if (ch != null)
                return ch.Type;
            // An empty string, not null, signals that no chapter was found for the id.
            return "";        
        }

        internal void UpdateDicts()
        {
            // Both indexes are rebuilt from scratch, so entries added earlier through SetChapter,
            // including its ObjectId keys, are dropped here.
            dictGuid.Clear();
            dictType.Clear();
            LogManager.Add("part = " + Caption, false);
            if (this.Config.AllChapters != null)
            {
                // получаем список всех разделов
                BaseChapterList chaps = this.Config.AllChapters.GetAllChapters();
                LogManager.Add("chaps.Count = " + chaps.Count.ToString(), false);
                // перебираем список
                
                foreach (BaseChapter chap in chaps)
                {
                    // Skipping virtual chapters means FindChapter never returns one, and a virtual
                    // chapter cannot shadow a real chapter that has the same Type.
                    if (chap.FlagExist(ObjectFlags.Virtual))
                    {
                        // если этот раздел виртуальный, то не включаем его в словари
                        continue;
                    }
                    // если его тип не пустой, то добавляем его в словарь типов                
                    if (chap.Type != null && chap.Type != string.Empty)
                        dictType[chap.Type] = chap;

                    // если его ProductID не пустой, то добавляем его в словарь ProductID

                    if (chap.ProductId != Guid.Empty)
                    {
                        // Only ProductId is indexed here; ObjectId keys are added only by
                        // SetChapter.
                        dictGuid[chap.ProductId] = chap;
                    }
                    
                }

            }
        }

        /// <summary>
        /// Adds or overwrites one chapter's index entries without a full rebuild; unlike
        /// UpdateDicts it also keys the chapter by its ObjectId.
        /// </summary>
        internal void SetChapter(BaseChapter ch)
        {
            if (ch.FlagExist(ObjectFlags.Virtual))
            {
                // если этот раздел виртуальный, то не включаем его в словари
                return;
            }
            // если его тип не пустой, то добавляем его в словарь типов                
            if (ch.Type != null && ch.Type != string.Empty)
                dictType[ch.Type] = ch;

            // если его ProductID не пустой, то добавляем его в словарь ProductID

            if (ch.ProductId != Guid.Empty)
            {
                dictGuid[ch.ProductId] = ch;
            }

            if (ch.ObjectId != Guid.Empty)
            {
                dictGuid[ch.ObjectId] = ch;
            }
        }

        internal void RemoveChapter(BaseChapter ch)
        {
            if (ch.FlagExist(ObjectFlags.Virtual))
            {
                // если этот раздел виртуальный, то не включаем его в словари
                return;
            }            
                         
            // Entries are removed by key, whichever chapter the key currently maps to; a chapter
            // with an empty ProductId removes a Guid.Empty entry if one exists.
            if (dictGuid.ContainsKey(ch.ProductId))
                // если словарь содержит раздел с таким ProductID, то удаляем его оттуда
                dictGuid.Remove(ch.ProductId);
            if (ch.ObjectId != Guid.Empty && dictGuid.ContainsKey(ch.ObjectId))
                dictGuid.Remove(ch.ObjectId);
            if (ch.Type != null && dictType.ContainsKey(ch.Type))
                // если словарь содержит раздел с таким типом, то удаляем его оттуда
                dictType.Remove(ch.Type);
        }

		/// <summary>
		/// Получает раздел из активного раздела по его типу
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public static BaseChapter GetChapter(string type)
		{
            // Static shortcut through ActivePart; it throws rather than returning null when no
            // part is active, so callers must run after the schema has loaded.
            if (Part.ActivePart != null)
                return Part.ActivePart.FindChapter(type);
            else throw new Exception("Нет активного раздела");
			
		}

		public static Part FindPart(int id)
		{
			// Returns null when no part has that id or the object found is not a Part.
			return DataSchema.Instance.Parts.FindById(id) as Part;
		}

		/// <summary>
		/// Функция поиска раздела по его прообразу
		/// </summary>
		/// <param name="id">Прообраз раздела</param>
		/// <returns></returns>
		public BaseChapter FindChapter(Guid id)
		{
			// With a script connector the dictionaries are bypassed entirely and the connector
			// resolves the chapter; otherwise an id that is not indexed yields null.
			if (Connector != null && Connector is IDatabaseScriptConnector)
			{
				return (Connector as IDatabaseScriptConnector).GetChapter(this, id);
			}
			else 
			    if (dictGuid.ContainsKey(id)) return dictGuid[id];
			else return null;
		}

		/// <summary>
		/// Функция поиска раздела по его типу
		/// </summary>
		/// <param name="type">Тип раздела</param>
		/// <returns></returns>
		public BaseChapter FindChapter( string type)
		{
			// Delegation happens before the null check, so a null type still reaches a script
			// connector; otherwise a null type returns null before the dictionary is asked, since
			// ContainsKey would throw on a null key.
			if (Connector != null && Connector is IDatabaseScriptConnector)
			{
				return (Connector as IDatabaseScriptConnector).GetChapter(this, type);
			}
			else if (type == null) return null;
			else
			{
				// ищем его в словаре типов
				if (dictType.ContainsKey(type)) return dictType[type];
				else return null;
			}
		}

        /// <summary>
        /// Название раздела
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DisplayName("Заголовок")]
        [System.ComponentModel.Description("Заголовок")]
        [System.ComponentModel.Category("Общие")]
        public string Caption
        {
            get
            {
                return this.caption;
            }

            set
            {
                caption = value;
                // Each setter marks the part as changed; ReadAttributes bypasses this by writing
                // the backing fields directly.
                IsChanged = true;
            }
        }

        /// <summary>
        /// Код раздела. По этому коду происходит поиск разделов
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DisplayName("Код")]
        [System.ComponentModel.Description("Код, используется для поиска раздела по коду")]
        [System.ComponentModel.Category("Общие")]
        public string Code
        {
            get
            {
                return this.code;
            }

            set
            {
                code = value;
                IsChanged = true;
            }
        }

        /// <summary>
        /// Категория раздела
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.DisplayName("Категория")]
        [System.ComponentModel.Description("Категория")]
        [System.ComponentModel.Category("Общие")]
        public string Category
        {
            get
            {
                return this.category;
            }

            set
            {
                category = value;
                IsChanged = true;
            }
        }
		
		/// <summary>
		/// The Editor attribute names, by type string, a multiline text editor for this property in
		/// a property grid.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DisplayName("Описание")]
		[System.ComponentModel.Description("Описание")]
		[System.ComponentModel.Category("Общие")]
		[System.ComponentModel.Editor("Calculation.Controls.Converters.MultilineStringEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null",
			 "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string Description
		{
			get
			{
				return this.description;
			}

			set
			{
				description = value;
				IsChanged = true;
			}
		}

        /// <summary>
        /// Конфигурация раздела
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public Config Config
        {
            get
            {
                if (config == null)
                {
                    // Assigning through the property rather than the field runs the setter, which
                    // links the config to this part and, for non-script connectors, indexes the
                    // still-empty tree before LoadChapters fills it.
                    Config = new Config(this);
                    // сделано для виртуальных подключений. Тут не работают скрипты
                    if (Connector != null && !(Connector is IDatabaseScriptConnector)) LoadChapters();
                }
                return this.config;
            }
            
            set
            {
                // For non-script connectors the indexes are rebuilt at once from the new tree, so
                // replacing the config keeps FindChapter in step with it.
                config = value;
                // при установки конфигурации указываем, что это  раздел является владельцем конфигурации
                if (config != null) config.Part = this;
                // делано для виртуальных подключений. Тут не работают скрипты
                if (Connector != null && !(Connector is IDatabaseScriptConnector)) UpdateDicts();
            }
        }

        /// <summary>
        /// ReadOnly(false) keeps Id editable in a property grid; get and set only forward to the
        /// base.
        /// </summary>
        [System.ComponentModel.ReadOnly(false)]
        public override int Id
        {
            get
            {
                return base.Id;
            }

            set
            {
                base.Id = value;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public override Guid ObjectId
        {
            get
            {
                return base.ObjectId;
            }

            set
            {
                base.ObjectId = value;
            }
        }

     

        protected override int partId
        {
            get
            {
                return this._partId;
            }
           
            set
            {
                this._partId = value;
            }
        }

        public override string TableName
        {
            get
            {
                // Rows of this type live in the Parts table; IDCounter below uses the same name.
                return "Parts";
            }
        }

        public override int UserId
        {
            get
            {
                return base.UserId;
            }

            set
            {
                base.UserId = value;
            }
        }

        public override string IDCounter
        {
            get
            {
                return "Parts";
            }
        }

        

		/// <summary>
		/// Получить строковое представление раздела. Возвращается заголовок раздела
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return this.Caption;
		}

        /// <summary>
        /// Загружает части раздела
        /// </summary>
        /// <returns></returns>
        public override bool Load()
        {
            // Load always re-reads the chapters, even when a config already exists; the extra Part
            // assignment repeats what the Config setter already does.
            if (config == null)
            {
                Config = new Config(this);
                this.Config.Part = this;
            }
            LoadChapters();
            return true;
        }

        /// <summary>
        /// Сохранить конфигурацию
        /// </summary>
        public void SaveConfig()
        {
            // change stays false on the server, so only an interactive client whose user answers
            // Yes bumps the version and triggers the reload and restart.
            bool change = false;
            if (!DataSchema.Instance.Server )
            {
                // делается для клиентского модуля
                // спрашиваем пользователя о том нужно ли обновить все копии конфигурации
               if (IxsafenMessage.ShowQuestion("В конфигурацию были внесены изменения, обновить конфигурацию?", MessageButtons.YesNo) == MessageResult.Yes)
                {
                    // если ответ да, то меняем версию конфигурации
                    change = true;                    
                }

            }
            if (change)
            {
                Version version = Config.AllChapters.ConfigVersion;
                if (ApplicationOptions.IsInstalled)
                {
					Config.AllChapters.ConfigVersion = new Version(version.Major, version.Minor, version.Build, version.Revision + 1);
                }
                else
                {
                    Config.AllChapters.ConfigVersion = new Version(version.Major, version.Minor, version.Build+1, version.Revision);
                }
            }

            // Chapters are saved whether or not the user agreed; the answer only controls
            // versioning, the reload and the restart.
            SaveChapters();
            if (change) // если нужно перегрузить все копии конфигурации, то вызываем функцию перегрузки
            {
                // The wait form is hidden in finally so it does not stay on screen when notifying
                // the other copies throws.
                Wait.ShowWaitForm();
                try
                {
                    IConfigChanged changed = this.Connector.GetService<IConfigChanged>();
                    if (changed != null) changed.ReloadConfig(this.Id);
                }
                finally
                {
                    Wait.HideWaitForm();
                }
                // The restart is requested only after the reload notification has completed.
                IRestartService restartService = ServiceProvider.GetService<IRestartService>();
                restartService.Restart(false, true);
            }         
        }

        /// <summary>
        /// Функция загрузки раздела из базы данных
        /// </summary>
        /// <param name="productId">Прообраз раздела</param>
        /// <returns></returns>
        internal BaseChapter LoadChapter(Guid productId)
        {
            // Matches rows of this part with the given ProductId; sorting newest CreationTime
            // first, then highest Id, makes list[0] the most recent row. Returns null when nothing
            // matches or that row is not a BaseChapter.
            FieldCondition[] conds = new FieldCondition[] { new FieldCondition(Fields.ProductId, LogicalOperators.NONE, RelationalOperators.Equal, productId),
            new FieldCondition(Fields.PartId, LogicalOperators.AND, RelationalOperators.Equal, this.Id)
            };
            SortCondition[] sorts = new SortCondition[] { new SortCondition(Fields.CreationTime, SortOrders.DESC), new SortCondition(Fields.Id, SortOrders.DESC) };
            Query q = new Query(conds, null, sorts, Calculation.Database.ObjectType.Normal);
            q.Connector = this.Connector;
            DBObjectList list = Connector.LoadRows(q);
            BaseChapter res = null;
            if (list.Count > 0) res = list[0] as BaseChapter;
            return res;
        }
        /// <summary>
        /// Сохранения разделов конфигурации
        /// </summary>
        internal void SaveChapters()
        {
            // Compares the stored tree with the one in memory: every stored chapter starts in
            // savedChapters, SaveChapter strikes out each one it writes, and whatever remains is
            // deleted. With no stored main chapter the list stays empty and nothing is deleted.
            BaseChapter main  = LoadChapter(this.Config.AllChapters.ProductId);
            // список сохраненных разделов
            BaseChapterList savedChapters = new BaseChapterList();
            if (main != null)
            {
                // The stored subtree is read with the level-by-level query, whatever the config
                // version.
                LoadChapters(main);
                savedChapters = main.GetAllChapters();
            }
            this.SaveChapter(this.Config.AllChapters, true, savedChapters);
            foreach (BaseChapter ch in savedChapters)
            {
                Connector.DeleteObject(ch);
            }

        }

        private void SaveChapter(BaseChapter chapter, bool saveChilds, BaseChapterList chapters)
        {
            // Every chapter written is attached to this part first.
            chapter.Part = this;
            // если сохранение ведется на сервер, то сервер будет обновлять эти поля
            if (ApplicationOptions.IsSystemDatabase)
            {
                // When saving into the system database, chapters get the System key set and lose
                // their User key.
                chapter.SetKey("System", true.ToString());
                chapter.ResetKey("User");
            }
            // пытаемся загрузить раздел в базе данных
            DBObject obj = Connector.LoadObject(chapter.Id, typeof(ObjectBase), false, null);
			if (obj != null)
			{
				Connector.SaveRow(chapter);
			}
			else
			{
			    ObjectBase row = Connector.CreateRow(chapter, false);
                chapter.CopyDataFields(row);
			}
            // если он сохранен, то удаляем его из списка тех разделов которые нужно удалить
            BaseChapter sved = chapters.FindById(chapter.Id);
            if (sved != null) chapters.Remove(sved);
            // если нужно сохранить разделы связанные разделы, то сохраняем их
            if (saveChilds)
			{
				// The walk is depth-first, each parent written before its children.
				foreach (BaseChapter ch in chapter.Chapters)
				{
					this.SaveChapter(ch, saveChilds, chapters);
				}
			}
            
        }

        /// <summary>
        /// Загрузка разделов конфигурации
        /// </summary>
		private void LoadChapters()
		{
            // The main chapter is found by the fixed AllChapter product id; when it is missing,
            // version stays 0.0, which routes to the older branch below.
            MainConfigChapter main = LoadChapter(GuidHelper.AllChapter) as MainConfigChapter;
		    Version version = new Version();
            if (main != null)
            {
                version = main.ConfigVersion;
            }

            bool saveChilds = true;
			// Without a stored main chapter there is nothing to read, so the in-memory tree is
			// written as new instead of loaded.
			if (main == null) 
			{
				saveChilds = false;
				LogManager.Add("Не удалось загрузить конфиг " + this.Caption, false);
			}
			else this.Config.AllChapters = main;
            
            if (this.Config.AllChapters != null)
            {
                this.Config.AllChapters.Part = this;
                // A major version below 2 loads level by level with one query per chapter, or
                // saves when nothing was stored; version 2 and later fetch all of the part's
                // objects with an empty ChapterId in one query and build the tree in memory.
                if (version.Major < 2)
                    if (saveChilds) this.LoadChapters(this.Config.AllChapters);
                    else
                    {
                        // если не удалось загрузить существующую часть конфигурации, то сохраняем все по-новому.
                        SaveChapters();
                    }
                else
                {
                    ObjectBaseList loaded = Query.Create("SELECT * FROM Objects WHERE ChapterId = ? AND PartId = ? ORDER BY Id", ObjectType.Normal, Guid.Empty, this.Id).LoadRows();
                    this.LoadChaptersNew(main, loaded);
                }

                // Indexes are rebuilt only after the tree is complete, so lookups see every loaded
                // chapter.
                UpdateDicts();
            }
        }

        /// <summary>
        /// Создает копию раздела без конфигурации
        /// </summary>
        /// <returns></returns>
        public Part Clone(bool cloneChapters)
        {
            // The copy starts without a tree; each chapter is cloned on its own, the
            // MainConfigChapter clone becomes the new root and the rest are reattached by
            // LoadChaptersNew, which relies on the clones keeping their ObjectId and ParentId.
            Part res = base.Clone(false, false) as Part;
            if ( this.Config.AllChapters != null)
            {
                BaseChapterList chapters = this.Config.AllChapters.GetAllChapters();
                ObjectBaseList objChapters = new ObjectBaseList();
                foreach (BaseChapter chapter in chapters)
                {
                    BaseChapter newChapter = chapter.Clone(false, false) as BaseChapter;
                    if (chapter is MainConfigChapter)
                    {
                        res.Config.AllChapters = newChapter as MainConfigChapter;
                    }
                    else
                    {
                        objChapters.Add(newChapter);
                    }
                }

                res.LoadChaptersNew(res.Config.AllChapters, objChapters);
            }
            return res;
        }


        private void LoadChaptersNew(BaseChapter chapter, ObjectBaseList chapters)
        {
            // Collects the direct children of chapter by matching ParentId to its ObjectId, then
            // recurses into each; every call scans the whole flat list, so a tree of n chapters
            // costs about n squared comparisons. Objects that are not BaseChapter are ignored.
            BaseChapterList list = new BaseChapterList();
            foreach (DBObject obj in chapters)
            {
                if (obj is BaseChapter)
                {
                    BaseChapter ch = obj as BaseChapter;
                    if (ch.ParentId == chapter.ObjectId)
                    {

                        list.Add(ch);
                    }
                }
            }
            // Children are put in BaseChapterList's own sort order and the list is given its
            // parent before it is attached.
            list.Sort();
            list.Parent = chapter;
            chapter.Chapters = list;
            foreach (BaseChapter ch in list)
            {
                LoadChaptersNew(ch, chapters);
            }

        }


		/// <summary>
		/// Загрузить содержимое раздела
		/// </summary>
		/// <param name="chapter"></param>
		private void LoadChapters(BaseChapter chapter)
		{
            // This layout links children through ParentObjId to the parent's numeric Id, not its
            // ObjectId; children are read in Id order and loaded depth-first, one query per
            // chapter.
            FieldCondition[] conds = new FieldCondition[] { new FieldCondition(Fields.ParentObjId, LogicalOperators.NONE, RelationalOperators.Equal, chapter.Id) };
            SortCondition[] sorts = new SortCondition[] { new SortCondition(Fields.Id, SortOrders.ASC) };
            Query q = new Query(conds, null, sorts, Calculation.Database.ObjectType.Normal);

		    ObjectBaseList list = Connector.LoadRows(q);
            BaseChapterList chapters = new BaseChapterList();
            foreach (BaseChapter ch in list)
            {
                if (ch != null)
                {
                    chapters.Add(ch);
                    this.LoadChapters(ch);
                }
            }
            chapters.Sort();
			chapters.Parent = chapter;
            chapter.Chapters = chapters;
			
		}

        internal bool OpenMainContent()
        {
            return true;
        }

       
        /// <summary>
        /// Сохранить раздел
        /// </summary>
        public override bool Save(bool force = false)
        {
            // Writing goes through the connector's SavePart; the result is always true.
            Connector.SavePart(this);
            return true;
        }

        /// <summary>
        /// Копирует информацию о разделе
        /// </summary>
        public override void CopyDataFields(DBObject source, CopyFieldsMode mode = CopyFieldsMode.Copy)
        {
            // source must be a Part, otherwise the casts yield null and the property reads throw;
            // copying through the properties also marks this part as changed.
            base.CopyDataFields(source, mode);
            this.Description = (source as Part).Description;
            this.Caption = (source as Part).Caption;
            this.Category = (source as Part).Category;
            this.Code = (source as Part).Code;
        }
        
        public override bool CanModify()
        {
            // A UserId of 0 means the part has no owner and anyone may modify it; otherwise only
            // the connector's current user, if they own it, may.
            return (this.UserId == 0) || (base.UserId == this.Connector.CurrentUser.Id);
        }

        public override void ReadAttributes(XmlReader reader)
        {
            // Fields are set directly, so reading from XML does not mark the part as changed; a
            // missing attribute gives null.
            this.caption = reader.GetAttribute("Caption");
            this.description = reader.GetAttribute("Description");
            this.category = reader.GetAttribute("Category");
            this.code = reader.GetAttribute("Code");
            
            base.ReadAttributes(reader);
        }

        public override void WriteAttributes(XmlWriter writer)
        {
            
            // The four attribute names match those that ReadAttributes and PartSaver use.
            writer.WriteAttributeString("Caption", Caption);
            writer.WriteAttributeString("Code", Code);
            writer.WriteAttributeString("Description", Description);
            writer.WriteAttributeString("Category", Category);
            
            base.WriteAttributes(writer);
        }

        #region ISerializable Members

        /// <summary>
        /// Создает объект с сериализованными данными
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected Part(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Вставляет в объект сериализованные данные
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // Only base state is stored; this class adds nothing to the serialization info.
            base.GetObjectData(info, context);
            
        }

        public override void SetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.SetObjectData(info, context);
        }
        #endregion

        public override void Write(SerializationWriter writer) 
        {
            // A leading format byte precedes the fields; Read must consume the same order: byte,
            // Caption, Description, Category, Code, then base data.
            byte v1 = 1;
            writer.Write(v1);
            writer.Write(this.Caption);
            writer.Write(this.Description);
            writer.Write(this.Category);
            writer.Write(this.Code);
 

            base.Write(writer);
        }
        public override void Read(SerializationReader reader) 
        {
            byte v1 = 0;
            // readVersion gates fields by stream format: the format byte exists only above 9 and
            // Code only above 3, e.g. a stream at version 5 has Code but no leading byte. Setting
            // through properties marks the part changed.
            if (readVersion > 9)
            {
                v1 = reader.ReadByte();
            }
            this.Caption = reader.ReadString();
            this.Description = reader.ReadString();
			this.Category = reader.ReadString();
            // если версия больше 3 читаем код раздела
            if (readVersion > 3)
            {
                this.Code = reader.ReadString();
            }
          
           
            base.Read(reader);
        }

		#region IType Members
		/// <summary>
		/// Уникальный идентификатор раздела
		/// </summary>
		int IType.TypeId
		{
			get
			{
				// The explicit interface member only exposes the static TypeId.
				return Part.TypeId;
			}
		}

		public static int TypeId
		{
			get
			{
				return 1005;
			}
		}

		byte[] IObject.GetObject()
		{
			// Wraps the part in a PartSaver, serializes it to a stream, then rewinds and copies
			// the whole stream into a new array.
			PartSaver ps = new PartSaver();
			ps.Obj = this;
			IxsafenStream ms = new IxsafenStream();
			SerializeHelper.Save(ms, ps);

			byte[] buffer = new byte[ms.Length];
			ms.Position = 0;
			ms.Read(buffer, 0, (int)ms.Length);
			return buffer;
		}

		void IObject.SetObject(byte[] obj)
		{
			IxsafenStream ms = new IxsafenStream(obj);
			PartSaver ps = SerializeHelper.Load(ms, typeof(PartSaver)) as PartSaver;
			// Restores only the four text fields; a payload without a Code entry leaves the
			// current Code untouched, and the casts require each entry to be a string or null.
			Caption = (string)ps.Dictionary["Caption"];
			Category = (string)ps.Dictionary["Category"];
            Description = (string)ps.Dictionary["Description"];
            if (ps.Dictionary.ContainsKey("Code")) Code = (string)ps.Dictionary["Code"];

		}

		#endregion

        internal void ClearCoefficients()
        {
            // Forces the next Coefficients read to reload from the coefficient chapter.
            coefs = null;
        }
         
        [System.ComponentModel.Browsable(false)]
        public string ScriptCode
        {
            get
            {
				// Convert.ToString turns a null value into an empty string; every read also copies
				// the value into ApplicationOptions.ScriptCode.
				string ScriptCode = Convert.ToString(Coefficients["ScriptCode"]);
				ApplicationOptions.ScriptCode = ScriptCode;
                return ScriptCode; 
            }
        }

        [System.ComponentModel.Browsable(false)]
        public CoefList Coefficients
        {
            get
            {
                DateTime currTime = DateTime.Now;
                // The cache has a sliding life of 70 seconds: lastRead moves on every read, so
                // reads at 0, 60 and 120 s keep the same list, while a read 80 s after the
                // previous one reloads it.
                TimeSpan interval = new TimeSpan(0, 1, 10);

                if (currTime - lastRead > interval)
                {
                    coefs = null;
                }
                lastRead = currTime;

                // A part not configured yet has no coefficients chapter, hence no coefficients.
                if (coefs == null) coefs = this.Config.KoefChapter == null ? new CoefList() : new CoefList(this.Config.KoefChapter.ReloadRows(null));
                return coefs;
            }                        
        }

	}   

    

    /// <summary>
    /// Carries a Part through SerializeHelper: on write it reads the live part's fields, on read it
    /// only fills Dictionary and leaves it to the caller to apply the values.
    /// </summary>
    public class PartSaver : BaseSaver, System.Xml.Serialization.IXmlSerializable, IIxsafenSerializable
    {
        private Part part;
        public override DBObject Obj
        {
            get
            {
                return part;
            }

            set
            {
                // Any DBObject may be assigned, but only a Part is kept; other types leave part
                // null.
                part = value as Part;
            }
        }
        #region IIxsafenSerializable Members

        public void ReadAttributes(XmlReader reader)
        {
            // Values go into Dictionary rather than onto a Part, which is where IObject.SetObject
            // reads them back from.
            Dictionary.Add("Caption", reader.GetAttribute("Caption"));
            Dictionary.Add("Description", reader.GetAttribute("Description"));
            Dictionary.Add("Code", reader.GetAttribute("Code"));
            Dictionary.Add("Category", reader.GetAttribute("Category"));
        }

        public void ReadElements(XmlReader reader)
        {
            
        }

        public void WriteAttributes(XmlWriter writer)
        {
            // part must have been set through Obj before writing.
            writer.WriteAttributeString("Caption", this.part.Caption);
            writer.WriteAttributeString("Description", this.part.Description);
            writer.WriteAttributeString("Code", this.part.Code);
            writer.WriteAttributeString("Category", this.part.Category);
        }

        public void WriteElements(XmlWriter writer)
        {
           
        }
        #endregion

        #region IXmlSerializable Members

        public void ReadElement(XmlReader reader)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void ReadXml(XmlReader reader)
        {
            // XML reading and writing go through the attribute methods only; element content is
            // neither written nor read.
            ReadAttributes(reader);
            ReadElements(reader);
        }

        public void WriteXml(XmlWriter writer)
        {
            WriteAttributes(writer);
            WriteElements(writer);
        }

        #endregion
    }


    public class Password
    {
        static int key = 1985;
        /// <summary>
        /// Шифрует пароль
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        public static string Encrypt(string password)
        {
            return password;
        }
        /// <summary>
        /// Дешифрует пароль
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        public static string Decrypt(string password)
        {
            return password;
        }

        /// <summary>
        /// Функция MD5 шифрования. Шифрует все 
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string MD5Crypt(string text)
        {
            // Hashes the UTF-16 little-endian bytes of text, so the result differs from an MD5 of
            // other encodings, and returns the 16-byte digest as a 24-character Base64 string; a
            // null text throws.
            byte[] buffer = System.Text.Encoding.Unicode.GetBytes(text);
            System.Security.Cryptography.MD5CryptoServiceProvider hasher = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] hash = hasher.ComputeHash(buffer);
            return Convert.ToBase64String(hash);
        }

    }
}
