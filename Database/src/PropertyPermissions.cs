/*
 * Holds the permission flags of one user or group for a property template: edit, manual edit and
 * view, each true by default. The user is kept as an id and resolved lazily by the User getter,
 * which searches the schema's user list and falls back to loading the user through the property's
 * chapter connector. The same flags and id are carried by XML attributes, by .NET ISerializable
 * and by the IRemotable binary writer, each with its own field order.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Xml;
using System.Runtime.Serialization;

using Calculation.Service;

namespace Calculation.Database
{
    public class PropertyPermissions : IXmlSerializable, ISerializable, IRemotable, ICloneable
    {

        User user;
        bool edit = true, manualEdit = true, view = true;
        /// <summary>
        /// Zero means no user is assigned, and no lookup is done for it.
        /// </summary>
        int userId = 0;
        PropertyTemplate property;
        /// <summary>
        /// Version of the incoming remotable data, set through IRemotable.ReadVersion; Read checks
        /// it to decide whether ManualEdit is present.
        /// </summary>
        byte readVersion = 0;



        public PropertyPermissions()
        { }

        public PropertyPermissions(PropertyTemplate prop, User user)
        {
            property = prop;
            User = user;
        }

        public PropertyPermissions(PropertyTemplate prop)
        {
            property = prop;
        }

        [DisplayName("Редактирование")]
        [Description("Редактирование объекта(ов)")]
        [Category("Объекты")]
        [TypeConverter(typeof(Calculation.Database.Service.PermissionConverter))]
        public bool Edit
        {
            get { return edit; }
            set { edit = value; }
        }

        [DisplayName("Ручное редактирование")]
        [Description("Ручное редактирование объекта(ов)")]
        [Category("Объекты")]
        [TypeConverter(typeof(Calculation.Database.Service.PermissionConverter))]
        public bool ManualEdit
        {
            get { return manualEdit; }
            set { manualEdit = value; }
        }

        [DisplayName("Просмотр")]
        [Description("Просмотр свойства")]
        [Category("Объекты")]
        [TypeConverter(typeof(Calculation.Database.Service.PermissionConverter))]
        public bool View
        {
            get { return view; }
            set { view = value; }
        }

        [Browsable(false)]
        public int UserId
        {
            get { return userId; }
            set { userId = value; }
        }

        [DisplayName("Пользователь")]
        [Description("Пользователь или группа на которую распространяются разрешения")]
        [Category("Пользователь")]
        [TypeConverter(typeof(Calculation.Database.Service.PermissionUserConverter))]
        [Editor("Calculation.Controls.Converters.PermissionUserEditor, Controls, Version=4.12.0.0, Culture=neutral, PublicKeyToken=null", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public User User
        {
            get
            {
                // The lookup runs only when nothing is cached and an id is set, and the result is
                // kept in user so later reads skip it. The connector fallback needs Property and
                // its Chapter to be set, and after loading a user it refreshes the schema's user
                // list.
                if (user == null && userId != 0)
                {
                    if (DataSchema.Instance == null)
                        return null;

                    user = DataSchema.Instance.AllUsers.FindById(UserId) as User;

                    if (user == null)
                    {
                        user = Property.Chapter.Connector.LoadUser(userId, "");
                        DataSchema.Instance.UpdateAllUsers();
                    }
                }

                return user;
            }
            set
            {
                // Keeps userId in step with the assigned user and resets it to 0 for null.
                user = value;
                if (user != null)
                    userId = user.Id;
                else
                    userId = 0;
            }
        }

        public PropertyTemplate Property
        {
            get { return property; }
            set { property = value; }
        }

        internal User GetUser()
        {
            if (User != null)
                return User;

            // With no user assigned, the connector's current user is returned, which also needs
            // Property to be set.
            return Property.Chapter.Connector.CurrentUser;
        }

        public override string ToString()
        {
            if (User != null)
                return User.Caption;

            // Placeholder text saying that no user is selected.
            return "Пользователь не выбран";
        }

        #region IXmlSerializable Members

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

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public virtual void ReadAttributes(XmlReader reader)
        {
            // Edit and UserId are required, because a missing attribute makes bool.Parse or
            // int.Parse throw. View and ManualEdit are optional and keep their current values when
            // absent, which are true on a fresh instance.
            Edit = bool.Parse(reader.GetAttribute("Edit"));
            if (reader.GetAttribute("View") != null)
                View = bool.Parse(reader.GetAttribute("View"));
            if (reader.GetAttribute("ManualEdit") != null)
                ManualEdit = bool.Parse(reader.GetAttribute("ManualEdit"));

            UserId = int.Parse(reader.GetAttribute("UserId"));
        }

        public virtual void ReadElements(XmlReader reader)
        {
        }

        public virtual void ReadElement(XmlReader reader)
        {

        }

        public virtual void WriteAttributes(XmlWriter writer)
        {
            // Flags are written with bool.ToString, giving True or False, which bool.Parse reads
            // back.
            writer.WriteAttributeString("Edit", edit.ToString());
            writer.WriteAttributeString("ManualEdit", manualEdit.ToString());
            writer.WriteAttributeString("View", view.ToString());
            writer.WriteAttributeString("UserId", UserId.ToString());
        }

        public virtual void WriteElements(XmlWriter writer)
        {
        }

        #endregion


        #region ISerializable Members
        protected PropertyPermissions(SerializationInfo info, StreamingContext context)
        {
            SetObjectData(info, context);
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The keys must match those in SetObjectData, but the order of the AddValue calls does
            // not matter here.
            info.AddValue("View", view);
            info.AddValue("Edit", edit);
            info.AddValue("ManualEdit", manualEdit);
            info.AddValue("UserId", UserId);
        }

        public virtual void SetObjectData(SerializationInfo info, StreamingContext context)
        {
            View = info.GetBoolean("View");
            Edit = info.GetBoolean("Edit");
            ManualEdit = info.GetBoolean("ManualEdit");
            UserId = info.GetInt32("UserId");
        }
        #endregion

        #region IRemotable Members

        public virtual void Write(SerializationWriter writer)
        {
            // The field order is Edit, View, UserId, then ManualEdit, and Read must follow it.
            writer.Write(edit);
            writer.Write(view);
            writer.Write(UserId);
            writer.Write(manualEdit);

        }

        public virtual void Read(SerializationReader reader)
        {
            Edit = reader.ReadBoolean();
            View = reader.ReadBoolean();
            UserId = reader.ReadInt32();
            // Streams with ReadVersion 1 or lower carry no ManualEdit, so it keeps its current
            // value, which is true on a fresh instance.
            if (readVersion > 1)
            {
                ManualEdit = reader.ReadBoolean();
            }
        }

        int IRemotable.Version
        {
            // Version 2 marks streams that include ManualEdit, which matches the check in Read.
            get { return 2; }
        }

        int IRemotable.ReadVersion
        {
            get
            {
                return readVersion;
            }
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

        public virtual PropertyPermissions Clone()
        {
            // Creates an instance of the runtime type, so subclasses clone as themselves, and
            // copies the flags and the user id. The cached user and Property are not copied, so
            // the clone resolves its user from the id on its first read of User.
            PropertyPermissions perm = GetType().NewInstance() as PropertyPermissions;
            perm.edit = edit;
            perm.manualEdit = manualEdit;
            perm.view = view;
            perm.UserId = userId;
            return perm;
        }

        #endregion
    }
}
