/*
 * Models one chapter node in a tree of chapters that belongs to a Part. It holds display, sorting,
 * filter, key and permission settings, links to its parent and its lazily built children, and
 * creates, loads and queries the data objects filed under it. Several settings fall back up the
 * tree when unset: Part, Config, KeyFields and the two filters. Object loading is forwarded to the
 * nearest ancestor that implements IChapter. Chapter settings are stored as a versioned binary
 * body: GetObject builds it and SetObject reads it back. That body is embedded in both the binary
 * Read/Write path and the XML ChapterBody element, and bodies that fail to parse are handed to
 * ChapterSaver instead.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Reflection;
using System.IO;


using Service;


using Calculation.Database;
using Calculation.Database.Filters;
using Calculation.Database.Service;
using Calculation.Interfaces;
using Calculation.Database.Interfaces;
using Calculation.Service;

namespace Calculation.Database
{
    /// <summary>
    /// Implements ICustomTypeDescriptor so that property grids get the descriptors built by
    /// GetProperties1, which are filtered and possibly read-only, instead of the raw reflected
    /// property set.
    /// </summary>
    [Serializable]
    public class BaseChapter : ObjectBaseImp, IObject, IRemotableType, ICustomTypeDescriptor, IChapterType
    {
        public BaseChapter( )
        {
            // Every chapter gets a fresh ObjectId, including those built through the other
            // constructors, because they chain to this one.
            ObjectId = Guid.NewGuid( );
        }

        public BaseChapter(BaseChapter parent)
            : this()
        {
            // The ParentChapter setter also sets ParentObject and the Guid ParentId. The int
            // parentId field below is copied separately from the parent's int id.
            ParentChapter = parent;
            if (ParentChapter != null)
            {
                parentId = ParentChapter.id;
            }
        }

        public BaseChapter(BaseChapter parent, string type, string caption)
            : this(parent)
        {
            // Type is set through its property, so if Part is already known the chapter is
            // re-registered with Part under the new type.
            Type = type;
            Caption = caption;
        }

        /// <summary>
        /// Not serialized. A deserialized chapter reads Config from its Part until one is assigned
        /// again.
        /// </summary>
        [NonSerialized]
        private Config config;

        /// <summary>
        /// Backing field for Type. SetObject writes it directly, which bypasses the Part
        /// re-registration that the Type setter performs.
        /// </summary>
        protected string type;
        protected int id;
        protected int parentId;

        /// <summary>
        /// Builds a detached selection chapter: it is not added to Chapters, and AddSelection is
        /// the method that also attaches it.
        /// </summary>
        public virtual SelectionChapter CreateSelection(string caption)
        {
            SelectionChapter ch = new SelectionChapter();
            // Part is assigned before InitNew so that the new chapter's initialisation already
            // sees the owning Part.
            ch.Part = Part;
            ch.InitNew();
            ch.ParentChapter = this;
            ch.Caption = caption;
            // Under a Chapter, the selection is keyed by that chapter's ProductId. Under another
            // selection it inherits the same SelectionChapterId, so nested selections all point at
            // one source chapter. Under any other parent the id stays unset.
            if (this is Chapter)
                ch.SelectionChapterId = (this as Chapter).ProductId;
            if (this is SelectionChapter)
                ch.SelectionChapterId = (this as SelectionChapter).SelectionChapterId;
            return ch;
        }

        public virtual SelectionChapter AddSelection(string caption)
        {
            SelectionChapter ch = CreateSelection(caption);
            // Adding through Chapters can trigger the lazy child fetch if it has not happened yet.
            this.Chapters.Add(ch);
            return ch;
        }

        [Browsable(false)]
        public bool IsCustomTable
        {
            get
            {
                // Only chapters implementing ICustomTableChapter can report true, and then only
                // when their IsCustom flag is set.
                if (this is ICustomTableChapter)
                    return (this as ICustomTableChapter).IsCustom;
                return false;
            }
        }


        /// <summary>
        /// Lazily built child list. It is not serialized, so after deserialization it is rebuilt on
        /// first access to Chapters.
        /// </summary>
        [NonSerialized]
        BaseChapterList sb = null;

        public override Part Part
        {
            get
            {
                // Falls back to the top chapter's Part when none is set here. If this chapter is
                // the root, base.Part is returned even when it is null.
                if (base.Part != null)
                    return base.Part;
                else if (this.TopChapter != this)
                    return this.TopChapter.Part;
                return base.Part;
            }
            set
            {
                base.Part = value;
                // With a script connector the children are not pushed the new Part, because
                // enumerating Chapters here would fetch child chapters from the connector. Those
                // children resolve Part through their top chapter instead.
                if (!(Connector is IDatabaseScriptConnector))
                {
                    foreach (BaseChapter ch in Chapters)
                    {
                        ch.Part = value;
                    }
                }
            }
        }

        [Browsable(false)]
        public virtual Config Config
        {
            get
            {
                // Without its own Config the chapter uses the Part's Config. It returns null only
                // when neither is available.
                if( config == null && this.Part != null )
                    return this.Part.Config;

                return config;
            }
            set
            {
                config = value;
                // Assigning Config pushes it into the whole subtree recursively. This enumerates
                // Chapters and so may trigger the lazy child fetch.
                foreach (BaseChapter ch in Chapters)
                {
                    ch.Config = config;
                }
            }
        }

        [XmlIgnore]
        public virtual BaseChapter this[int i]
        {
            get
            {
                // Index access goes through Chapters, so the first access may load the children.
                // Out-of-range behaviour is whatever BaseChapterList does.
                return this.Chapters[i];
            }
            set
            {
                this.Chapters[i] = value;
            }
        }



        [Browsable(false)]
        public BaseChapterList Chapters
        {
            get
            {
                if( sb == null )
                {
                    // With a script connector the children are fetched once, using this chapter's
                    // Part and ProductId, and then cached. Any other case starts with an empty
                    // list. In both cases the list's Parent points back here.
                    if( Connector != null && Connector is IDatabaseScriptConnector )
                    {
                        sb = (Connector as IDatabaseScriptConnector).GetChildChapters(this.Part, ProductId);
                        sb.Parent = this;
                    }
                    else
                    {
                        sb = new BaseChapterList();
                        sb.Parent = this;
                    }
                }
                return sb;
            }
            set
            {
                // Assigning null resets the children to a new empty list owned by this chapter. A
                // non-null list is stored as given, without its Parent being changed.
                sb = value;
                if (sb == null)
                {
                    sb = new BaseChapterList();
                    sb.Parent = this;
                }
            }
        }

        /// <summary>
        /// Returns all descendants in depth-first pre-order, excluding this chapter. For example,
        /// children A (with child A1) and B give A, A1, B.
        /// </summary>
        public BaseChapterList GetChildChapters( )
        {
            BaseChapterList tmp = new BaseChapterList( );

            foreach( BaseChapter ch in Chapters )
            {
                tmp.Add( ch );
                tmp.AddRange(ch.GetChildChapters());
            }
            return tmp;
        }

        /// <summary>
        /// Cache for HasSubChapters. Nothing in this class clears it, so children added after the
        /// first read do not change the answer.
        /// </summary>
        private System.Nullable<bool> hasSubchapters = null;

        [Browsable(false)]
        public bool HasSubChapters
        {
            get
            {
                // Computed only on the first read, by collecting the whole ISubChapter subtree and
                // checking that it is not empty.
                if (!hasSubchapters.HasValue)
                {
                    hasSubchapters = GetSubChapters().Count > 0;
                }
                return hasSubchapters.Value;
            }
        }

        /// <summary>
        /// Descends only through children that implement ISubChapter. A child that does not
        /// implement it is skipped together with its entire branch, even if deeper chapters are
        /// sub-chapters.
        /// </summary>
        public BaseChapterList GetSubChapters()
        {
            BaseChapterList tmp = new BaseChapterList();

            foreach (BaseChapter ch in Chapters)
            {
                if (ch is ISubChapter)
                {
                    tmp.Add(ch);
                    tmp.AddRange(ch.GetSubChapters());
                }
            }
            return tmp;
        }

        /// <summary>
        /// Like GetChildChapters, but includes this chapter first. A leaf returns a list with just
        /// itself.
        /// </summary>
        public BaseChapterList GetAllChapters()
        {
            BaseChapterList tmp = new BaseChapterList();

            tmp.Add(this);

            foreach (BaseChapter ch in Chapters)
            {
                tmp.AddRange(ch.GetAllChapters());
            }
            return tmp;
        }

        /// <summary>
        /// создает объект подраздела данного раздела
        /// </summary>
        public virtual BaseChapter CreateChapter( )
        {
            return null;
        }
	/// <summary>
	///  загружает объект по id и возвращает его
	/// </summary>
        public virtual DBObject LoadObject(int id, bool loadData, ObjectType objectType = ObjectType.Normal)
        {
            // Loading is done by the nearest IChapter ancestor. Since IChapter returns the chapter
            // itself once it is an IChapter, or when no ancestor is one, the forwarding stops
            // after at most one hop.
            BaseChapter ch = this;
            if (this.IChapter != this)
            {
                ch = this.IChapter;
                return ch.LoadObject(id, loadData, objectType);
            }

            // The connector receives this chapter as context, and typeof(ObjectBase) as the
            // requested type.
            return this.Connector.LoadObject(id, typeof(ObjectBase), loadData, objectType, this);
        }

        public virtual ObjectBase LoadObject(string base64str)
        {
            // Expects standard Base64. Invalid text makes Convert.FromBase64String throw a
            // FormatException before any deserialization starts.
            return this.LoadObject(Convert.FromBase64String(base64str));
        }

        public virtual ObjectBase LoadObject(byte[] data)
        {
            IxsafenStream str = new IxsafenStream(data);
            return LoadObject(str);
        }
        public virtual ObjectBase LoadObject(Stream str)
        {
            // The concrete type comes from GetObjectType. When the chapter has no data type,
            // nothing is read and null is returned.
            Type t = this.GetObjectType();
            if (t != null)
            {
                try
                {
                    ObjectBase ret = SerializeHelper.Load(str, t) as ObjectBase;
                    // The loaded object is bound to this chapter, not to the IChapter ancestor.
                    ret.Chapter = this;
                    return ret;
                }
                catch
                {
                    // When deserialization fails, whatever is left unread in the stream is written
                    // as text to chapter.txt under ApplicationOptions.DataPath, and the original
                    // exception is then rethrown.
                    TextReader r = new StreamReader(str);
                    string s = r.ReadToEnd();
                    System.IO.File.WriteAllText(ApplicationOptions.DataPath + "chapter.txt", s);
                    throw;
                }
            }
            return null;
        }

        public virtual DBObject LoadObject(Guid objectId)
        {
            // Shorthand that always loads the object's data.
            return LoadObject(objectId, true);
        }

        public virtual DBObject LoadObject(Guid objectId, bool loadData, ObjectType objectType = ObjectType.Normal)
        {
            BaseChapter ch = this;
            if (this.IChapter != this)
            {
                ch = this.IChapter;
                return ch.LoadObject(objectId, loadData, objectType);
            }
            return this.Connector.LoadObject(objectId, typeof(ObjectBase), loadData, objectType, this);
        }

        public virtual ObjectBase LoadObject(Guid productId, DateTime date, bool loadData, ObjectType objectType = ObjectType.Normal)
        {
            BaseChapter ch = this;
            if (this.IChapter != this)
            {
                ch = this.IChapter;
                return ch.LoadObject(productId, date, loadData, objectType);
            }
        
            // A date-based load asks the connector for the object by product id and this chapter's
            // PartId as of the given date.
            return this.Connector.LoadObject(productId, this.PartId, date, loadData, objectType, this);
        }

        /// <summary>
        /// Empty hooks around object save and delete, for derived chapters to override. They
        /// receive the object being processed.
        /// </summary>
        protected internal virtual void AfterObjectDeleted(ObjectBase obj)
        {
        }

        protected internal virtual void BeforeObjectDeleted(ObjectBase obj)
        {
        }

        protected internal virtual void AfterObjectSave(ObjectBase obj)
        {
        } 
        protected internal virtual void BeforeObjectSave(ObjectBase obj)
        {
        }

        /// <summary>
        /// создает объект подраздела данного раздела(подразделы должны быть помечены интерфейсом ISubChapter)
        /// </summary>
        public virtual BaseChapter CreateSubChapter()
        {
            return null;
        }

        public virtual bool CanCreateChapter()
        {
            return false;
        }

        public virtual bool CanCreateSubChapter()
        {
            return false;
        }

        public override bool CanModify()
        {
            // Modification is allowed exactly when the current Permission grants Edit.
            return this.Permission.Edit;
        }


        /// <summary>
        /// Decoded image cache built from imageSource. It is not serialized and is cleared whenever
        /// ImageSource is assigned.
        /// </summary>
        [NonSerialized]
        object image;
        private byte[] imageSource;

        [Browsable(false)]
        public virtual byte[] ImageSource
        {
            get
            {
                if (imageSource == null)
                {
                    // A sub-chapter under a ChapterElement shows its parent's icon. The result is
                    // not cached, so later changes to the parent's icon show through.
                    if (ParentChapter is ChapterElement && this is ISubChapter)
                    {
                    	return ParentChapter.ImageSource;
                    }
                    // Otherwise the default page icon is loaded once and cached.
                    imageSource = ImageResourceLoader.LoadImage(this.GetType(), "Calculation.Database.Icons.page_white.png");
                }
                // A stored empty array means "no icon": null is returned, and because the field is
                // non-null the default icon is not loaded again.
                if (imageSource != null && imageSource.Length == 0)
                    return null;
                return imageSource;
            }
            set
            {
                imageSource = value;
                image = null;
            }
        }

        [DisplayName("Иконка")]
        [Description("Иконка раздела")]
        [Category("Общие")]
        [TypeConverter(typeof(Calculation.Database.Service.ImageConverter))]
        [Editor("Calculation.Controls.Converters.ImageEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public object Image
        {
            get
            {
                if (image == null)
                {
                    // Decodes ImageSource lazily. If there is no source, the cache stays null and
                    // decoding is retried on the next read.
                    image = ImageResourceLoader.GetImage(ImageSource);
                }

                object ret = image;

                if (ret != null)
                {    
                    // Each caller receives a clone made while holding a lock on the cached image.
                    // Callers therefore never share or modify the cached instance. This requires
                    // the decoded image to implement ICloneable.
                    lock (image)
                    {
                        ret = (image as ICloneable).Clone();
                    }
                }

                return ret;
            }
            set
            {
                // The image is converted to bytes and stored through ImageSource, whose setter
                // drops the decoded cache so the next read decodes the new bytes.
                ImageSource = ImageResourceLoader.SetImage(value);
            }
        }

        [DisplayName("Тип редактирования")]
        [Description("Как редактируются объекты данного раздела")]
        [Category("Общие")]
        [TypeConverter(typeof(global::Service.EnumCustomConverter))]
        public virtual EditMode ChapterEditMode
        {
            // Describes how this chapter's objects are edited. It is separate from the EditMode
            // override below, which always reports InBase.
            get
            {
                return chapterEditMode;
            }
            set
            {
                chapterEditMode = value;
            }
        }


        private EditMode chapterEditMode = EditMode.InBase;

        [DisplayName("Флаги")]
        [Description("Флаги")]
        [Category("Общие")]
        public BaseChapterFlagsEnum BaseChapterFlags
        {
            get
            {
                // The getter forces DisableParent and DisableReplace on, and stores them in the
                // field. Whatever was assigned, every read, and so every body written by
                // GetObject, includes both flags.
                if (!baseChapterFlags.HasFlag(BaseChapterFlagsEnum.DisableParent))
                    baseChapterFlags |= BaseChapterFlagsEnum.DisableParent;
                if (!baseChapterFlags.HasFlag(BaseChapterFlagsEnum.DisableReplace))
                    baseChapterFlags |= BaseChapterFlagsEnum.DisableReplace;
                return baseChapterFlags;
            }
            set
            {
                baseChapterFlags = value;
            }
        }
        /// <summary>
        /// The flags start as AutoCheckOut only. The two Disable flags appear on the first read.
        /// </summary>
        private BaseChapterFlagsEnum baseChapterFlags = BaseChapterFlagsEnum.AutoCheckOut;

        /// <summary>
        /// Serialized text form of Filter, kept in the chapter body. An empty string means no
        /// filter of its own.
        /// </summary>
        internal string filter = "";

        [BrowsableAttribute(true)]
        [DisplayName("Фильтр")]
        [Description("Фильтр по умолчанию для свойств, отображаемых  в таблице")]
        [Category("Данные")]
        [Editor("Calculation.Controls.Converters.FilterEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [TypeConverter(typeof(Calculation.Database.Service.FilterConverter))]
        public Calculation.Database.Filters.BaseObjectLinkColumnFilter Filter
        {
            get
            {
                if (filterObj == null)
                {
                  // With no stored filter, the filter is taken from the IChapter ancestor each
                  // time, without caching, so changes there show through.
                  if (filter == string.Empty && this.IChapter != null && this.IChapter != this)
                    return this.IChapter.Filter;

                    // Otherwise a column filter is built once and cached. It is parsed from the
                    // stored text, or, when there is none, filled with defaults taken from a fresh
                    // instance of the real data type bound to this chapter.
                    filterObj = Activator.CreateInstance(typeof(Calculation.Database.Filters.ObjectColumnFilter)) as BaseObjectLinkColumnFilter;
                    if (filter != string.Empty)
                        filterObj = filterObj.GetObject(filter);
                    else
                    {
                        ObjectBase dbObj = null;

                        if (this.GetRealDataType() != null)
                        {
                            dbObj = Activator.CreateInstance( this.GetRealDataType( ) ) as ObjectBase;
                            dbObj.Chapter = this;
                            filterObj.LoadDefaults(dbObj);
                        }
                    }
                }
                return filterObj;
            }
            set
            {
                filterObj = value;
                // Setting a filter also refreshes its text form, so the next GetObject persists
                // it.
                filter = filterObj.GetString();
            }
        }
        BaseObjectLinkColumnFilter filterObj = null;

        /// <summary>
        /// Serialized text form of FilterLinks. It follows the same empty-string rule as filter.
        /// </summary>
        internal string filterLinks = "";

        [Browsable(true)]
        [DisplayName("Фильтр для связей")]
        [Description("Фильтр по умолчанию для свойств, отображаемых  в таблице связей")]
        [Category("Данные")]
        [Editor("Calculation.Controls.Converters.FilterEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [TypeConverter(typeof(Calculation.Database.Service.FilterConverter))]
        public Calculation.Database.Filters.BaseObjectLinkColumnFilter FilterLinks
        {
            get
            {
                if (filterLinksObj == null)
                {
                  // Same inheritance and caching as Filter, but for the link grid. The
                  // default-source object here is not bound to the chapter.
                  if (filterLinks == string.Empty && this.IChapter != null && this.IChapter != this)
                    return this.IChapter.FilterLinks;

                    filterLinksObj = Activator.CreateInstance(typeof(Calculation.Database.Filters.LinkGridColumnFilter)) as BaseObjectLinkColumnFilter;
                    if (filterLinks != string.Empty)
                        filterLinksObj = filterLinksObj.GetObject(filterLinks);
                    else
                    {
                        DBObject dbObj = null;

                        if (this.GetRealDataType() != null)
                        {
                            dbObj = Activator.CreateInstance( this.GetRealDataType( ) ) as DBObject;
                            filterLinksObj.LoadDefaults(dbObj);
                        }
                    }
                }
                return filterLinksObj;
            }
            set
            {
                filterLinksObj = value;
                filterLinks = filterLinksObj.GetString();
            }
        }

        BaseObjectLinkColumnFilter filterLinksObj = null;

        [Browsable(false)]
        public int ViewIndex
        {
            get
            {
                // -1 means no view index has been assigned yet. Indexes are requested from the
                // Part only for non-virtual chapters whose top chapter is the Part's
                // Config.AllChapters tree. Otherwise -1 is returned as is.
                if (viewIndex == -1)
                {
                    if (this.Part != null && !FlagExist(ObjectFlags.Virtual))
                    {
                        if (TopChapter == Part.Config.AllChapters)
                            Part.SetViewIndexes();
                   }
                }
                return viewIndex;
            }
            set
            {
                viewIndex = value;
            }
        }

        private int viewIndex = -1;

        [BrowsableAttribute(true)]
        [DisplayName("Индекс сортировки")]
        [Description("Индекс сортировки учитывается в диалогах выбора, чтобы выбрать какой будет основной")]
        [Category("Общие")]
        public int ViewLevelIndex
        {
            get
            {
                return viewLevelIndex;
            }
            set
            {
                viewLevelIndex = value;
            }
        }

        private int viewLevelIndex = 0;

        [Browsable(false)]
        public int SortIndex
        {
            get
            {
                // Priority order: the assigned ViewIndex, then the position in the parent's child
                // list, then the stored sortIndex. For example, the third child of a parent, with
                // no view index, sorts as 2.
                if (ViewIndex != -1)
                    return ViewIndex;
                else if (ParentChapter != null)
                    return ParentChapter.Chapters.IndexOf(this);
                return sortIndex;
            }
            set
            {
                // The stored value is used only for a root chapter without a view index. SetObject
                // restores it through this setter.
                sortIndex = value;
            }
        }


        //========================================================
        //свойства1
        //========================================================

        [Browsable(true)]
        [DisplayName("Имя")]
        [Description("Имя раздела")]
        [Category("Общие")]
        public virtual string Type
        {
            get
            {
                // A stored type of "Mail" is reported as "Mails". GetObject therefore writes
                // "Mails" for such a chapter.
                if (type == "Mail")
                    return "Mails";
                return type;
            }
            set
            {
                // Assigning the same value does nothing. Otherwise Part.RemoveChapter is called
                // while the old type is still in place, and Part.SetChapter is called after the
                // new one is stored.
                if (type != value)
                {
                    if (this.Part != null)
                    {
                        this.Part.RemoveChapter(this);
                    }
                    type = value;

                    if (this.Part != null)
                    {
                            this.Part.SetChapter(this);
                    }
                }
            }
        }

        [DisplayName("Заголовок")]
        [Description("Заголовок раздела")]
        [Category("Общие")]
        [Browsable( true )]
        public string Caption
        {
            get
            {
                return caption;
            }
            set
            {
                caption = value; 
            }
        }

        /// <summary>
        /// Written directly by SetObject. A caption read back as null makes SetObject treat the
        /// body as unreadable.
        /// </summary>
        protected string caption = "";
        private int sortIndex = 0;

        [DisplayName("Имя свойства")]
        [Category("Сортировка")]
        [Editor("Calculation.Controls.Converters.PropertyEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public string SortName
        {
            get
            {
                return sortName;
            }
            set
            {
                sortName = value;
            }
        }

        /// <summary>
        /// Name of the property that rows of this chapter are sorted by. It is empty by default and
        /// persisted in the chapter body.
        /// </summary>
        private string sortName = String.Empty;

        [DisplayName("Направление сортировки")]
        [Category("Сортировка")]
        public System.ComponentModel.ListSortDirection Direction
        {
            get
            {
                return direction;
            }
            set
            {
                direction = value;
            }
        }

        private System.ComponentModel.ListSortDirection direction = ListSortDirection.Ascending;


        [NonSerialized]
        int level = -1;

        [Browsable(false)]
        public int Level
        {
            get
            {
                if (level == -1)
                {
                    BaseChapter ch = this;
                    while (ch.ParentChapter != null)
                    {
                        ch = ch.ParentChapter;
                        level++;
                    }
                }
                return level;
            }
        }

        [DisplayName("Разрешения")]
        [Description("Разрешения для раздела")]
        [Category("Разрешения")]
        [Browsable( true )]
        [TypeConverter(typeof(Calculation.Database.Service.CollectionConverter))]
        [Editor("Calculation.Controls.Converters.CollectionEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public override ObjectPermissionsList Permissions
        {
            get
            {
                return base.Permissions;
            }
            set
            {
                base.Permissions = value;
            }
        }

        [Browsable( false )]
        public override Permissions GetPermission( User user )
        {
            // User id 1, or an administrator in debug mode, always receives a freshly built
            // ObjectPermissions constructed with true, and the stored list is skipped.
            if (user.Id == 1 || (ApplicationOptions.DebugMode && user.IsAdmin))
                return new ObjectPermissions( this, user, true );

            Permissions perms = null;
			
            // Lookup order is the user's own entry, then the user's group, then the entry stored
            // under id 0. For example, a user with no entry whose group has one gets the group's
            // permissions.
            perms = Permissions.FindPermissionsByUserId( user.Id );
            if (perms == null)
                perms = Permissions.FindPermissionsByUserId( user.GroupId );
            if (perms == null && user.Id != 1)
            {
                perms = Permissions.FindPermissionsByUserId( 0 );
            }

            // When no entry matches at all, the same permissions built with true are returned,
            // exactly as for user 1.
            if (perms == null)
                return new ObjectPermissions( this, user, true );
            // The found entry is cloned before it is rebound to this chapter and user, so the
            // shared list entry stays unchanged.
            perms = perms.Clone( );
            perms.ParentObject = this;
            if (perms is ObjectPermissions)
                (perms as ObjectPermissions).User = user;
            return perms;
        }

        BaseChapter parent;

        [Browsable(false)]
        [XmlIgnore]
        public BaseChapter ParentChapter
        {
            get
            {
                return parent;
            }
            set
            {
                // Also sets ParentObject and the Guid ParentId. Clearing the parent leaves
                // ParentId at its previous value.
                parent = value;
                this.ParentObject = parent;
                if (parent != null)
                    this.ParentId = parent.ObjectId;
            }
        }

        [Browsable(false)]
        [XmlIgnore]
        public virtual BaseChapter IChapter
        {
            get
            {
                BaseChapter ch = this;

                // Walks up to the nearest chapter, starting with this one, that implements
                // IChapter. It never returns null: without such an ancestor it returns this
                // chapter.
                while (!(ch is IChapter) && ch != null)
                    ch = ch.ParentChapter;
                if (ch == null)
                    return this;
                return ch;
            }
        }

        [Browsable(false)]
        public override BaseChapter Chapter
        {
            // A chapter is never itself filed in a chapter. Reads always give null, and
            // assignments are ignored.
            get
            {
                return null;
            }
            set
            {
            }
        }

        /// <summary>
        /// Количество подразделов
        /// </summary>
        [Browsable(false)]
        public int Count
        {
            get
            {
                // Reading the count can trigger the lazy child fetch.
                return Chapters.Count;
            }
        }

        public override Guid ProductId
        {
            get
            {
                return base.ProductId;
            }
            set
            {
                base.ProductId = value;
            }
        }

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

        public override Guid ChapterId
        {
            get
            {
                // Always reads as Guid.Empty, even though the setter still stores the value in the
                // base.
                return Guid.Empty;
            }
            set
            {
                base.ChapterId = value;
            }
        }

        [DisplayName("Тип")]
        [Description("Тип раздела")]
        [Category("Общие")]
        [Browsable(true)]
        public ChapterType ChapterType
        {
            get
            {
                return chapterType;
            }
            set
            {
                chapterType = value;
            }
        }

        /// <summary>
        /// Chapters start as NonVersionable. Abstract chapters refuse to create objects in
        /// CreateObject and CreateEmptyObject.
        /// </summary>
        private ChapterType chapterType = ChapterType.NonVersionable;

        private BaseChapterOverrides overrides = BaseChapterOverrides.None;

        public BaseChapterOverrides Overrides
        {
            get { return overrides; }
            set { overrides = value; }
        }

        private string keyFields = "";

        [DisplayName("Ключевые поля")]
        [Description("Ключевые поля")]
        [Category("Настройки общих данных")]
        [Browsable(true)]
        public virtual string KeyFields
        {
            get
            {
                // An empty value is taken from the parent, recursively. It reads as empty only if
                // no ancestor sets one. KeyChapter below does not inherit this way.
                if (keyFields == string.Empty &&( ParentChapter != null) )
                {
                    return ParentChapter.KeyFields;
                }
                return keyFields;
            }
            set
            {
                keyFields = value;
            }
        }


        private string keyChapter = "";

        [DisplayName("Ключевой раздел")]
        [Description("Ключевой раздел")]
        [Category("Настройки общих данных")]
        [Browsable(true)]
        public virtual string KeyChapter
        {
            get
            {
                return keyChapter ;
            }
            set
            {
                keyChapter = value;
            }
        }
        private string groupCode = "";
        /// <summary>
        /// Free-form string settings of the chapter. InitNew adds "User" or "System", and GetObject
        /// persists the map as a string.
        /// </summary>
        private Dictionary<string, string> keys = new Dictionary<string, string>();

        [Browsable(true)]
        [DisplayName("Код группы")]
        [Description("Код группы")]
        [Category("Общие")]
        public virtual string GroupCode
        {
            get
            {
                return groupCode;
            }
            set
            {
                groupCode = value;
            }
        }

        public void SetKey(string key, string value)
        {
            // Adds the key, or overwrites its existing value.
            Keys[key] = value;
        }
        public void ResetKey(string key)
        {
            // Removing a key that is absent does nothing.
            if (Keys.ContainsKey(key))
                Keys.Remove(key);
        }

        public string  GetKey(string key)
        {
            // An absent key gives null rather than an exception.
            if (Keys.ContainsKey(key))
                return Keys[ key ];
            return null;
        }


        [Browsable(false)]
        public virtual bool Deletable
        {
            get
            {
                return true;
            }
        }

        public override EditMode EditMode
        {
            get
            {
                // Always reports InBase, whatever was assigned. The editing mode that can actually
                // be configured is ChapterEditMode.
                return EditMode.InBase;
            }
            set
            {
                base.EditMode = value;
            }
        }

        [Browsable(false)]
        [XmlIgnore]
        public BaseChapter TopChapter
        {
            get
            {
                // Follows ParentChapter links to the root. A root chapter returns itself.
                BaseChapter ch = this;
                while (ch.ParentChapter != null)
                    ch = ch.ParentChapter;
                return ch;
            }
        }

        public bool IsChildOf(Guid chapGuid)
        {
            // This chapter counts as well: a chapter whose own ProductId matches returns true.
            for (BaseChapter ch = this; ch != null; ch = ch.ParentChapter)
            {
                if (ch.ProductId == chapGuid)
                    return true;
            }
            return false;
        }
        public bool IsChildOf(string chapType)
        {
            for (BaseChapter ch = this; ch != null; ch = ch.ParentChapter)
            {
                // Compares against the Type property, so a stored "Mail" matches only "Mails".
                if (ch.Type == chapType)
                    return true;
            }
            return false;
        }

        public bool IsSubchapterOf(BaseChapter chap)
        {
            BaseChapter ch = this;
            // A chapter counts as a sub-chapter of itself.
            if (ch == chap)
                return true;

            // A chapter that is its own IChapter is never a sub-chapter of another one.
            if (this is IChapter)
                return false;

            // Walks up only as far as the first IChapter ancestor, and still checks that ancestor
            // itself. With A (an IChapter) above B above C, C is a sub-chapter of B and of A, but
            // not of anything above A.
            for (; ch != null; ch = ch.ParentChapter)
            {
                if (ch == chap)
                    return true;
                if (ch is IChapter)
                {
                    break;
                }
            }
            return false;
        }

        public bool IsSubchapterOf(Guid chapGuid)
        {
            // Requires Part to be set. A guid that the Part cannot resolve gives false.
            BaseChapter ch = this.Part.FindChapter(chapGuid);
            if (ch != null)
                return IsSubchapterOf(ch);
            return false;
        }
        public bool IsSubchapterOf(string chapType)
        {
            BaseChapter ch = this.Part.FindChapter(chapType);
            if (ch != null)
                return IsSubchapterOf(ch);
            return false;
        }

        public bool IsChildOf(BaseChapter chap, bool includeThis)
        {
            // With includeThis false, only strict ancestors count. With includeThis true, passing
            // this chapter gives true.
            BaseChapter ch = ParentChapter;
            if (includeThis)
                ch = this;
            for (; ch != null; ch = ch.ParentChapter)
            {
                if (ch == chap)
                    return true;
            }
            return false;
        }

        public override void InitNew()
        {
            base.InitNew();
            // Gives a new chapter the default page icon unless an image was already set.
            if (ImageSource == null)
                ImageSource = ImageResourceLoader.LoadImage(this.GetType(), "Calculation.Database.Icons.page_white.png");

            // Marks the chapter with the key "User" or "System", set to true.ToString() (that is,
            // "True"), depending on whether the application runs against the system database.
            if (!ApplicationOptions.IsSystemDatabase)
            {
                SetKey("User", true.ToString());
            }
            else
            {
                SetKey("System", true.ToString());
            }
        }

        public override string ToString()
        {
            // An empty or null caption falls back to Type.
            if (!string.IsNullOrEmpty(Caption))
                return Caption;
            return Type;
        }
        internal static byte[] GetImage(BaseChapter chap)
        {
            byte[] ret = null;
            // Maps the built-in chapter type names to embedded icons, with "Main" sharing the Sb
            // bitmap. Any other type gets null.
            switch (chap.Type)
            {
                case "Main":
                    ret = ImageResourceLoader.LoadImage(chap.GetType(), "Calculation.Database.Icons.Sb.bmp");
                    break;
                case "Sb":
                    ret = ImageResourceLoader.LoadImage(chap.GetType(), "Calculation.Database.Icons.Sb.png");
                    break;
                case "Det":
                    ret = ImageResourceLoader.LoadImage(chap.GetType(), "Calculation.Database.Icons.Det.png");
                    break;
                case "Pocup":
                    ret = ImageResourceLoader.LoadImage(chap.GetType(), "Calculation.Database.Icons.Pocup.png");
                    break;
                case "Mater":
                    ret = ImageResourceLoader.LoadImage(chap.GetType(), "Calculation.Database.Icons.Mater.png");
                    break;
                case "Storon":
                    ret = ImageResourceLoader.LoadImage(chap.GetType(), "Calculation.Database.Icons.Storon.png");
                    break;
                case "StType":
                    ret = ImageResourceLoader.LoadImage(chap.GetType(), "Calculation.Database.Icons.brush3.png");
                    break;
                case "Oper":
                    ret = ImageResourceLoader.LoadImage(chap.GetType(), "Calculation.Database.Icons.Oper.png");
                    break;
                case "AllOper":
                    ret = ImageResourceLoader.LoadImage(chap.GetType(), "Calculation.Database.Icons.wrench_orange.png");
                    break;
                case "Tarif":
                    ret = ImageResourceLoader.LoadImage(chap.GetType(), "Calculation.Database.Icons.Tarif.png");
                    break;
                case "Zakaz":
                    ret = ImageResourceLoader.LoadImage(chap.GetType(), "Calculation.Database.Icons.Zakaz.png");
                    break;
            }
            return ret;
        }

        /// <summary>
        /// возвращает тип данных объекта дл яэтого раздела
        /// </summary>
        public virtual Type GetDataType()
        {
            // Base chapters have no data type. Derived chapters override this to enable object
            // creation, loading and filter defaults.
            return null;
        }
        /// <summary>
        /// Возвращает тип объекта, если объект имеет наследника, возвращает 
        /// наследника
        /// </summary>
        public Type GetRealDataType()
		{
			Type objType = GetDataType( );

            if (objType != null)
            {
                // Row-based types are replaced by the Part's generated object type for this
                // chapter. Virtual chapters get null here, whereas GetObjectType gives them the
                // code type built by the wrapper creator.
                if (objType != null && (objType.IsSubclassOf(typeof(Row)) || objType == typeof(Row)))
                {
                    if (!FlagExist(ObjectFlags.Virtual))
                        objType = DataTypes.GetPartObjectType(PartId, ProductId);
                    else
                        return null;
                }
            }
            return objType;
		}
		
        /// <summary>
        /// создает объект для этого раздела
        /// </summary>
        public ObjectBase CreateObject()
        {
            // Uses this chapter's own connector.
            return CreateObject( Connector );
        }

        public ObjectBase CreateEmptyObject( )
        {
            return CreateEmptyObject( Connector );
        }

        public virtual ObjectBase CreateEmptyObject(IDatabaseConnector connector)
        {
            // Abstract chapters never produce objects, and chapters without a data type produce
            // null.
            if( ChapterType == ChapterType.Abstract )
                return null;
				
            ObjectBase ret = null;

            Type t = GetObjectType();

			if (t != null)
            {
				ret = (ObjectBase)Activator.CreateInstance( t );
                ret.Part = this.Part;
                ret.Chapter = this;
                ret.Connector = connector;
                // Empty objects are always flagged Virtual and are not initialised with InitNew,
                // unlike the objects returned by CreateObject.
                ret.SetFlag(ObjectFlags.Virtual);
			}
			return ret;
        }

        /// <summary>
        /// Virtual Row chapters, and a form's scratch chapter (flagged Deleted), use a code type
        /// built once by the wrapper creator and cached in RowsType. This assumes IChapter is a
        /// Chapter.
        /// </summary>
        protected virtual Type GetObjectType()
        {
            Type dataType = GetDataType();

            if (dataType != null)
            {
                if (dataType != null && (dataType.IsSubclassOf(typeof(Row)) || dataType == typeof(Row)))
                {
                    // Ordinary Row chapters use the Part's generated type. Virtual chapters, and
                    // chapters flagged Deleted, use RowsType instead.
                    if (!FlagExist(ObjectFlags.Virtual) && !FlagExist(ObjectFlags.Deleted))
                    {
                        dataType = DataTypes.GetPartObjectType(PartId, ProductId);
                    }
                    else
                    {
                        // The code type is requested from the IDBWrapperCreator service only once
                        // per chapter, then reused from RowsType.
                        if (RowsType == null)
                        {
                            IDBWrapperCreator creator = ServiceProvider.GetService<IDBWrapperCreator>();
                            RowsType = creator.GetCodeType(this.IChapter as Chapter);
                        }
                        dataType = RowsType;
                    }
                }
            }
            return dataType;
        }
        
        /// <summary>
        /// создается объект для этого раздела
        /// </summary>
        public virtual ObjectBase CreateObject(IDatabaseConnector connector)
        {
            if( ChapterType == ChapterType.Abstract )
                return null;

            ObjectBase ret = null;

            Type t = GetObjectType();

            if (t != null)
            {
                ret = (ObjectBase)Activator.CreateInstance( t );
                    ret.Part = this.Part;
                    ret.Chapter = this;
                    ret.Connector = connector;
                    // The new object is flagged Virtual only when the chapter itself is virtual,
                    // and InitNew runs after Part, Chapter and Connector are set.
                    if (FlagExist(ObjectFlags.Virtual))
                    {
                        ret.SetFlag(ObjectFlags.Virtual);
                    }
                    ret.InitNew();
                    // Objects created through a script connector are given that connector's Cache
                    // as their ContentObjectRow.
                    if (connector is IDatabaseScriptConnector)
                    {
                        ret.ContentObjectRow = (connector as IDatabaseScriptConnector).Cache;
                    }
                }
            return ret;
            }

        /// <summary>
        /// Загружает строки из базы данных
        /// </summary>
        public virtual ObjectBaseList LoadRows(Query q)
        {
            // The caller's query is modified in place: Part and chapter conditions are ANDed onto
            // it. Reusing the same Query adds these conditions again.
            FieldCondition fieldPart = new FieldCondition(
                                Fields.PartId,
                                LogicalOperators.AND,
                                RelationalOperators.Equal,
                                this.Part.Id);

            q.AddFieldCondition(fieldPart);

            FieldCondition fieldCh = new FieldCondition(
                                Fields.ChapterId,
                                LogicalOperators.AND,
                                RelationalOperators.Equal,
                    this.ProductId);

            q.AddFieldCondition(fieldCh);

            q.PartId = this.PartId;
            // Rows are scoped to the IChapter ancestor's ProductId. Since IChapter never returns
            // null, this always applies.
            if (this.IChapter != null)
                q.ChapterGuid = this.IChapter.ProductId;

            return q.LoadRows();
        }

        public virtual ObjectBaseList GetRows()
        {
            // Defaults: no base versions, include rows that have parents, keep all versions, and
            // normal object type.
            return GetRows(false, true, false, null, null, ObjectType.Normal);
        }

        public virtual ObjectBaseList GetRows(bool showBaseVersions, bool showHaveParent, bool showActualVersions, DateTime? time, IGridDBFilter filter, ObjectType objectType = ObjectType.Normal)
        {
            ObjectBaseList ret = null;
            Query q = null;
            // Selection chapters always include child chapters in the query. Other chapters
            // include them unless DisableLoadChildChapters is set.
            if (!(this is SelectionChapter))
            {
                q = QueryCommands.GetChapterQuery(this, !BaseChapterFlags.HasFlag(BaseChapterFlagsEnum.DisableLoadChildChapters), showBaseVersions, showHaveParent);
            }
            else
            {
                q = QueryCommands.GetChapterQuery(this, true, showBaseVersions, showHaveParent);
            }

            if (q != null)
            {
                q.PartId = this.Part.Id;
                // Only Chapter instances scope the query to their ChapterElement's ProductId.
                if (this is Chapter) q.ChapterGuid = (this as Chapter).ChapterElement.ProductId;
                q.ObjectType = objectType;

                // An optional grid filter adds its own conditions before the rows are loaded.
                if (filter != null) filter.AddFilter(q);

                q.CaptionMode = false;
                ret = Connector.LoadRows(q);


                // Keeps only the newest version of each product, judged by CreationTime. For
                // example, two rows with the same ProductId created at 10:00 and 11:00 leave only
                // the 11:00 row. On a tie the first row seen stays. Entries that are not
                // ObjectBase are dropped, and the result follows the dictionary's order.
                if (showActualVersions)
                {
                    Dictionary<Guid, ObjectBase> dic = new Dictionary<Guid, ObjectBase>();
                    foreach (DBObject dbObj in ret)
                    {
                        ObjectBase obj = dbObj as ObjectBase;
                        if(obj != null)
                        {
                            if (!dic.ContainsKey(obj.ProductId))
                            {
                                dic[obj.ProductId] = obj;
                            }
                            else
                            {
                                ObjectBase rr = dic[obj.ProductId];
                                if (rr.CreationTime < obj.CreationTime)
                                    dic[obj.ProductId] = obj;
                            }
                        }
                    }
                    ret.Clear();
                    foreach (KeyValuePair<Guid, ObjectBase> pair in dic)
                    {
                        ret.Add(pair.Value);
                    }
                }
            }

            return ret;
	}

        /// <summary>
        /// Loads top-level rows of this chapter's data type created up to the given time, links
        /// each row to its chapter and in-list parent, and marks it unchanged. It then recurses
        /// into non-selection children. The merge step skips any list the connector did not return.
        /// </summary>
        public virtual ObjectBaseList ReloadRows( DateTime? time )
        {
            List<FieldCondition> fieldConds = new List<FieldCondition>( );

            // The chapter condition comes first, with LogicalOperators.NONE. Every following
            // condition is joined with AND.
            FieldCondition fieldChap = new FieldCondition( Fields.ChapterId, LogicalOperators.NONE, RelationalOperators.Equal, this.ProductId );
            fieldConds.Add( fieldChap );

            // This condition uses the Config's Part id, while q.PartId below is set from this
            // chapter's PartId.
            FieldCondition fieldPart = new FieldCondition( Fields.PartId, LogicalOperators.AND, RelationalOperators.Equal, this.Config.Part.Id );
            fieldConds.Add( fieldPart );

            FieldCondition fieldType = new FieldCondition( Fields.TypeId, LogicalOperators.AND, RelationalOperators.Equal, DataTypes.GetTypeId( GetDataType( ) ) );
            fieldConds.Add( fieldType );

            // A parent object id of 0 restricts the load to top-level rows.
            FieldCondition fieldParent = new FieldCondition( Fields.ParentObjId, LogicalOperators.AND, RelationalOperators.Equal, 0 );
            fieldConds.Add( fieldParent );

            if( time.HasValue )
            {
                // With a time given, only rows created at or before it are loaded. Without one,
                // all creation times are accepted.
                FieldCondition fieldTime = new FieldCondition( Fields.CreationTime, LogicalOperators.AND, RelationalOperators.LessOrEqual, time );
                fieldConds.Add( fieldTime );
            }

            List<PropertyCondition> propConds = new List<PropertyCondition>( );

            Query q = new Query( fieldConds.ToArray( ), propConds.ToArray(), null, ObjectType.Normal);
            q.PartId = this.PartId;

            if (this is Chapter) q.ChapterGuid = (this as Chapter).ChapterElement.ProductId;

            ObjectBaseList rows = Connector.LoadRows( q );
            if( rows != null )
            {
                foreach( ObjectBase obj in rows )
                {
                    // Each row is attached to the chapter that the Part resolves from the row's
                    // own ChapterId, which may differ from this chapter.
                    obj.Chapter = this.Part.FindChapter( obj.ChapterId );

                    if( obj.ParentId != Guid.Empty )
                    {
                        // A parent is linked only if it is in the same result list. Otherwise
                        // Parent becomes null.
                        DBObject dbobj = rows.FindByObjectId( obj.ParentId );
                        obj.Parent = dbobj as ObjectBase;
                    }
                    // Freshly loaded rows are marked unchanged, so they are not treated as pending
                    // edits.
                    obj.IsChanged = false;
                }
            }

            // Children are reloaded recursively, except selection chapters. If this chapter's own
            // load gave null, the first child result becomes the list that later results are
            // appended to.
            foreach( BaseChapter ch in this.Chapters )
            {
                if( !(ch is SelectionChapter) )
                {
                    ObjectBaseList childRows = ch.ReloadRows( time );
                    if( rows == null )
                        rows = childRows;
                    else if( childRows != null )
                        rows.AddRange( childRows );
                }
            }
            return rows;
        }

        public override void Read(SerializationReader reader)
        {
            base.Read(reader);
            // Reads the chapter body after the base fields, in the same order that Write emits
            // them.
            byte[] data = reader.ReadByteArray();
            SetObject(data);
        }

        public override void Write(SerializationWriter writer)
        {
            base.Write(writer);
            byte[] data = GetObject();
            writer.Write(data);
        }

        public override void CopyDataFields(DBObject source, CopyFieldsMode mode = CopyFieldsMode.Copy)
        {
            base.CopyDataFields( source, mode );

            // Copies the settings by round-tripping them through the binary body. The source must
            // be a BaseChapter.
            byte[] data = (source as BaseChapter).GetObject();
            SetObject(data);
        }


        public override void ReadAttributes(XmlReader reader)
        {
            base.ReadAttributes(reader);
            // VersionId is optional in XML. When the attribute is absent the current value is
            // kept.
            string val = reader.GetAttribute("VersionId");
            if (val != null)
                VersionId = new Guid(val);
        }

        public override void ReadElement(XmlReader reader)
        {
            switch (reader.LocalName)
            {
                case "ChapterBody":
                    {
                        // The chapter body is stored in XML as Base64 of the same bytes that
                        // GetObject produces.
                        string str = reader.ReadElementString();
                        byte[] val = Convert.FromBase64String(str);
                        SetObject(val);
                        break;
                    }
                default:
                    {
                        base.ReadElement(reader);
                        break;
                    }


            }
        }


        public override void WriteAttributes(XmlWriter writer)
        {
            base.WriteAttributes(writer);
            writer.WriteAttributeString("VersionId", VersionId.ToString());
        }

        public override void WriteElements(XmlWriter writer)
        {
            base.WriteElements(writer);
            byte[] data = GetObject();
            // Written after the base elements. ReadElement recognises it by the element name
            // ChapterBody.
            writer.WriteElementString("ChapterBody", Convert.ToBase64String(data));
        }

        protected BaseChapter(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Adds nothing beyond the base. The Image, Caption and Type entries that SetObjectData
            // reads must come from elsewhere.
            base.GetObjectData(info, context);
        }

        public override void SetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Reads Image, Caption and Type before the base data. Type goes through its setter, so
            // a known Part re-registers the chapter.
            byte[] data = info.GetValue("Image", typeof( byte[] )) as byte[];
            ImageSource = data;
            Caption = info.GetString("Caption");
            Type = info.GetString("Type");
            base.SetObjectData(info, context);
        }


        public virtual byte[] GetObject()
        {
            // Format version 103. Each field is read back in this exact order by SetObject, so any
            // new field must be appended at the end and gated behind a higher version there.
            SerializationWriter writer = SerializationWriter.GetWriter(103);

            writer.Write(Caption);
            writer.Write(Type);

            // Writes the effective SortIndex, so a view index or a position in the parent's list
            // is persisted as the stored sort index.
            writer.Write(SortIndex);
            writer.Write((int)ChapterEditMode);
            writer.Write((int)ChapterType);
            writer.Write((int)BaseChapterFlags);

            writer.Write(KeyFields);
            writer.Write(KeyChapter);
            writer.Write(GroupCode);


            // The raw filter strings are written, not the filter objects. Inherited filters are
            // therefore stored as empty strings.
            writer.Write(filter);
            writer.Write(filterLinks);

            writer.Write(SortName);
            writer.Write((int)Direction);
            // A missing icon is written as an empty string.
            string imgSource = string.Empty;
            if (ImageSource != null)
                imgSource = Convert.ToBase64String(ImageSource);
            writer.Write(imgSource);
            writer.Write(ViewLevelIndex);
            writer.Write(Keys.SaveToString<string, string>());
            writer.Write((int)Overrides);
            return writer.GetStream();
        }

        public virtual void SetObject(byte[] obj)
        {
            try
            {
                // Null or empty input leaves the chapter unchanged.
                if (obj != null && obj.Length > 0)
                {
                    SerializationReader reader = SerializationReader.GetReader(obj);
                    caption = Convert.ToString(reader.ReadString());

                    // A null caption is treated as a corrupt body, which sends control to the
                    // ChapterSaver fallback below.
                    if (caption == null)
                        throw new InvalidDataException();
                    type = Convert.ToString(reader.ReadString());
                    SortIndex = reader.ReadInt32();
                    ChapterEditMode = (EditMode)reader.ReadInt32();
                   ChapterType =(ChapterType)reader.ReadInt32();
                    BaseChapterFlags = (BaseChapterFlagsEnum)reader.ReadInt32();

                    KeyFields = reader.ReadString();
                    KeyChapter = reader.ReadString();
                    GroupCode = reader.ReadString();

                    filter = reader.ReadString();
                    filterLinks = reader.ReadString();
                    SortName = reader.ReadString();
                    Direction = (ListSortDirection)reader.ReadInt32();
                    string imgSource = reader.ReadString();
                    // An empty or missing image string keeps the current ImageSource.
                    if( imgSource != string.Empty && imgSource != null )
                        ImageSource = Convert.FromBase64String( imgSource );
                    // Later fields are read only when the body's version is high enough:
                    // ViewLevelIndex from version 101, Keys from 102 and Overrides from 103. Older
                    // bodies keep the current values of these fields.
                    if (reader.Version > 100)
                    {
                        ViewLevelIndex = reader.ReadInt32();
                    }
                    if (reader.Version > 101)
                    {
                        string keysStr = reader.ReadString();
                        Keys.LoadFromString<string, string>(keysStr);
                    }
                    if (reader.Version > 102)
                    {
                        Overrides = (BaseChapterOverrides)reader.ReadInt32();
                    }
                }
            }

            catch
            {
                // Any failure while parsing the binary body makes the code read the same bytes as
                // a serialized ChapterSaver, which then applies its values to this chapter. If
                // that also fails, the exception propagates.
                IxsafenStream stream = new IxsafenStream(obj);
                ChapterSaver chSaver = (ChapterSaver)SerializeHelper.Load(stream, typeof(ChapterSaver));
                chSaver.SetValuesToChapter(this);
            }
        }

        #region IRemotableType Members

        bool IRemotableType.SaveAsXml
        {
            // Chapters are never sent as XML by remoting.
            get { return false; }
        }

        #endregion

        #region ICustomTypeDescriptor Members

        AttributeCollection ICustomTypeDescriptor.GetAttributes()
        {
            // These members return the default TypeDescriptor data. Passing true as the last
            // argument bypasses this custom descriptor, so the calls do not recurse back into it.
            return TypeDescriptor.GetAttributes( this, true );
        }

        string ICustomTypeDescriptor.GetClassName()
        {
            return TypeDescriptor.GetClassName( this, true );
        }

        string ICustomTypeDescriptor.GetComponentName()
        {
            return TypeDescriptor.GetComponentName( this, true );
        }

        TypeConverter ICustomTypeDescriptor.GetConverter()
        {
            return TypeDescriptor.GetConverter( this, true );
        }

        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent( this, true );
        }

        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty( this, true );
        }

        object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor( this, editorBaseType, true );
        }

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
        {
            return TypeDescriptor.GetEvents( this, true );
        }

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents( this, attributes, true );
        }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
        {
            // Same as the filtered overload with no attribute filter.
            return (this as ICustomTypeDescriptor).GetProperties( new Attribute[ 0 ] );
        }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
        {
            return GetProperties1(attributes);
        }

        protected virtual PropertyDescriptorCollection GetProperties1(Attribute[] attributes)
        {
            // Reflects the properties of the runtime type, then wraps each one in a
            // CustomPropDescriptor bound to this chapter.
            PropertyDescriptorCollection props = System.ComponentModel.TypeDescriptor.GetProperties(this.GetType(), attributes);
            PropertyDescriptor[] arr = null; ;
            List<PropertyDescriptor> list = new List<PropertyDescriptor>();

            bool canEdit = CanEdit();
            for (int i = 0; i < props.Count; i++)
            {
                if (props[i].Name != "ChapterId")
                {
                    CustomPropDescriptor custProp =
                        new CustomPropDescriptor(props[i], this);

                    // Every wrapped property becomes read-only when neither CanEdit nor
                    // AllowEditing permits editing.
                    if (!canEdit && !AllowEditing)
                        custProp.SetReadOnly(true);
                    // ShowProperty decides visibility for each property. Derived chapters can hide
                    // more properties by overriding it.
                    if (ShowProperty(custProp))
                        list.Add(custProp);
                }
            }
            arr = new PropertyDescriptor[list.Count];
            list.CopyTo(arr);
            props = new PropertyDescriptorCollection(arr);
            return props;
        }

        public virtual bool ShowProperty(Calculation.Database.Service.CustomPropDescriptor desc)
        {
            // ChapterId is hidden here as well, not only by the loop in GetProperties1.
            return desc.Name != "ChapterId";
        }
        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        #endregion

        string IChapterType.ChapterType
        {
            get
            {
                // Identifier for the chapter's type: virtual chapters use their ObjectId, Chapter
                // instances use their ChapterElement's Id, and all others use their own Id.
                if (FlagExist(ObjectFlags.Virtual))
                    return ObjectId.ToString();
                if (this is Chapter)
                    return (this as Chapter).ChapterElement.Id.ToString();
                return Id.ToString();
            }
        }
        public Dictionary<string, string> Keys { get => keys; set => keys = value; }
        public Type RowsType { get => rowsType; set => rowsType = value; }
        /// <summary>
        /// Cache of the generated code type used by virtual and deleted Row chapters. It is set on
        /// first use by GetObjectType.
        /// </summary>
        private System.Type rowsType = null;
    }
}
