/*
 * Represents a saved selection: a chapter that points at another chapter by SelectionChapterId and
 * lists a subset of its objects. GetRows first runs the stored field and property conditions as a
 * query on the target chapter. If that finds nothing, it falls back to a named script or to the
 * stored SelectionLink records, and under a parent selection it narrows the query result to the
 * parent's rows. Extra data travels in two binary layouts, GetObject/SetObject and Write/Read,
 * while the period and comment are separate properties loaded lazily and saved through IUserSave.
 * SelectionChapterSaver carries the target id through XML attributes.
 */
#define SERVER
#undef LIGHT

using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace Calculation.Database
{
	using System.ComponentModel;
    using Interfaces;
    using Service;
    using global::Service;

    [Serializable]
    public class SelectionChapter : BaseChapter, Calculation.Interfaces.IType, IChapter, IRemotableType, IUserSave
	{
		/// <summary>
		/// Cache for Links, where null means not loaded yet; GetRows clears it so that each listing
		/// can reload the links.
		/// </summary>
		LinkList links;
		/// <summary>
		/// These three are null until first read; their getters then fill them from stored
		/// properties.
		/// </summary>
		DateTime? timeStart;
		DateTime? timeEnd;
		string comment;
		private Guid selectionChapterId;
		private int selUserId;
        private  string selectionScript = string.Empty;
        /// <summary>
        /// Stored query conditions. When both are null or empty, ReloadRows returns an empty list.
        /// </summary>
        private FieldCondition[] fc = null;
        private PropertyCondition[] pc = null;
        #region Constructors
        public SelectionChapter() : base()
		{
		}
        #region Serialization
        protected SelectionChapter(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        #endregion
        public SelectionChapter(BaseChapter parent, string type, string caption): base(parent, type, caption)
		{
		}
        #endregion
        /// <summary>
        /// Hides the listed inherited chapter settings from the property grid; BaseChapter decides
        /// for all other properties.
        /// </summary>
        public override bool ShowProperty(CustomPropDescriptor desc)
        {
            switch(desc.Name)
            {
                case "Filter":
                case "FilterLinks":
                case "KeyChapter":
                case "KeyFields":
                case "BaseChapterFlags":
                case "SortIndex":
                case "SortName":
                case "ChapterType":
                case "GroupCode":
                case "DocumentID":
                case "Direction":
                case "ChapterEditMode":
                    return false;
            }
            return base.ShowProperty(desc);
        }


        /// <summary>
        /// The icon and abstract type are set before base.InitNew and the caption default after it,
        /// so the default fills only a caption still empty once the base has run.
        /// </summary>
        public override void InitNew()
        {
            ImageSource = ImageResourceLoader.LoadImage(this.GetType(), "Calculation.Database.Icons.selChapter.png");
            ChapterType = ChapterType.Abstract;
            base.InitNew();
            if (Convert.ToString(Caption) == String.Empty) Caption = "Новая выборка";
        }
		/// <summary>
		/// The layout is target chapter id, user id, script name, field conditions and property
		/// conditions, followed by the base chapter's own blob nested as one byte array; SetObject
		/// reads in the same order.
		/// </summary>
		public override byte[] GetObject()
		{
			SerializationWriter writer =  SerializationWriter.GetWriter(100);
            
			writer.Write(SelectionChapterId);
            writer.Write(SelectedUserId);
            writer.Write(SelectionScript);
            writer.WriteCollection(fc);
		    writer.WriteCollection(pc);
            writer.Write(base.GetObject());
			return writer.GetStream();
		}
		/// <summary>
		/// Null or empty input leaves the chapter unchanged. The script name is read only when the
		/// reader reports version 1 or above.
		/// </summary>
		public override void SetObject(byte[] obj)
		{
			if(obj!=null && obj.Length!=0)
			{
				SerializationReader reader = SerializationReader.GetReader(obj);
				SelectionChapterId = reader.ReadGuid();
                SelectedUserId = reader.ReadInt32();
                if (reader.Version >= 1) 
                    SelectionScript = reader.ReadString();
                // Any exception while reading the two condition lists is caught, fc and pc keep
                // their current values, and reading goes on with the base blob. A null list also
                // leaves its array unchanged.
                try
                {
                    var fcs = reader.ReadList<FieldCondition>();
                    if (fcs != null)
                        fc = fcs.ToArray();
                    var pcs = reader.ReadList<PropertyCondition>();
                    if (pcs != null)
                        pc = pcs.ToArray();
                }
                catch { }
				byte[] bo = reader.ReadByteArray();
				base.SetObject(bo);
			}
		}

		/// <summary>
		/// Resolves to the IChapter of the target chapter, or to null when SelectionChapterId
		/// matches no chapter.
		/// </summary>
		public override BaseChapter IChapter
		{
			get
			{
				if(ChapterForSelection!=null)
				{
					return ChapterForSelection.IChapter;
				}
				return null;
			}
		}


		/// <summary>
		/// The source must be a SelectionChapter; otherwise the as-cast yields null and reading its
		/// id throws NullReferenceException.
		/// </summary>
		public override void CopyDataFields(DBObject source, CopyFieldsMode mode = CopyFieldsMode.Copy)
		{
			base.CopyDataFields(source, mode);
			SelectionChapterId = (source as SelectionChapter).SelectionChapterId;
		}

        #region IXmlSerializable Members


        public override void WriteAttributes(System.Xml.XmlWriter writer)
        {
            base.WriteAttributes(writer);
        }

        public override void ReadAttributes(System.Xml.XmlReader reader)
        {
            base.ReadAttributes(reader);
        }

        public override void ReadElement(System.Xml.XmlReader reader)
        {
            base.ReadElement(reader);
        }

        public override void WriteElements(System.Xml.XmlWriter writer)
        {
            base.WriteElements(writer);
        }

		#endregion

		/// <summary>
		/// Base data comes first, then the id, the user and both condition lists. Unlike GetObject,
		/// this layout has no script name, and Read must follow the same order.
		/// </summary>
		public override void Write(SerializationWriter writer)
		{
			base.Write (writer);
			writer.Write(this.SelectionChapterId);
            writer.Write(SelectedUserId);
            writer.WriteCollection(fc);
            writer.WriteCollection(pc);
		}

		public override void Read(SerializationReader reader)
		{
			base.Read (reader);
			SelectionChapterId = reader.ReadGuid();
            SelectedUserId = reader.ReadInt32();
            var fcs = reader.ReadList<FieldCondition>();
            if (fcs != null)
                fc = fcs.ToArray();
            var pcs = reader.ReadList<PropertyCondition>();
            if (pcs != null) 
                pc = pcs.ToArray();
		}


        public bool HasQueryConditions()
        {
            return (fc!=null && fc.Length>0) || (pc != null && pc.Length > 0);
        }
		/// <summary>
		/// Queries the target chapter found by SelectionChapterId, adding every property condition
		/// and every field condition except those on Fields.ChapterId. With no conditions at all it
		/// returns an empty list without running a query.
		/// </summary>
		public override ObjectBaseList ReloadRows(DateTime? time)
		{
            Query query = QueryCommands.GetChapterQuery(Part.FindChapter(this.SelectionChapterId), true, false, true);
            if (HasQueryConditions())
            {
                if (fc != null)
                {
                    foreach (var f in fc)
                    {
                        if(f.Field!=Fields.ChapterId)
                        query.AddFieldCondition(f);
                    }
                }
                if (pc != null)
                {
                    foreach (var p in pc)
                    {
                        query.AddPropertyCondition(p);
                        
                    }
                }
                return this.Connector.LoadRows(query);
            }
            return new ObjectBaseList();
		}

        /// <summary>
        /// Clearing links lets Links reload when AutoLoad is on. When the condition query yields
        /// nothing, the result is Selection. Otherwise, under a parent selection, only rows whose
        /// ObjectId also appears in the parent's rows are kept: ids 1, 2, 3 against parent rows 2,
        /// 3, 5 give 2 and 3. The Selection fallback is not narrowed.
        /// </summary>
        public override ObjectBaseList GetRows(bool showBaseVersions, bool showHaveParent, bool showActualVersions, DateTime? time, Interfaces.IGridDBFilter filter, ObjectType objectType = ObjectType.Normal)
        {
            links = null;
            ObjectBaseList result = ReloadRows(null);
            if (result.Count == 0)
                result = Selection;
            else
            {
                if (ParentChapter is SelectionChapter) 
                {
                    var l = ParentChapter.GetRows(showBaseVersions, showHaveParent, showActualVersions, time, filter, objectType);
                    l.Searchable = true;
                    var all = new ObjectBaseList();
                    foreach (DBObject d in result)
                    {
                        if (l.FindByObjectId(d.ObjectId) != null)
                            all.Add(d);
                    }
                    result = all;
                }
            }
            return result;
        }



        /// <summary>
        /// Rebuilt on every read. If the script manager finds a script named by SelectionScript,
        /// that script fills the list. Otherwise each link's Row is set to this chapter before its
        /// ChildRow is read, which SelectionLink needs to load the child; null or already listed
        /// children are skipped.
        /// </summary>
        [Browsable(false)]
		public ObjectBaseList Selection
		{
			get
			{
                global::Interfaces.IScript script = Connector.ConnectorData.ScriptManager.GetScriptByName(this.SelectionScript, true);
                var objs = new ObjectBaseList();
                if (script!=null)
                {
                    script.Execute(this, objs);
				}
                else
                {
                    LinkList rows = Links;
                    if (rows != null)
                    foreach (BaseLink link in rows)
                    {
                        link.Row = this;
                        if (link.ChildRow != null && !objs.Contains(link.ChildRow))
                            objs.Add(link.ChildRow);
                    }
                }
                return objs;
			}
		}

	    /// <summary>
	    /// Saves the chapter, then saves new links and deletes links flagged Deleted; a link that
	    /// is both new and deleted is saved first and then deleted. Returns true whatever the
	    /// individual saves return.
	    /// </summary>
	    public override bool Save(bool force = false)
        {
            base.Save(false);
            if (Links != null)
            foreach (BaseLink link in Links)
			{
				if(link.IsNew)
					link.Save(false);
				if(link.Deleted)
					link.Delete();
			}
            return true;
		}

		/// <summary>
		/// On first read, and only when AutoLoad is on, loads the links of the SelectionLink type
		/// for this chapter's Id through DatabaseHelper.Connector. With AutoLoad off and nothing
		/// assigned, it stays null.
		/// </summary>
		[Browsable(false)]
		public LinkList Links
		{
			get 
			{
				if(links == null && AutoLoad)
				{
					links = DatabaseHelper.Connector.LoadLinks(Id, Guid.Empty, null, DataTypes.GetTypeId(typeof(SelectionLink)), ObjectType.Normal);
				}
				return links;
			}
			set {links=value;}
		}

		public override bool AutoLoad
		{
			get
			{
				return base.AutoLoad;
			}
			set
			{
				base.AutoLoad = value;
			}
		}
		public override Type GetDataType()
		{
			return null;
		}
		#region IChapter Members

		public override bool CanCreateChapter()
		{
			return false;
		}

		public override bool CanCreateSubChapter()
		{
			return false;
		}

		#endregion

		#region IUserSave Members

		/// <summary>
		/// Writes the period and comment as three separate named properties through this chapter's
		/// Connector. Values are read through their getters, so a value never loaded is first
		/// fetched and then written back.
		/// </summary>
		void IUserSave.DBSave(IDatabaseConnector connector)
		{
			var tmp = new DateTimeProperty();
			tmp.DateValue = TimeStart;
			tmp.Name = "TimeStart";
			tmp.Parent = this;
			Connector.SaveProperty(tmp);
			tmp = new DateTimeProperty();
			tmp.DateValue = TimeEnd;
			tmp.Name = "TimeEnd";
			tmp.Parent = this;
			Connector.SaveProperty(tmp);
			var tmp1 = new StringProperty();
			tmp1.StringValue = Comment;
			tmp1.Name = "Comment";
			tmp1.Parent = this;
			Connector.SaveProperty(tmp1);
		}

		#endregion

		#region IType Members

		int Calculation.Interfaces.IType.TypeId
		{
			get {return 4012;}
		}

		#endregion
		#region IGridDataRow Members
		/// <summary>
		/// Overridden only to hide the icon from the property grid.
		/// </summary>
		[Browsable(false)]
		public override byte[] ImageSource
		{
			get
			{
				return base.ImageSource;
			}
			set
			{
				base.ImageSource = value;
			}
		}
		#endregion
        #region Serialize

        [Browsable(false)]
        public Guid SelectionChapterId
        {
            get
            {
                return selectionChapterId;
            }
            set
            {
                selectionChapterId = value;
            }
        }

        /// <summary>
        /// Each read repeats the Part.FindChapter lookup by the stored id.
        /// </summary>
        [DebugProperty]
        public BaseChapter ChapterForSelection
        {
            get
            {
                return Part.FindChapter(this.selectionChapterId);
            }
        }



        [Browsable(true)]
        [DisplayName("Внешняя формула")]
        [Description("Внешняя формула для получения списка")]
        [Category("Расчеты")]
        [Editor("Calculation.Controls.Converters.ChapterFormNameEditor, Controls", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public string SelectionScript
        {
            // Never returns null, because a null value is replaced by an empty string on the next
            // read.
            get
            {
                if(this.selectionScript==null)
                    this.selectionScript = string.Empty;
                return this.selectionScript;
            }
            set
            {
                this.selectionScript = value;
            }
        }

        /// <summary>
        /// Uses the result of FindChapter without a check, so the target chapter must exist. Gives
        /// null when the target's IChapter is not a ChapterElement.
        /// </summary>
        [Browsable(false)]
        public ChapterElement SelectionTypeChapter
        {
            get
            {
                return Part.FindChapter(this.selectionChapterId).IChapter as ChapterElement;
            }
        }
        
        [DisplayName("Пользователь")]
        [Description("Пользователь для которого создана выборка")]
        [Category("Общие")]
        [Browsable(true)]
        [TypeConverter(typeof(UserConverter))]
        [Editor("Calculation.Controls.Converters.BaseUserEditor, Controls", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public int SelectedUserId
        {
            get
            {
                return this.selUserId;
            }
            set
            {
                selUserId = value;
            }
        }

        [Browsable(false)]
        public FieldCondition[] FieldCondition { get { return fc; } set { fc = value; } }
        [Browsable(false)]
        public PropertyCondition[] PropertyCondition { get { return pc; } set { pc = value; } }


        #endregion
        #region IChapter Members

        public override bool Deletable
        {
            get { return true; }
        }

        #endregion
        #region IRemotableType Members

        bool IRemotableType.SaveAsXml
        {
            get { return false; }
        }

        #endregion

		#region IUserSave Members



		/// <summary>
		/// Lazily loaded from the stored property. It falls back to IxsafenDateTime.MinValue and
		/// caches the first result, including that fallback.
		/// </summary>
		public DateTime TimeStart
		{
			get
			{
				if(!timeStart.HasValue)
				{
				timeStart = IxsafenDateTime.MinValue;
				BaseProperty tmp = Connector.LoadProperty(this, "TimeStart", ObjectType);
					if(tmp!=null)	
					timeStart=tmp.DateValue;
				}
				return timeStart.Value;
			}
			set
			{
				timeStart = value;
			}
		}

		/// <summary>
		/// Same lazy pattern as TimeStart, using the stored TimeEnd property; assigning a value
		/// first skips the load.
		/// </summary>
		public DateTime TimeEnd
		{
			get
			{
				if(!timeEnd.HasValue)
				{
				timeEnd = IxsafenDateTime.MinValue;
				BaseProperty tmp = Connector.LoadProperty(this, "TimeEnd", ObjectType);
					if(tmp!=null)	
						timeEnd=tmp.DateValue;
				}
				return timeEnd.Value;
			}
			set
			{
				timeEnd = value;
			}
		}

		/// <summary>
		/// Loaded once from the stored Comment property, with an empty string as the fallback. A
		/// value that is set stays in memory until DBSave writes it.
		/// </summary>
		public string Comment
		{
			get
			{
				if(comment == null)
				{
				comment = "";
				BaseProperty tmp = Connector.LoadProperty(this, "Comment", ObjectType);
					if(tmp!=null)	
						comment=tmp.StringValue;
				}
				return comment;
			}
			set
			{
                comment = value;
			}
		}

		#endregion
	}


	/// <summary>
	/// Moves SelectionChapterId between XML and a chapter. ReadAttributes keeps the raw attribute
	/// text in Dictionary, and SetValuesToChapter later parses it onto the chapter, so the two must
	/// run in that order.
	/// </summary>
	public class SelectionChapterSaver : ChapterSaver, System.Xml.Serialization.IXmlSerializable, Calculation.Interfaces.IIxsafenSerializable
	{
		SelectionChapter chap;
		public override Calculation.Database.DBObject Obj
		{
			get
			{
				return chap;
			}
			// Casts directly, so assigning an object that is not a SelectionChapter throws
			// InvalidCastException after base.Obj has already been set.
			set
			{
				base.Obj = value;
				chap = (SelectionChapter)value;
			}
		}

		public override void ReadElement(System.Xml.XmlReader reader)
		{
			base.ReadElement (reader);
		}

		public override void WriteElements(System.Xml.XmlWriter writer)
		{
			base.WriteElements (writer);
		}

		public override void WriteAttributes(System.Xml.XmlWriter writer)
		{
			base.WriteAttributes (writer);
			writer.WriteAttributeString("SelectionChapterId", chap.SelectionChapterId.ToString());
		}

		public override void ReadAttributes(System.Xml.XmlReader reader)
		{
			base.ReadAttributes (reader);
			string gName = reader.GetAttribute("SelectionChapterId");
			if(gName!=null)
			{
				Dictionary.Add("SelectionChapterId", reader.GetAttribute("SelectionChapterId"));
			}
		}

		/// <summary>
		/// Applies the id only when the attribute was read. The text must be a valid Guid, or new
		/// Guid throws FormatException, and chapter must be a SelectionChapter.
		/// </summary>
		public override void SetValuesToChapter(BaseChapter chapter)
		{
			base.SetValuesToChapter(chapter); 
			SelectionChapter selChapter = chapter as SelectionChapter;
			if(Dictionary.ContainsKey("SelectionChapterId"))
			selChapter.SelectionChapterId = new Guid((string)Dictionary["SelectionChapterId"]);
		}
	}
}
