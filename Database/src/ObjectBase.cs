using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;
using Calculation.Database.Service;
using Calculation.Interfaces;
using Calculation.Service;
using Service;

namespace Calculation.Database
{
	/// <summary>
	/// Object of a chapter: versions, owner object, prototype (Parent), flags, permissions and check-in/out.
	/// The fields every object stores are kept here; the ids that only some chapters store (VersionId,
	/// ParentId, ReplacedId, Locked, DocumentID, DocumentType, ParentLinkId) are virtual and empty here,
	/// and are stored by ObjectBaseImp and by the generated row classes.
	/// </summary>
	[Serializable]
	public class ObjectBase : DBObject, IVisualElementWithProperties, IChapterType
	{
		protected BaseChapter chapter;
		private Guid chapterId;
		private int partIdValue = -1;
		private ObjectBase parentObject;
		private ObjectBase parent;
		private ObjectBase mainProduct;
		private ObjectBase replaced;
		private Guid productId = Guid.Empty;
		private Guid mainProductId = Guid.Empty;
		private Guid prevId = Guid.Empty;
		private Guid nextId = Guid.Empty;
		private VersionType version = VersionType.BaseVersion;
		private int parentObjId = 0;
		private DateTime creationTime = DateTime.MinValue;
		private DateTime changedTime = DateTime.MinValue;
		private ObjectFlags objectFlags = 0;
		private ObjectFlagsTemp objectFlagsTemp = ObjectFlagsTemp.Normal;
		private ObjectPermissionsList permissions;
		private EditMode editMode = EditMode.CheckOut;
		private bool readOnly = false;
		private bool needCommit = true;
		private int sortIndex = 0;

		public ObjectBase()
		{
		}

		protected ObjectBase(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		protected override void Dispose()
		{
			base.Dispose();
			chapter = null;
			parentObject = null;
			parent = null;
			mainProduct = null;
		}

		#region Ids

		[Browsable(false)]
		public virtual Guid ProductId
		{
			get { return productId; }
			set { productId = value; }
		}

		/// <summary>
		/// Id of the version; objects that keep no own value keep it in their ObjectId.
		/// </summary>
		[Browsable(false)]
		public virtual Guid VersionId
		{
			get { return ObjectId; }
			set { ObjectId = value; }
		}

		[Browsable(false)]
		public virtual Guid ChapterId
		{
			get
			{
				if (chapter != null)
					return chapter.ProductId;
				return chapterId;
			}
			set { chapterId = value; }
		}

		[Browsable(false)]
		public virtual Guid ParentId
		{
			get { return Guid.Empty; }
			set { }
		}

		[Browsable(false)]
		public virtual Guid ReplacedId
		{
			get { return Guid.Empty; }
			set { }
		}

		[Browsable(false)]
		public virtual int ParentLinkId
		{
			get { return 0; }
			set { }
		}

		[Browsable(false)]
		public virtual int Locked
		{
			get { return 0; }
			set { }
		}

		[Browsable(false)]
		public virtual Guid DocumentID
		{
			get { return Guid.Empty; }
			set { }
		}

		[Browsable(false)]
		public virtual Guid DocumentType
		{
			get { return Guid.Empty; }
			set { }
		}

		/// <summary>
		/// Id of the owner object (the row this one is a child of); negative while checked out.
		/// </summary>
		[Browsable(false)]
		public virtual int ParentObjId
		{
			get { return parentObjId; }
			set { parentObjId = value; }
		}

		[Browsable(false)]
		public virtual Guid MainProductId
		{
			get { return mainProductId; }
			set { mainProductId = value; }
		}

		/// <summary>
		/// ObjectId of the previous version; Empty for the first one.
		/// </summary>
		[Browsable(false)]
		public Guid PrevId
		{
			get { return prevId; }
			set { prevId = value; }
		}

		/// <summary>
		/// ObjectId of the next version; Empty for the latest one.
		/// </summary>
		[Browsable(false)]
		public Guid NextId
		{
			get { return nextId; }
			set { nextId = value; }
		}

		[Browsable(false)]
		public virtual Guid DocumentRowID
		{
			get { return Guid.Empty; }
			set { }
		}

		#endregion

		#region Versions and times

		[DisplayName("Версия")]
		[Description("Тип версии объекта")]
		[Category("Разное")]
		[Browsable(false)]
		public virtual VersionType Version
		{
			get { return version; }
			set { version = value; }
		}

		[Browsable(false)]
		public virtual bool Versionable
		{
			// versions are rows of the object's chapter: an object in no chapter (a chapter itself) has none
			get { return Chapter != null && !FlagExist(ObjectFlags.Virtual); }
		}

		[DisplayName("Время создания")]
		[Description("Дата и время создания объекта")]
		[Category("Разное")]
		[Browsable(false)]
		[TypeConverter(typeof(CreationTimeConverter))]
		public virtual DateTime CreationTime
		{
			get { return creationTime; }
			set { creationTime = value; }
		}

		[DisplayName("Время изменения")]
		[Description("Дата и время последнего изменения объекта")]
		[Category("Разное")]
		[Browsable(false)]
		public virtual DateTime ChangedTime
		{
			get { return changedTime; }
			set { changedTime = value; }
		}

		[Browsable(false)]
		public virtual int SortIndex
		{
			get { return sortIndex; }
			set { sortIndex = value; }
		}

		#endregion

		#region Chapter and related objects

		[Browsable(false)]
		[XmlIgnore]
		public virtual BaseChapter Chapter
		{
			get
			{
				// A chapter known only by id is looked up in the object's part.
				if (chapter == null && ChapterId != Guid.Empty && Part != null)
					chapter = Part.FindChapter(ChapterId);
				return chapter;
			}
			set { chapter = value; }
		}

		[Browsable(false)]
		[XmlIgnore]
		public virtual ObjectBase ParentObject
		{
			get { return parentObject; }
			set
			{
				parentObject = value;
				// without a parent object the row belongs to none (a row taken out of its parent keeps no parent id)
				ParentObjId = value != null ? value.Id : 0;
			}
		}

		/// <summary>
		/// The prototype this object takes its values and links from (by ParentId).
		/// </summary>
		[Browsable(false)]
		[XmlIgnore]
		public virtual ObjectBase Parent
		{
			get
			{
				if (parent == null && ParentId != Guid.Empty && Connector != null)
					parent = Connector.LoadObject(ParentId, typeof(ObjectBase), true, ObjectType, Chapter) as ObjectBase;
				return parent;
			}
			set { parent = value; }
		}

		public virtual void SetParent(ObjectBase parentObj)
		{
			Parent = parentObj;
			ParentId = parentObj.ObjectId;
			SetChanged();
		}

		public virtual void DeleteParent()
		{
			Parent = null;
			ParentId = Guid.Empty;
			SetChanged();
		}

		/// <summary>
		/// The object this one replaces (by its ProductId, kept in ReplacedId).
		/// </summary>
		[Browsable(false)]
		[XmlIgnore]
		public ObjectBase Replaced
		{
			get
			{
				if (replaced == null && ReplacedId != Guid.Empty && Connector != null)
					replaced = Connector.LoadObject(ReplacedId, PartId, IxsafenDateTime.MaxTime, true, ObjectType, Chapter);
				return replaced;
			}
			set
			{
				replaced = value;
				ReplacedId = value != null ? value.ProductId : Guid.Empty;
			}
		}

		[Browsable(false)]
		[XmlIgnore]
		public virtual ObjectBase MainProduct
		{
			get { return mainProduct; }
			set
			{
				mainProduct = value;
				if (value != null)
					MainProductId = value.ProductId;
			}
		}

		protected virtual ObjectBase document
		{
			get { return null; }
			set { }
		}

		/// <summary>
		/// The chapter of the object when it is a sub-chapter of a chapter, else null.
		/// </summary>
		[Browsable(false)]
		[XmlIgnore]
		public BaseChapter SubChapter
		{
			get { return Chapter is ISubChapter ? Chapter : null; }
		}

		/// <summary>
		/// The document that created this object (DocumentID in the chapter DocumentType).
		/// </summary>
		[Browsable(false)]
		[XmlIgnore]
		public ObjectBase Document
		{
			get
			{
				if (document == null && DocumentID != Guid.Empty && Part != null)
					document = Connector.LoadObject(DocumentID, typeof(ObjectBase), true, ObjectType, Part.FindChapter(DocumentType)) as ObjectBase;
				return document;
			}
			set
			{
				document = value;
				DocumentID = value != null ? value.ObjectId : Guid.Empty;
				DocumentType = value != null ? value.ChapterId : Guid.Empty;
			}
		}

		[Browsable(false)]
		[XmlIgnore]
		public virtual ObjectBase DocumentRow
		{
			get { return null; }
			set { }
		}

		/// <summary>
		/// The links that use this object, as of now.
		/// </summary>
		public LinkList GetApplicabilities()
		{
			return GetApplicabilities(IxsafenDateTime.CurrentTime);
		}

		public virtual LinkList GetApplicabilities(DateTime time)
		{
			return Connector.LoadLinks(0, ProductId, null, 0, ObjectType, time);
		}

		/// <summary>
		/// The chapter type of the object's chapter: grids and property grids keep their settings under it.
		/// </summary>
		string IChapterType.ChapterType
		{
			get { return (Chapter as IChapterType)?.ChapterType; }
		}

		#endregion

		#region Flags

		[Browsable(false)]
		public ObjectFlags ObjectFlags
		{
			get { return objectFlags; }
			set { objectFlags = value; }
		}

		[Browsable(false)]
		public ObjectFlagsTemp ObjectFlagsTemp
		{
			get { return objectFlagsTemp; }
			set { objectFlagsTemp = value; }
		}

		public virtual bool FlagExist(ObjectFlags flag)
		{
			return (objectFlags & flag) == flag;
		}

		/// <summary>
		/// Stored flags mark the object changed; the temporary ones below never do.
		/// </summary>
		public virtual void SetFlag(ObjectFlags flag)
		{
			objectFlags |= flag;
			SetChanged();
		}

		public virtual void ResetFlag(ObjectFlags flag)
		{
			if ((objectFlags & flag) != 0)
			{
				objectFlags &= ~flag;
				SetChanged();
			}
		}

		public virtual bool FlagExist(ObjectFlagsTemp flag)
		{
			return (objectFlagsTemp & flag) == flag;
		}

		public virtual void SetFlag(ObjectFlagsTemp flag)
		{
			objectFlagsTemp |= flag;
		}

		public virtual void ResetFlag(ObjectFlagsTemp flag)
		{
			objectFlagsTemp &= ~flag;
		}

		// A stored row flagged Deleted is a removed one; a new row flagged so is a form's scratch row.
		[Browsable(false)]
		public override bool Deleted
		{
			get { return base.Deleted || FlagExist(ObjectFlags.Deleted) && !IsNew; }
			set
			{
				base.Deleted = value;
				if (value)
					SetFlag(ObjectFlags.Deleted);
				else
					ResetFlag(ObjectFlags.Deleted);
			}
		}

		public override string ToString()
		{
			return Caption;
		}

		/// <summary>
		/// A virtual object lives only in memory and is never saved.
		/// </summary>
		[Browsable(false)]
		public bool IsVirtual
		{
			get { return FlagExist(ObjectFlags.Virtual); }
			set
			{
				if (value)
					objectFlags |= ObjectFlags.Virtual;
				else
					objectFlags &= ~ObjectFlags.Virtual;
			}
		}

		/// <summary>
		/// Whether the row is committed together with its document.
		/// </summary>
		[Browsable(false)]
		public bool NeedCommit
		{
			get { return needCommit; }
			set { needCommit = value; }
		}

		[Browsable(false)]
		public bool ReadOnly
		{
			get { return readOnly; }
			set { readOnly = value; }
		}

		#endregion

		#region Permissions and edit mode

		[Browsable(false)]
		public virtual EditMode EditMode
		{
			get
			{
				if (Chapter != null && Chapter != this)
					return Chapter.ChapterEditMode;
				return editMode;
			}
			set { editMode = value; }
		}

		[Browsable(false)]
		public virtual ObjectPermissionsList Permissions
		{
			get
			{
				if (permissions == null)
				{
					permissions = new ObjectPermissionsList();
					permissions.Parent = this;
				}
				return permissions;
			}
			set { permissions = value; }
		}

		public void AddPermision(ObjectPermissions permission)
		{
			Permissions.Add(permission);
			SetChanged();
		}

		public void RemovePermision(ObjectPermissions permission)
		{
			Permissions.Remove(permission);
			SetChanged();
		}

		#endregion

		#region Check-in and check-out

		/// <summary>
		/// Marks the object as held by the current user: Id and ParentObjId turn negative. An object of a chapter edited in
		/// the base has no checked-out copy (see CanCheckOut): it keeps its ids.
		/// </summary>
		public void SetCheckOut()
		{
			if (EditMode == EditMode.Edit)
				return;
			Id = -Math.Abs(Id);
			ParentObjId = -Math.Abs(ParentObjId);
			UserId = User.CurrentUser.Id;
		}

		public void SetCheckIn()
		{
			Id = Math.Abs(Id);
			ParentObjId = Math.Abs(ParentObjId);
			UserId = 0;
		}

		public virtual bool CanCheckIn()
		{
			return Connector != null && Connector.CurrentUser != null && UserId == Connector.CurrentUser.Id && !IsNew;
		}

		// An object of a chapter edited in the base is not checked out: the server refuses it (LocalConnector.CheckOut); nor is
		// a temporary row, which Save does not store.
		public override bool CanCheckOut()
		{
			return base.CanCheckOut() && EditMode != EditMode.Edit && !FlagExist(ObjectFlags.Temp);
		}

		public virtual bool CanLock()
		{
			return Locked == 0 && !IsNew;
		}

		public virtual bool CanUnlock()
		{
			return Locked != 0;
		}

		// An object of a chapter edited in the base is neither checked out nor in (the server refuses both): it is saved as
		// it is, and nothing was taken.
		public virtual bool CheckOut()
		{
			if (EditMode == EditMode.Edit)
				return false;
			ObjectBase res = Connector.CheckOut(this);
			return TakeState(res);
		}

		public virtual bool CheckIn(bool createHistory)
		{
			if (EditMode == EditMode.Edit)
				return false;
			ObjectBase res = Connector.CheckIn(this, createHistory);
			return TakeState(res);
		}

		public virtual bool UndoCheckOut()
		{
			ObjectBase res = Connector.UndoCheckOut(this);
			return TakeState(res);
		}

		/// <summary>
		/// Takes over the fields of the object the server returned; false when it returned none.
		/// </summary>
		private bool TakeState(ObjectBase res)
		{
			if (res == null)
				return false;
			if (!ReferenceEquals(res, this))
			{
				((ILockChanged)this).LockChanged();
				try
				{
					CopyDataFields(res);
				}
				finally
				{
					((ILockChanged)this).UnlockChanged();
				}
			}
			ResetChanged();
			return true;
		}

		#endregion

		#region Create, save, versions

		/// <summary>
		/// True for the same object, or two objects with the same non-empty ObjectId.
		/// </summary>
		public static bool IsEquals(ObjectBase a, ObjectBase b)
		{
			if ((object)a == (object)b)
				return true;
			if ((object)a == null || (object)b == null)
				return false;
			return a.ObjectId != Guid.Empty && a.ObjectId == b.ObjectId;
		}

		/// <summary>
		/// True for no object, or an object without an ObjectId.
		/// </summary>
		public static bool IsEmpty(ObjectBase a)
		{
			return (object)a == null || a.ObjectId == Guid.Empty;
		}

		public void Create()
		{
			Create(false);
		}

		public virtual void Create(bool edit)
		{
			Connector.CreateRow(this, edit);
		}

		public override bool Save(bool force = false)
		{
			// rows made in memory and temporary rows are not stored
			if (FlagExist(ObjectFlags.Virtual) || FlagExist(ObjectFlags.Temp))
				return false;
			if (IsNew)
			{
				Create(false);
				return true;
			}
			if (!IsChanged && !force)
				return false;
			return Connector.SaveRow(this);
		}

		public virtual ObjectBase CreateVersion()
		{
			return Connector.CreateVersion(this, new ObjectCreateOptions());
		}

		/// <summary>
		/// Commits a row of this document through the "CommitRow" method of the chapter script,
		/// which gets this object first, like the other script methods of a row.
		/// </summary>
		public object CommitRow(Row row, object data, bool save)
		{
			Row self = this as Row;
			if (self == null || self.ChapterElement == null)
				return null;
			return self.ChapterElement.ExecuteScriptMethod("CommitRow", this, row, data, save);
		}

		/// <summary>
		/// Caption with the caption of the chapter in front.
		/// </summary>
		public string GetFullCaption()
		{
			if (Chapter == null)
				return Caption;
			return Chapter.Caption + " " + Caption;
		}

		/// <summary>
		/// Calculates the object (its formulas and its chapter's calculation scripts) as CalculateHelper does; the first
		/// value is the object it is calculated for (a ContentObjectRow passes itself).
		/// </summary>
		public virtual bool Calculate(params object[] values)
		{
			if (this is ICalculatable)
				CalculateHelper.Instance.Recalculate(values.Length > 0 ? values[0] as DBObject : null, (ICalculatable)this);
			return true;
		}

		// a row made in memory, or a form's scratch row (new, flagged Deleted), is never stored: it takes no id from the server
		public override int GenerateId()
		{
			return FlagExist(ObjectFlags.Virtual) || FlagExist(ObjectFlags.Deleted) && IsNew ? 0 : base.GenerateId();
		}

		/// <summary>
		/// Creates a link of the given type from this object to childRow. For Link the class the part
		/// generated for the link template between the two chapters is used when there is one.
		/// </summary>
		public BaseLink CreateLink(Type linkType, ObjectBase childRow, DateTime creationTime)
		{
			if (typeof(Link).IsAssignableFrom(linkType) && Chapter != null && childRow != null && childRow.Chapter != null)
			{
				Type partType = DataTypes.GetPartLinkType(PartId, Chapter.IChapter.ProductId, childRow.Chapter.IChapter.ProductId);
				if (partType != null && linkType.IsAssignableFrom(partType))
					linkType = partType;
			}
			BaseLink link = linkType.NewInstance() as BaseLink;
			if (link == null)
				return null;
			link.Connector = Connector;
			link.Row = this;
			link.ChildRow = childRow;
			link.InitNew();
			link.CreationTime = creationTime;
			return link;
		}

		public BaseLink CreateLink(Type linkType, DBObject childRow)
		{
			return CreateLink(linkType, childRow as ObjectBase, IxsafenDateTime.CurrentTime);
		}

		protected internal override void InitNewCore()
		{
			base.InitNewCore();
			ObjectId = Guid.NewGuid();
			ProductId = ObjectId;
			VersionId = ObjectId;
			CreationTime = IxsafenDateTime.CurrentTime;
			ChangedTime = CreationTime;
		}

		public virtual void SetObject(byte[] obj)
		{
		}

		public override string TableName
		{
			get { return "Objects"; }
		}

		protected override int partId
		{
			get { return partIdValue; }
			set { partIdValue = value; }
		}

		#endregion

		#region Visual values

		protected virtual PropertyDescriptorCollection Descriptors
		{
			get { return TypeDescriptor.GetProperties(GetType()); }
		}

		public virtual PropertyDescriptor GetDescriptor(string name)
		{
			return Descriptors[name];
		}

		public virtual bool HasValue(string name)
		{
			return Descriptors[name] != null;
		}

		public virtual object GetVisualValue(string name)
		{
			PropertyDescriptor pd = Descriptors[name];
			if (pd == null)
				return null;
			return pd.GetValue(this);
		}

		public virtual void SetVisualValue(string name, object value)
		{
			PropertyDescriptor pd = Descriptors[name];
			if (pd != null && !pd.IsReadOnly)
				pd.SetValue(this, value);
		}

		#endregion

		#region Events

		public event ChildRowAddedEventHandler ChildRowAdded
		{
			add { SetEvent(typeof(ChildRowAddedEventHandler), Delegate.Combine(GetEvent(typeof(ChildRowAddedEventHandler)), value)); }
			remove { SetEvent(typeof(ChildRowAddedEventHandler), Delegate.Remove(GetEvent(typeof(ChildRowAddedEventHandler)), value)); }
		}

		public event ChildRowRemovedEventHandler ChildRowRemoved
		{
			add { SetEvent(typeof(ChildRowRemovedEventHandler), Delegate.Combine(GetEvent(typeof(ChildRowRemovedEventHandler)), value)); }
			remove { SetEvent(typeof(ChildRowRemovedEventHandler), Delegate.Remove(GetEvent(typeof(ChildRowRemovedEventHandler)), value)); }
		}

		public event LinkAddedEventHandler LinkAdded
		{
			add { SetEvent(typeof(LinkAddedEventHandler), Delegate.Combine(GetEvent(typeof(LinkAddedEventHandler)), value)); }
			remove { SetEvent(typeof(LinkAddedEventHandler), Delegate.Remove(GetEvent(typeof(LinkAddedEventHandler)), value)); }
		}

		public event EventHandler<LinkRemovedEventArgs> LinkRemoved
		{
			add { SetEvent(typeof(EventHandler<LinkRemovedEventArgs>), Delegate.Combine(GetEvent(typeof(EventHandler<LinkRemovedEventArgs>)), value)); }
			remove { SetEvent(typeof(EventHandler<LinkRemovedEventArgs>), Delegate.Remove(GetEvent(typeof(EventHandler<LinkRemovedEventArgs>)), value)); }
		}

		public event EventHandler<NeedLinksEventArgs> NeedLinks
		{
			add { SetEvent(typeof(EventHandler<NeedLinksEventArgs>), Delegate.Combine(GetEvent(typeof(EventHandler<NeedLinksEventArgs>)), value)); }
			remove { SetEvent(typeof(EventHandler<NeedLinksEventArgs>), Delegate.Remove(GetEvent(typeof(EventHandler<NeedLinksEventArgs>)), value)); }
		}

		public event EventHandler<NeedChildRowsEventArgs> NeedChildRows
		{
			add { SetEvent(typeof(EventHandler<NeedChildRowsEventArgs>), Delegate.Combine(GetEvent(typeof(EventHandler<NeedChildRowsEventArgs>)), value)); }
			remove { SetEvent(typeof(EventHandler<NeedChildRowsEventArgs>), Delegate.Remove(GetEvent(typeof(EventHandler<NeedChildRowsEventArgs>)), value)); }
		}

		public event EventHandler StructureChanged
		{
			add { SetEvent(typeof(EventHandler), Delegate.Combine(GetEvent(typeof(EventHandler)), value)); }
			remove { SetEvent(typeof(EventHandler), Delegate.Remove(GetEvent(typeof(EventHandler)), value)); }
		}

		// Each On* method raises its event and then tells the content row that caches this object.
		protected virtual void OnChildRowAdded(ChildRowAddedEventArgs e)
		{
			(GetEvent(typeof(ChildRowAddedEventHandler)) as ChildRowAddedEventHandler)?.Invoke(this, e);
			if (ContentObjectRow != null)
				ContentObjectRow.obj_ChildRowAdded(this, e);
		}

		protected virtual void OnChildRowRemoved(ChildRowRemovedEventArgs e)
		{
			(GetEvent(typeof(ChildRowRemovedEventHandler)) as ChildRowRemovedEventHandler)?.Invoke(this, e);
			if (ContentObjectRow != null)
				ContentObjectRow.obj_ChildRowRemoved(this, e);
		}

		protected virtual void OnLinkAdded(LinkAddedEventArgs e)
		{
			(GetEvent(typeof(LinkAddedEventHandler)) as LinkAddedEventHandler)?.Invoke(this, e);
			if (ContentObjectRow != null)
				ContentObjectRow.obj_linkAdded(this, e);
		}

		protected virtual void OnLinkRemoved(LinkRemovedEventArgs e)
		{
			(GetEvent(typeof(EventHandler<LinkRemovedEventArgs>)) as EventHandler<LinkRemovedEventArgs>)?.Invoke(this, e);
			if (ContentObjectRow != null)
				ContentObjectRow.obj_LinkRemoved(this, e);
		}

		protected virtual void OnNeedLinks(NeedLinksEventArgs e)
		{
			(GetEvent(typeof(EventHandler<NeedLinksEventArgs>)) as EventHandler<NeedLinksEventArgs>)?.Invoke(this, e);
			if (ContentObjectRow != null)
				ContentObjectRow.cachedRow_NeedLinks(this, e);
		}

		protected virtual void OnNeedChildRows(NeedChildRowsEventArgs e)
		{
			(GetEvent(typeof(EventHandler<NeedChildRowsEventArgs>)) as EventHandler<NeedChildRowsEventArgs>)?.Invoke(this, e);
			if (ContentObjectRow != null)
				ContentObjectRow.obj_NeedChildRows(this, e);
		}

		protected virtual void OnStructureChanged()
		{
			(GetEvent(typeof(EventHandler)) as EventHandler)?.Invoke(this, EventArgs.Empty);
			if (ContentObjectRow != null)
				ContentObjectRow.obj_StructureChanged(this, EventArgs.Empty);
		}

		#endregion

		#region Copy and serialization

		public override void CopyDataFields(DBObject source, CopyFieldsMode mode = CopyFieldsMode.Copy)
		{
			ObjectBase src = source as ObjectBase;
			if (src != null)
			{
				ProductId = src.ProductId;
				VersionId = src.VersionId;
				Version = src.Version;
				ParentId = src.ParentId;
				ParentObjId = src.ParentObjId;
				CreationTime = src.CreationTime;
				ChangedTime = src.ChangedTime;
				ChapterId = src.ChapterId;
				Locked = src.Locked;
				ReplacedId = src.ReplacedId;
				MainProductId = src.MainProductId;
				ParentLinkId = src.ParentLinkId;
				DocumentID = src.DocumentID;
				DocumentType = src.DocumentType;
				ObjectFlags = src.ObjectFlags;
			}
			base.CopyDataFields(source, mode);
		}

		public override void CopyDataReferences(DBObject source)
		{
			base.CopyDataReferences(source);
			ObjectBase src = source as ObjectBase;
			if (src != null)
			{
				chapter = src.chapter;
				ParentObject = src.ParentObject;
				parent = src.parent;
			}
		}

		public override void WriteAttributes(XmlWriter writer)
		{
			base.WriteAttributes(writer);
			writer.WriteAttributeString("ProductId", ProductId.ToString());
			if ((int)ObjectFlags != 0)
				writer.WriteAttributeString("ObjectFlags", ((int)ObjectFlags).ToString());
			// the chapter of a row sent as XML (a document of a sub-chapter keeps no static chapter id)
			if (ChapterId != Guid.Empty)
				writer.WriteAttributeString("ChapterId", ChapterId.ToString());
		}

		public override void ReadAttributes(XmlReader reader)
		{
			base.ReadAttributes(reader);
			string val = reader.GetAttribute("ProductId");
			if (val != null)
				ProductId = new Guid(val);
			val = reader.GetAttribute("ObjectFlags");
			if (val != null)
				ObjectFlags = (ObjectFlags)int.Parse(val);
			val = reader.GetAttribute("ChapterId");
			if (val != null)
				ChapterId = new Guid(val);
		}

		/// <summary>
		/// Writes a version byte and ProductId, then the base data. The other stored fields are written
		/// by the class that keeps them (ObjectBaseImp or the generated row class).
		/// </summary>
		public override void Write(SerializationWriter writer)
		{
			byte ver = 1;
			writer.Write(ver);
			writer.Write(ProductId);
			writer.Write(PrevId);
			writer.Write(NextId);
			base.Write(writer);
		}

		public override void Read(SerializationReader reader)
		{
			byte ver = 0;
			if (readVersion > 9)
			{
				ver = reader.ReadByte();
			}
			// into the field: a row class of a versionable chapter has read its own ids, and its ProductId
			// setter would set VersionId to the ProductId again
			productId = reader.ReadGuid();
			PrevId = reader.ReadGuid();
			NextId = reader.ReadGuid();
			base.Read(reader);
		}

		#endregion
	}
}
