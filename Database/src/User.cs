/*
 * User models a user or user group stored in the "Users" table, with a key/value property cache
 * that writes through to IUserPropertiesService. It keeps two password fields: the text typed into
 * VisualPassword and the stored form in password. Save writes the user through Connector.SaveUser,
 * then renames the linked Row from a "Users" chapter (UserObject), which is found or created on
 * demand. Data moves through three paths: XML attributes and elements, a binary
 * SerializationWriter/Reader stream, and a byte blob for the property list. Group and UserObject
 * are looked up lazily and cached in fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using Service;
using System.Windows.Forms;
using Calculation;
using Calculation.Interfaces;
using System.Drawing.Design;
using System.Xml;
using Calculation.Database.Service;
using Microsoft.CSharp.RuntimeBinder;

namespace Calculation.Database
{
	[Serializable]
    public partial class User : DBObject , IType
    {
        public User ()
        {
        }

        /// <summary>
        /// Local property cache: GetProperty checks it before asking the service, SetProperty
        /// writes to it and to the service, and Read and LoadProperties replace it wholesale.
        /// </summary>
        UserPropertiesList properties = new UserPropertiesList();
        private Permissions permission;
        private UsersGroup usersGroup;
        private Row row;

        [Browsable(false)]
        UserPropertiesList Properties
        {
            get {
                return properties;
            }
            set {
                properties = value;
            }
        }
        /// <summary>
        /// The cache is updated before the service call, so later GetProperty calls for this name
        /// are answered locally.
        /// </summary>
        public void SetProperty(string name, string value) {
            Properties[name] = value;
            var userPropertiesService = Connector.GetService<IUserPropertiesService>();
            userPropertiesService.SetProperty(Id,name, value);
        }
        /// <summary>
        /// Always asks the service and ignores the local cache, so entries that exist only in the
        /// cache (for example from Read or LoadProperties) are returned only if the service also
        /// holds them.
        /// </summary>
        public Dictionary<string, string> GetProperties() {
            var userPropertiesService = Connector.GetService<IUserPropertiesService>();
            return userPropertiesService.GetProperties(Id);
        }
        /// <summary>
        /// A cache hit wins; on a miss the service value is returned but not stored, so each miss
        /// for the same name queries the service again.
        /// </summary>
        public string GetProperty(string name) {
            if (Properties.ContainsKey(name))
                return Properties[name];
            var userPropertiesService = Connector.GetService<IUserPropertiesService>();
            return userPropertiesService.GetProperty(Id, name);
        }
        /// <summary>
        /// Starts at -1; the partId override just reads and writes this field.
        /// </summary>
        protected int _partId=-1;
        protected override int partId
        {
            get
            {
                return _partId;
            }
            set
            {
                _partId = value;
            }
        }
        public override string TableName
        {
            get { return "Users"; }
        }
        /// <summary>
        /// 0 means no group; the Group getter only looks a group up when this is greater than 0.
        /// </summary>
        int groupId=0;
		[Browsable(false)]
		public int GroupId
        {
            get
            {
                return groupId;
            }
            set
            {
                // Returning early on an equal value keeps IsChanged untouched, e.g. when the Group
                // setter reassigns the same group.
                if (groupId == value)
                    return;
				groupId = value;
                IsChanged=true;
            }
        }
		bool active=false;
        [Browsable(false)]
		public bool Active
        {
            get
            {
                return active;
            }
            set
            {
				// Unlike GroupId and UserCaption, changing Active does not set IsChanged.
				active = value;
			}
        }
        string caption = "";
		[DisplayName("Имя")]
		[Description("Имя пользователя")]
		[Category("Разное")]
        public virtual string UserCaption
        {
            get
            {
                return caption;
            }
            set
            {
                caption = value;
                IsChanged=true;
            }
        }
        /// <summary>
        /// Editing rights come from the current logged-in user's permissions, not from this
        /// object's own Permission.
        /// </summary>
        public override bool CanModify()
        {
            return User.CurrentUser.Permission.UsersEdit;
        }
        [DisplayName("Разрешения")]
		[Description("Разрешения пользователя( группы пользователей)")]
		[Category("Разное")]
        [TypeConverter(typeof(ExpandConverter))]
        [Browsable(true)]    
        public override Permissions Permission
        {
            get
            {
                // Created on first read and owned by this user; ReadElement and Read replace it
                // with a fresh instance before filling it.
                if (permission == null)
                    permission = new Permissions(this);
                return permission;
            }            
        }
        /// <summary>
        /// The given instance is kept by reference and re-pointed to this user as its parent.
        /// </summary>
        public void AssignPermission(Permissions permission)
        {
            this.permission = permission;
            this.permission.ParentObject=this;
        }
        /// <summary>
        /// vPassword is what the editor shows, password holds the stored form, and vPasswordSet
        /// records that vPassword was typed through VisualPassword rather than loaded.
        /// </summary>
        string vPassword = "";
        bool vPasswordSet = false;
        string password = "";

        [DisplayName("Пароль")]
        [Description("Пароль пользователя")]
        [Category("Разное")]
        public virtual string VisualPassword
        {
            get
            {
                return vPassword;
            }
            set
            {
                // Typing a password keeps the plain text for display, stores the MD5Crypt result,
                // and sets vPasswordSet so Save also writes the "User.Password" property.
                IsChanged = true;
                password = Calculation.Database.Password.MD5Crypt(value);
                vPassword=value;
                vPasswordSet = true;
            }
        }
        [DebugProperty]
        [DisplayName("Пароль1")]
        [Description("Пароль пользователя")]
        [Category("Разное")]
        public virtual string DebugPassword
        {
            get
            {
                // Goes through GetProperty, so it returns the cached or service-held value that
                // Save wrote, not the field.
                return GetProperty("User.Password");
            }
        }
        [Browsable(false)]
        public virtual string Password
        {
            get
            {
                return password;
            }
            set
            {
                // Used when loading (ReadAttributes, Read): the value is taken as already stored,
                // vPasswordSet is cleared, and the display shows "***" for non-blank values or ""
                // otherwise, so loading never puts the stored value into VisualPassword.
                password=value;
                vPasswordSet = false;
                if (!String.IsNullOrWhiteSpace(password))
                {
                    vPassword = "***";
                }
                else
                    vPassword = "";
            }
        }
		[DisplayName("Группа")]
		[Description("Группа пользователей")]
		[Category("Разное")]
		[Editor("Calculation.Controls.Converters.UserGroupEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", typeof(UITypeEditor))]
		public virtual UsersGroup Group {
			get {
				// Looks in DataSchema.Instance.AllUsers; on a miss it refreshes the list once with
				// UpdateAllUsers and retries. If still not found the field stays null and the next
				// read repeats the lookup and refresh.
				if(usersGroup==null && AutoLoad && groupId > 0)
				{
					if (DataSchema.Instance != null)
						usersGroup = DataSchema.Instance.AllUsers.FindById(groupId) as UsersGroup;
					if (usersGroup == null)
					{

						if (DataSchema.Instance != null)
							DataSchema.Instance.UpdateAllUsers();
						if (DataSchema.Instance != null)
							usersGroup = DataSchema.Instance.AllUsers.FindById(groupId) as UsersGroup;
					}
				}
				return usersGroup;
			}
			set {
				
				// Keeps GroupId in step with the group: its Id, or 0 for null; the GroupId setter
				// only marks a change when the number differs.
				usersGroup=value;
				if(usersGroup!=null)
					GroupId = usersGroup.Id;
				else
					GroupId = 0;
			}
		}
        [Browsable(false)]
        public static User CurrentUser
        {
            get
            {
                // Null when there is no DatabaseHelper.Connector.
                if (DatabaseHelper.Connector != null)
                    return DatabaseHelper.Connector.CurrentUser;
                return null;
            }
        }
        [Browsable(false)]
        public bool IsAdmin
        {
            get
            {
				// True for caption "Admin" or for membership in a group captioned
				// "Администраторы"; reading Group here can trigger its lazy lookup.
				return this.UserCaption == "Admin" || (this.Group != null && this.Group.UserCaption == "Администраторы");
            }
        }
        public override bool Save(bool force = false)
        {

            Connector.SaveUser(this);
            // The change flag is cleared right after the user itself is written, before the linked
            // rows are touched.
            ResetChanged();
            // Reading UserObject can find or create the row. The row gets ToString() while other
            // objects with a "UserName" property template get UserCaption: for caption "Admin" the
            // row becomes "Система" and the other objects "Admin".
            if (UserObject != null && ((dynamic)UserObject).UserName != ToString())
            {
                ((dynamic)UserObject).UserName = ToString();
                UserObject.Save();

                var helper = new ReplaceObjectHelper();
                var properties_objects = helper.GetPropertiesObjects(UserObject);
                foreach (IElementWithProperties po in properties_objects)
                {
                    if (po.PropertiesTemplates["UserName"] != null)
                    {
                        ((dynamic)po).UserName = UserCaption;

                        (po as global::Calculation.Database.DBObject).Save();
                    }
                }
            }
            // Only a password typed through VisualPassword with non-empty text is sent; the
            // MD5Crypt form is what gets stored, and passwords set through Password are not
            // re-sent.
            if (vPasswordSet && vPassword != String.Empty)
                SetProperty("User.Password", password);
            return true;
        }

        /// <summary>
        /// The display name doubles as the UserName key that UserObject and CreateUserObject match
        /// rows on.
        /// </summary>
        public override string ToString()
        {
			string res = UserCaption;
			if (UserCaption == "Admin")
				res = "Система";
			return res;
        }

        [Browsable(false)]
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
        /// <summary>
        /// Rebuilds the cache from a blob made by SaveProperties; the service is not called.
        /// </summary>
        public void LoadProperties(byte[] serializedObj)
        {
            IxsafenStream stream = new IxsafenStream(serializedObj);
            properties = (UserPropertiesList)SerializeHelper.Load(stream, typeof(UserPropertiesList));
        }

        #region IXmlSerializable Members

        /// <summary>
        /// Boolean.Parse and int.Parse throw when the Active or GroupId attribute is absent. The
        /// GroupId and UserCaption setters mark the object changed while loading.
        /// </summary>
        public override void ReadAttributes(System.Xml.XmlReader reader)
        {
            Active = Boolean.Parse(reader.GetAttribute("Active"));
            GroupId = int.Parse(reader.GetAttribute("GroupId"));
            Password = reader.GetAttribute("Password");
            UserCaption = reader.GetAttribute("Caption");
            base.ReadAttributes(reader);
        }

        /// <summary>
        /// Attribute names must match those read in ReadAttributes; Password is written in its
        /// stored form.
        /// </summary>
        public override void WriteAttributes(System.Xml.XmlWriter writer)
        {
            writer.WriteAttributeString("Active", Active.ToString());
            writer.WriteAttributeString("GroupId", GroupId.ToString());
            writer.WriteAttributeString("Password", Password);
            writer.WriteAttributeString("Caption", UserCaption);
            base.WriteAttributes(writer);
        }

        public override void WriteElements(XmlWriter writer)
        {
            writer.WriteStartElement("Permission");
            Permission.WriteXml(writer);
            writer.WriteEndElement();
            base.WriteElements(writer);
        }

        public override void ReadElement(XmlReader reader)
        {
            switch (reader.LocalName)
            {
                case "Permission":
                    // A fresh Permissions owned by this user receives the nested XML; any other
                    // element goes to the base class.
                    permission = new Permissions(this);
                    Permission.ReadXml(reader);
                    break;
                default:
                    base.ReadElement(reader);
                    break;
            }
        }
        #endregion
        #region ISerializable Members
        /// <summary>
        /// User adds nothing of its own to SerializationInfo; both directions only defer to the
        /// base class.
        /// </summary>
        protected User(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
        public override void SetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.SetObjectData(info, context);
        }
        #endregion
        #region IRemotableObject Members
        /// <summary>
        /// Order is Active, GroupId, Password, UserCaption, Permission, Properties, then base; Read
        /// consumes the same order, so any change here needs the matching change there.
        /// </summary>
        public override void Write(SerializationWriter writer)
        {
            writer.Write(Active);
            writer.Write(GroupId);
            writer.Write(Password);
            writer.Write(UserCaption);
            writer.WriteRemotableObject(Permission);
            writer.Write<string, string>(Properties);
            base.Write(writer);
        }

        public override void Read(SerializationReader reader)
        {
            Active = reader.ReadBoolean();
            GroupId = reader.ReadInt32();
            Password = reader.ReadString();
            UserCaption = reader.ReadString();
            // Permission and Properties are rebuilt as new instances rather than merged into
            // existing ones.
            permission = new Permissions(this);
            reader.ReadObject(permission);
            Properties = new UserPropertiesList();
            reader.ReadDictionary<string, string>(Properties);
            base.Read(reader);
        }
        #endregion

        #region IUniquedObject Members
        /// <summary>
        /// Same value as TableName.
        /// </summary>
        public override string IDCounter
        {
            get
            {
                return "Users";
            }
        }
        #endregion

        public byte[] SaveProperties()
        {
            var stream = new IxsafenStream();
            SerializeHelper.Save(stream, Properties);
            // The stream is rewound to 0 and copied whole; the int cast limits the blob to
            // int.MaxValue bytes.
            var res = new byte[stream.Length];
            stream.Position = 0;
            stream.Read(res, 0, (int)stream.Length);
            return res;
        }

        public Row CreateUserObject()
        {
            var UName = ToString();
            // Returns null when there is no active part or it has no "Users" chapter; otherwise
            // the new row is keyed by ToString() and Id.
            if (Calculation.Database.Part.ActivePart == null)
                return null;
            var user_part=Calculation.Database.Part.ActivePart.FindChapter("Users") as ChapterElement;
            if (user_part == null)
                return null;
            var object_row=user_part.CreateObject() as Row;
            ((dynamic)object_row).UserName = UName;
			((dynamic)object_row).UserNameId = Id;
            // Only plain users in the production part get a Name, taken from the first matching
            // Master row, else Worker, else the user name itself; groups and other parts leave
            // Name unset.
            if (!(this is UsersGroup))
            {
                //этап производство
                if (Calculation.Database.Part.ActivePart.Id == SystemConsts.ProizvodstvoPart)
                {
                    // A part that lacks the chapter is not queried: a query on an unknown chapter drops its
                    // conditions and cannot be run.
                    var part = Calculation.Database.Part.ActivePart;
                    var t = part.FindChapter("Master") == null ? null : Query.CreateNormal("SELECT * FROM Master WHERE UserName = ?", UName).LoadRows().First;
                    if (t != null)
                        ((dynamic)object_row).Name = ((dynamic)t).Name;
                    else
                    {
                        var t2 = part.FindChapter("Worker") == null ? null : Query.CreateNormal("SELECT * FROM Worker WHERE UserName = ?", UName).LoadRows().First;
                        if (t2 != null)
                            ((dynamic)object_row).Name = ((dynamic)t2).Name;
                        else
                            ((dynamic)object_row).Name = UName;
                    }
                }
            }
            // The row is saved before it is returned, so UserObject caches a persisted row.
            object_row.Save();
            return object_row;
        }

        public Row UserObject
        {
            get
            {
                
                // New users and groups have no linked row.
                if (IsNew)
                    return null;
                if (this is UsersGroup)
                    return null;              
                if (userObject == null)
                {
					var UName = ToString();
					// Parts are searched in order and the first match wins: first by UserName,
					// then by UserNameId; a row found by Id under an old name is renamed and
					// saved.
					foreach (Part part in DataSchema.Instance.Parts)
					{
						var objects_chapter = part.FindChapter("Users") as ChapterElement;
						if(objects_chapter!=null)
						{
							userObject = objects_chapter.GetLastRow(new string[] { "UserName" }, new object[] { UName }, IxsafenDateTime.MaxTime) as Row;
							if (userObject == null)
							{
								userObject = objects_chapter.GetLastRow(new string[] { "UserNameId" }, new object[] { Id }, IxsafenDateTime.MaxTime) as Row;
								if (userObject != null)
								{
									if (((dynamic)userObject).UserName != UName)
									{
										((dynamic)userObject).UserName = UName;
										userObject.Save();
									}
								}
							}
							if (userObject != null)
								break;
						}
						
					}
					
                }
                // When no part has a row one is created; if creation returns null nothing is
                // cached and the next read searches again.
                if (userObject == null)
                    userObject = CreateUserObject();
                return userObject;
            }
        }

        /// <summary>
        /// Cache for UserObject; once found it is reused for the life of this object.
        /// </summary>
        Row userObject = null;
        /// <summary>
        /// Plain storage for the row field, separate from UserObject.
        /// </summary>
        public Row Row { get => row; set => row = value; }
    }
}
