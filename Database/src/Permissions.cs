/*
 * Models a set of eight rights (delete, edit, edit permissions, users edit, locking, view, commit,
 * select) attached to a DBObject. Each getter combines its local flag with an inherited
 * Permissions taken from the user, the group, a chapter or a context, so a denial higher up
 * overrides a local grant. Setters store only the local flag and mark the owner as changed.
 * Through ICustomTypeDescriptor the class presents itself to property grids, wrapping each
 * property so that it turns read-only when the inherited set denies that right or the owner cannot
 * be edited. Local flags serialize to XML, to runtime serialization and to a versioned binary
 * form. ObjectPermissions adds a user id and resolves the user the set applies to.
 */
using System;
using System.Collections.Generic;

using System.ComponentModel;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
namespace Calculation.Database
{
	[Serializable]
	public class Permissions : ICustomTypeDescriptor,IXmlSerializable,System.Runtime.Serialization.ISerializable,IRemotable,ICloneable
	{
		private bool isVirtual;
		[Browsable(false)]
		public bool IsVirtual
		{
			get
			{
				return isVirtual;
			}
			set
			{
				isVirtual = value;
			}
		}
		/// <summary>
		/// Returns the current user of the owner's connector, or null when there is no owner;
		/// ObjectPermissions overrides this to prefer its assigned user.
		/// </summary>
		internal virtual User GetUser()
		{
			if(ParentObject != null)
				return ParentObject.Connector.CurrentUser;
			return null;
		}
		/// <summary>
		/// Resolves the set to inherit from, and does so again on every call. A non-virtual set on
		/// an ObjectBase inherits the resolved user's own Permission. A virtual set on a
		/// ChapterElement first asks its Context; for any BaseChapter it then falls back to the
		/// parent chapter, and finally to the user's Permission. Other virtual ObjectBase owners
		/// use their Chapter's permission, or the user's Permission when there is no Chapter. A
		/// User owner inherits its group's permission. Any other owner returns null, which means
		/// nothing is inherited.
		/// </summary>
		[Browsable(false)]
		internal virtual Permissions Parent
		{
			get
			{
				if(ParentObject is ObjectBase)
				{
					if(!IsVirtual)
					{
						return GetUser().Permission;
					}
					else
					{
						ObjectBase obj = ParentObject as ObjectBase;
						if(obj is BaseChapter)
						{
							Permissions permission = null;
							if(obj is ChapterElement)
							{
								if((obj as ChapterElement).Context != null)
								{
									permission = (obj as ChapterElement).Context.GetPermission(GetUser(), true);
								}
							}
							if(permission == null)
							{
								if((obj as BaseChapter).ParentChapter != null)
									permission = (obj as BaseChapter).ParentChapter.GetPermission(GetUser());
								if(permission != null)
									return permission;
								return GetUser().Permission;
							}
							else
							{
								return permission;
							}
						}
						else
						{
                            if (obj.Chapter != null)
                            {
                                return obj.Chapter.GetPermission(GetUser());
                            }
							return GetUser().Permission;
						}
					}
				}
				else
					if(ParentObject is User)
				{
					User parent = ParentObject as User;
					if(parent.Group != null)
						return parent.Group.Permission;
					return null;
				}
				return null;
			}
		}

		public override string ToString()
		{
			return "Разрешения : " + ParentObject.ToString();
		}
		public Permissions(DBObject parentObj)
		{
			ParentObject = parentObj;
		}
		public Permissions()
		{
		}
		
		/// <summary>
		/// All rights start out granted, so a new set denies nothing on its own and only
		/// restrictions from Parent apply.
		/// </summary>
		private bool editPermissions = true;
		private bool edit = true;
		private bool view = true;
		private bool select = true;
		private bool commit = true;
		private bool usersEdit = true;
		private bool locking = true;
		private bool delete = true;
		
		[Browsable(false)]
		public DBObject ParentObject{get{return parentObject;}set{parentObject = value;}} private DBObject parentObject;

		[DisplayName("Редактирование разрешений")]
		[Description("Редактирование разрешений объекта(ов)")]
		[Category("Объекты")]
		[TypeConverter(typeof(Calculation.Database.Service.PermissionConverter))]
		public bool EditPermissions
		{
			get
			{
				// A denial by the parent wins; otherwise the local flag decides. For example,
				// parent false and local true gives false, while parent true and local false also
				// gives false. The other flags follow the same pattern.
				if(Parent != null && !Parent.EditPermissions)
					return Parent.EditPermissions;
				return editPermissions;
			}
			set
			{
				// Changes only the local flag, so the getter can still return false when the
				// parent denies the right; the owner is flagged changed so that it is saved.
				editPermissions = value;
				if(ParentObject != null)
					ParentObject.IsChanged = true;
			}
		}
		[DisplayName("Редактирование")]
		[Description("Редактирование объекта(ов)")]
		[Category("Объекты")]
		[TypeConverter(typeof(Calculation.Database.Service.PermissionConverter))]
		public bool Edit
		{
			get
			{
				if(Parent != null && !Parent.Edit)
					return Parent.Edit;
				return edit;
			}
			set
			{
				edit = value;
				if(ParentObject != null)
					ParentObject.IsChanged = true;
			}
		}
		[DisplayName("Просмотр")]
		[Description("Просмотр объекта(ов)")]
		[Category("Объекты")]
		[TypeConverter(typeof(Calculation.Database.Service.PermissionConverter))]
		public bool View
		{
			get
			{
				// Unlike the other flags, View inherits a denial only when the owner is a
				// BaseChapter; for any other owner, the local flag alone decides.
				if(Parent != null)
				{
					if(ParentObject is BaseChapter && !Parent.View)
						return Parent.View;
				}
				return view;
			}
			set
			{
				view = value;
				if(ParentObject != null)
					ParentObject.IsChanged = true;
			}
		}
		[DisplayName("Выбор")]
		[Description("Выбор объекта(ов) из БД")]
		[Category("Объекты")]
		[TypeConverter(typeof(Calculation.Database.Service.PermissionConverter))]
		public bool Select
		{
			get
			{
				if(Parent != null && !Parent.Select)
					return Parent.Select;
				return select;
			}
			set
			{
				select = value;
				if(ParentObject != null)
					ParentObject.IsChanged = true;
			}
		}
		[DisplayName("Применение изменений")]
		[Description("Применение изменений объекта(ов)")]
		[Category("Объекты")]
		[TypeConverter(typeof(Calculation.Database.Service.PermissionConverter))]
		public bool Commit
		{
			get
			{
				if(Parent != null && !Parent.Commit)
					return Parent.Commit;

				return commit;
			}
			set
			{
				commit = value;
				if(ParentObject != null)
					ParentObject.IsChanged = true;
			}
		}
		[DisplayName("Редактирование пользователей")]
		[Description("Редактирование пользователей")]
		[Category("Пользователи")]
		[TypeConverter(typeof(Calculation.Database.Service.PermissionConverter))]
		public virtual bool UsersEdit
		{
			get
			{
				if(Parent != null && !Parent.UsersEdit)
					return Parent.UsersEdit;
				return usersEdit;
			}
			set
			{
				usersEdit = value;
				if(ParentObject != null)
					ParentObject.IsChanged = true;
			}
		}
		[DisplayName("Блокировка объектов")]
		[Description("Блокирование и разблокирование объектов")]
		[Category("Объекты")]
		[TypeConverter(typeof(Calculation.Database.Service.PermissionConverter))]
		public virtual bool Locking
		{
			get
			{
				if(Parent != null && !Parent.Locking)
					return Parent.Locking;
				return locking;
			}
			set
			{
				locking = value;
				if(ParentObject != null)
					ParentObject.IsChanged = true;
			}
		}
		[DisplayName("Удаление")]
		[Description("Удаление объекта(ов)")]
		[Category("Объекты")]
		[TypeConverter(typeof(Calculation.Database.Service.PermissionConverter))]
		public bool Delete
		{
			get
			{
				if(Parent != null && !Parent.Delete)
					return Parent.Delete;
				return delete;
			}
			set
			{
				delete = value;
				if(ParentObject != null)
					ParentObject.IsChanged = true;
			}
		}
		/// <summary>
		/// Saves through SerializeHelper into an in-memory stream, rewinds it, and copies the whole
		/// stream into a new array; the length is cast to int.
		/// </summary>
		public virtual byte[] GetObject()
		{
			global::Service.IxsafenStream strm = new global::Service.IxsafenStream();
			global::Service.SerializeHelper.Save(strm,this);
			byte[] obj = new byte[strm.Length];
			strm.Position = 0;
			strm.Read(obj,0,(int)strm.Length);
			return obj;
		}

		/// <summary>
		/// An empty buffer yields a new Permissions with every right granted and no owner;
		/// otherwise the buffer is loaded through SerializeHelper as a Permissions.
		/// </summary>
		public static Permissions SetObject(byte[] obj)
		{
			global::Service.IxsafenStream strm = new global::Service.IxsafenStream(obj);
			if(strm.Length > 0)
			{
				return (Permissions)global::Service.SerializeHelper.Load(strm,typeof(Permissions));
			}
			else
				return new Permissions();
		}
		#region ICustomTypeDescriptor Members

		AttributeCollection ICustomTypeDescriptor.GetAttributes()
		{
			return TypeDescriptor.GetAttributes(this,true);
		}

		string ICustomTypeDescriptor.GetClassName()
		{
			return TypeDescriptor.GetClassName(this,true);
		}

		string ICustomTypeDescriptor.GetComponentName()
		{
			return TypeDescriptor.GetComponentName(this,true);
		}

		TypeConverter ICustomTypeDescriptor.GetConverter()
		{
			return TypeDescriptor.GetConverter(this,true);
		}

		EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
		{
			return TypeDescriptor.GetDefaultEvent(this,true);
		}

		PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
		{
			return TypeDescriptor.GetDefaultProperty(this,true);
		}

		object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
		{
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
		{
			return TypeDescriptor.GetEvents(this,true);
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
		{
			return TypeDescriptor.GetEvents(this, attributes, true);
		}

		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
		{
			// Unlike the other members, this call does not pass the noCustomTypeDesc flag, so
			// TypeDescriptor consults this instance's descriptor again and the filtered overload
			// below produces the result.
			return TypeDescriptor.GetProperties(this,new Attribute[0]);
		}
		/// <summary>
		/// A property is read-only when the inherited set denies the same right, or when the
		/// owner's CanEdit returns false. Commit, Select and unknown names have no case, so only
		/// CanEdit can lock them. ParentObject must be set, because CanEdit is called on it
		/// unconditionally.
		/// </summary>
		protected virtual bool ReadOnly(string name)
		{
			bool read_only = false;
			switch(name)
			{
				case "Edit":
				{
					if(Parent != null)
					{
						read_only = !Parent.Edit;
					}
					break;
				}
				case "Delete":
				{
					if(Parent != null)
					{
						read_only = !Parent.Delete;
					}
					break;
				}
				case "Locking":
				{
					if(Parent != null)
					{
						read_only = !Parent.Locking;
					}
					break;
				}
				case "UsersEdit":
				{
					if(Parent != null)
					{
						read_only = !Parent.UsersEdit;
					}
					break;
				}
				case "EditPermissions":
				{
					if(Parent != null)
					{
						read_only = !Parent.EditPermissions;
					}
					break;
				}
				case "View":
				{
					if(Parent != null)
					{
						read_only = !Parent.View;
					}
					break;
				}
			}
			read_only = read_only || !ParentObject.CanEdit();
			return read_only;
		}

		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
		{
			// Takes the type's descriptors that match the filter and wraps each one in a
			// CustomPropDescriptor bound to this instance. Each wrapper is then marked read-only
			// according to ReadOnly, so subclasses change locking by overriding that method.
			PropertyDescriptorCollection pdc= TypeDescriptor.GetProperties(GetType(), attributes);
			PropertyDescriptor[] pd = null;
			List<PropertyDescriptor> pds = new List<PropertyDescriptor>();
			for(int i =0;i<pdc.Count;i++)
			{
				Service.CustomPropDescriptor pd_c = new Service.CustomPropDescriptor(pdc[i],this);
				pds.Add(pd_c);
				if(ReadOnly(pdc[i].Name))
					pd_c.SetReadOnly(true);
			}
			pd = new PropertyDescriptor[pds.Count];
			pds.CopyTo(pd);
			pdc = new PropertyDescriptorCollection(pd);
			return pdc;
		}

		object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
		{
			return this; 
		}

		#endregion

		#region IXmlSerializable Members

		/// <summary>
		/// Reads the flags from the current element's attributes, then lets subclasses read child
		/// elements; the base reads none and does not move the reader.
		/// </summary>
		public void ReadXml(XmlReader reader)
		{
			ReadAttributes(reader);
			ReadElements(reader);
		}

		public void WriteXml(XmlWriter writer)
		{
			WriteAttributes(writer);
			WriteElements(writer);
		}

		public XmlSchema GetSchema()
		{
			throw new Exception("The method or operation is not implemented.");
		}

	
		/// <summary>
		/// Delete, Edit, EditPermissions and UsersEdit must be present, because bool.Parse throws
		/// on a missing value. Locking, View, Commit and Select are optional and keep their current
		/// values when absent. Values go through the setters, so an attached owner is flagged
		/// changed.
		/// </summary>
		public virtual void ReadAttributes(XmlReader reader)
		{
			Delete = bool.Parse(reader.GetAttribute("Delete"));
			Edit = bool.Parse(reader.GetAttribute("Edit"));
			EditPermissions = bool.Parse(reader.GetAttribute("EditPermissions"));
			UsersEdit = bool.Parse(reader.GetAttribute("UsersEdit"));
			if(reader.GetAttribute("Locking")!=null)
				Locking = bool.Parse(reader.GetAttribute("Locking"));
			if(reader.GetAttribute("View") != null)
				View = bool.Parse(reader.GetAttribute("View"));
			if(reader.GetAttribute("Commit") != null)
				Commit = bool.Parse(reader.GetAttribute("Commit"));
			if(reader.GetAttribute("Select") != null)
				Select = bool.Parse(reader.GetAttribute("Select"));
		}

		public virtual void ReadElements(XmlReader reader)
		{
		}
		public virtual void ReadElement(XmlReader reader)
		{
		}
		
		public virtual void WriteAttributes(XmlWriter writer)
		{
			// Writes the raw fields rather than the inherited values, so a round trip keeps local
			// settings unchanged by the parent.
			writer.WriteAttributeString("Delete",delete.ToString());
			writer.WriteAttributeString("Edit",edit.ToString());
			writer.WriteAttributeString("EditPermissions",editPermissions.ToString());
			writer.WriteAttributeString("UsersEdit",usersEdit.ToString());
			writer.WriteAttributeString("Locking",locking.ToString());
			writer.WriteAttributeString("View",view.ToString());
			writer.WriteAttributeString("Commit",commit.ToString());
			writer.WriteAttributeString("Select",select.ToString());
		}

		public virtual void WriteElements(XmlWriter writer)
		{
		}
		#endregion
		#region ISerializable Members
		protected Permissions(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) 
		{
			SetObjectData(info, context);
		}
		/// <summary>
		/// Stores the raw local fields, not the inherited results; SetObjectData requires all eight
		/// names.
		/// </summary>
		public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			info.AddValue("Delete",delete);
			info.AddValue("Edit",edit);
			info.AddValue("EditPermissions",editPermissions);
			info.AddValue("UsersEdit",usersEdit);
			info.AddValue("Locking",locking);
			info.AddValue("View",view);
			info.AddValue("Commit",commit);
			info.AddValue("Select",select);
		}

		/// <summary>
		/// Goes through the setters, so an attached owner is flagged changed; during the
		/// deserialization constructor no owner exists yet.
		/// </summary>
		public virtual void SetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			Delete = info.GetBoolean("Delete");
			Edit = info.GetBoolean("Edit");
			EditPermissions = info.GetBoolean("EditPermissions");
			UsersEdit = info.GetBoolean("UsersEdit");
			Locking = info.GetBoolean("Locking");
			View = info.GetBoolean("View");
			Commit = info.GetBoolean("Commit");
			Select = info.GetBoolean("Select");
		}

		/// <summary>
		/// Binary order is delete, edit, editPermissions, usersEdit, locking, view, commit, select,
		/// and view is written only when the writer's Version is above 1. Read must follow this
		/// order exactly.
		/// </summary>
		public virtual void Write(SerializationWriter writer)
		{
			writer.Write(delete);
			writer.Write(edit);
			writer.Write(editPermissions);
			writer.Write(usersEdit);
			writer.Write(locking);
			if(writer.Version > 1)
				writer.Write(view);
			writer.Write(commit);
			writer.Write(select);
		}

		private byte readVersion = 0;
		/// <summary>
		/// Reads in Write's order. View depends on the reader's Version, while Commit and Select
		/// depend on the stored readVersion. For example, readVersion 4 with reader Version 2 reads
		/// all eight fields; readVersion 2 reads six and leaves Commit and Select unchanged.
		/// </summary>
		public virtual void Read(SerializationReader reader)
		{
			Delete = reader.ReadBoolean();
			Edit = reader.ReadBoolean();
			EditPermissions = reader.ReadBoolean();
			UsersEdit = reader.ReadBoolean();
			Locking = reader.ReadBoolean();
			if(reader.Version > 1)
			{
				View = reader.ReadBoolean();
			}
			if(readVersion > 2)
			{
				Commit = reader.ReadBoolean();
			}
			if(readVersion > 3)
			{
				Select = reader.ReadBoolean();
			}
		}
		/// <summary>
		/// The highest binary format this class reports; Read's checks cover formats up to 4.
		/// </summary>
		int IRemotable.Version
		{
			get
			{
				return 4;
			}
		}
		int IRemotable.ReadVersion
		{
			get
			{
				return readVersion;
			}
			// Stored as a byte, so in the default unchecked context values above 255 wrap.
			set
			{
				readVersion = (byte)value;
			}
		}

		#endregion

		#region ICloneable Members

		object ICloneable.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// Creates an instance of the runtime type and copies the eight local flags. ParentObject
		/// and IsVirtual are not copied, so the clone inherits nothing until it is attached.
		/// </summary>
		public virtual Permissions Clone()
		{
			Permissions p = Calculation.Service.TypeExtensions.NewInstance(GetType()) as Permissions;
			p.delete = delete;
			p.edit = edit;
			p.editPermissions = editPermissions;
			p.usersEdit = usersEdit;
			p.locking = locking;
			p.view = view;
			p.commit = commit;
			p.select = select;
			return p;
		}
		#endregion
	}
	/// <summary>
	/// Permissions granted on a DBObject to one user or group, identified by UserId and resolved
	/// lazily to a User.
	/// </summary>
	[Serializable]
	public class ObjectPermissions : Permissions
	{
		public ObjectPermissions(DBObject parentObj) : base(parentObj)
		{
		}
		/// <summary>
		/// A virtual set inherits through the chapter or context chain instead of the user's own
		/// Permission; see Parent.
		/// </summary>
		public ObjectPermissions(DBObject parentObj, User user, bool isVirtualPermission) : base(parentObj)
		{
			IsVirtual = isVirtualPermission;
			User = user;
		}
		public ObjectPermissions()
		{
		}
		private User user;
		private int userId = 0;

		/// <summary>
		/// Copies UserId but not the cached User, which the clone resolves again by id on first
		/// access.
		/// </summary>
		public override Permissions Clone()
		{
			ObjectPermissions p = base.Clone() as ObjectPermissions;
			p.UserId = UserId;
			return p;
		}

		/// <summary>
		/// The UserId attribute is required; int.Parse throws when it is missing or not numeric.
		/// </summary>
		public override void ReadAttributes(XmlReader reader)
		{
			base.ReadAttributes (reader);
			UserId = int.Parse(reader.GetAttribute("UserId"));
		}

		public override void WriteAttributes(XmlWriter writer)
		{
			base.WriteAttributes (writer);
			writer.WriteAttributeString("UserId",UserId.ToString());
		}

		#region ISerializable Members

		protected ObjectPermissions(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context) 
		{
		}
		/// <summary>
		/// Adds UserId alongside the base flags; SetObjectData reads the same names, so runtime
		/// serialization does not depend on order.
		/// </summary>
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			info.AddValue("UserId",UserId);
			base.GetObjectData(info, context);
		}

		public override void SetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			UserId = info.GetInt32("UserId");
			base.SetObjectData(info, context);
		}

		/// <summary>
		/// The binary form puts the Int32 user id in front of the base flags; Read consumes it
		/// first.
		/// </summary>
		public override void Write(SerializationWriter writer)
		{
			writer.Write(UserId);
			base.Write(writer);
		}

		public override void Read(SerializationReader reader)
		{
			UserId = reader.ReadInt32();
			base.Read(reader);
		}

		#endregion
		/// <summary>
		/// Adds two locks to the base rules: the owner's CanModify must be true, and for a Row
		/// owner the current user's EditPermissions on that row must be granted.
		/// </summary>
		protected override bool ReadOnly(string name)
		{
			bool read_only = base.ReadOnly(name);
			read_only = read_only || !ParentObject.CanModify();
			if(ParentObject is Row)
			{
				read_only = read_only || !(ParentObject as Row).GetPermission(ParentObject.Connector.CurrentUser).EditPermissions;
			}
			return read_only;
		}
		/// <summary>
		/// Overridden only to hide UsersEdit from property grids for per-object entries; its
		/// behaviour is unchanged.
		/// </summary>
		[Browsable(false)]
		public override bool UsersEdit
		{
			get
			{
				return base.UsersEdit;
			}
			set
			{
				base.UsersEdit = value;
			}
		}
		[Browsable(false)]
		public int UserId
		{
			get
			{
				return userId;
			}
			set
			{
				userId = value;
			}
		}
		[DisplayName("Пользователь")]
		[Description("Пользователь или группа на которую распространяются разрешения")]
		[Category("Пользователь")]
		[TypeConverter(typeof(Calculation.Database.Service.PermissionUserConverter))]
		[Editor("Calculation.Controls.Converters.PermissionUserEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public User User
		{
			// Resolves lazily, with an id of 0 meaning no user. Otherwise it looks in
			// DataSchema.Instance.AllUsers; when the user is not found there, it loads the user
			// through the owner's connector and refreshes the schema's list. When no schema
			// instance exists it returns null without caching anything, so a later call tries
			// again.
			get
			{
				if(user == null && userId != 0)
				{
					if(DataSchema.Instance == null)
						return null;                    
					user = DataSchema.Instance.AllUsers.FindById(UserId) as User;
					if(user == null)
					{
						user = ParentObject.Connector.LoadUser(userId,"");
						DataSchema.Instance.UpdateAllUsers();
					}
				}
				return user;
			}
			// Keeps userId in step with the assigned user; assigning null resets it to 0.
			set
			{
				user = value;
				if(user != null)
					userId = user.Id;
				else
					userId = 0;
			}
		}
		/// <summary>
		/// Returns the assigned user when one resolves, otherwise the connector's current user, so
		/// that inheritance through Parent is evaluated for this entry's user.
		/// </summary>
		internal override User GetUser()
		{
			if(User != null)
				return User;
			return ParentObject.Connector.CurrentUser;
		}
		/// <summary>
		/// Shows the user's caption, falling back to the base text that names the owner.
		/// </summary>
		public override string ToString()
		{
			if(User != null)
				return User.Caption;
			return base.ToString();
		}
	}
}
