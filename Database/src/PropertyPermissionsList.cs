/*
 * Keeps the permissions of one property template and ties each entry back to that template through
 * Parent. Add (when Parent is set), the Parent setter, Read and IChangeableList.OnChanged set an
 * entry's Property, which PropertyPermissions needs to load users through the chapter connector.
 * The contents move as Permission XML elements, as numbered ISerializable entries, or as a count
 * followed by remotable objects, and GetObject and SetObject wrap the remotable form as a byte
 * array.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.Runtime.Serialization;

using Calculation.Interfaces;

namespace Calculation.Database
{
    [Serializable]
    public class PropertyPermissionsList : List<PropertyPermissions>, IXmlSerializable, IChangeableList, ISerializable, IRemotable
    {

        PropertyTemplate parent;
        byte readVersion = 0;

        public PropertyPermissionsList(PropertyTemplate parent)
        {
            Parent = parent;
        }

        public PropertyPermissionsList()
        {
            Parent = parent;
        }

        /// <summary>
        /// Returns the first entry with the id, or null, and id 0 finds an entry with no user
        /// assigned.
        /// </summary>
        public PropertyPermissions FindPermissionsByUserId(int id)
        {
            foreach (PropertyPermissions perm in this)
                if (perm.UserId == id)
                    return perm;

            return null;
        }

        public new bool Remove(PropertyPermissions permission)
        {
            return base.Remove(permission);
        }

        /// <summary>
        /// This hides List.Add, so it runs only when called through this type. Items added through
        /// a List&lt;PropertyPermissions&gt; reference, AddRange or Insert keep their old Property
        /// until Parent is set again or OnChanged runs.
        /// </summary>
        public new void Add(PropertyPermissions permission)
        {
            if (Parent != null)
            {
                permission.Property = Parent;
            }
            base.Add(permission);
        }

        public virtual byte[] GetObject()
        {
            // An empty list gives null instead of a byte array, and SetObject turns null back into
            // an empty list.
            if (Count == 0)
                return null;

            SerializationWriter writer = SerializationWriter.GetWriter(100);
            writer.WriteRemotableObject(this);
            return writer.GetStream();
        }

        public static PropertyPermissionsList SetObject(byte[] obj)
        {
            PropertyPermissionsList list = new PropertyPermissionsList();
            // Null or empty input yields an empty list with no Parent.
            if (obj != null && obj.Length != 0)
            {
                SerializationReader reader = SerializationReader.GetReader(obj);
                reader.ReadObject(list);
            }

            return list;
        }

        [XmlIgnore]
        public virtual PropertyTemplate Parent
        {
            get { return parent; }
            set
            {
                parent = value;

                // Reassigning Parent moves every current entry to the new template.
                for (int i = 0; i < Count; i++)
                {
                    this[i].Property = value;
                }

            }
        }

        #region IXmlSerializable Members

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Reads consecutive "Permission" elements after the root; an empty root element is
        /// consumed.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            if (!reader.IsEmptyElement)
            {
                string rootEl = reader.LocalName;
                //Skip root element
                reader.ReadStartElement();

                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    reader.ReadEndElement();
                    return;
                }

                // Each entry reads only its attributes, so for a self-closing Permission element
                // the loop calls ReadStartElement itself to move on to the next node.
                while (reader.Name == "Permission")
                {
                    bool isEmpty = reader.IsEmptyElement;
                    PropertyPermissions perm = new PropertyPermissions(Parent);
                    perm.ReadXml(reader);
                    Add(perm);
                    if (isEmpty)
                        reader.ReadStartElement();
                }
                // Closes the root only if the reader stopped on its end tag.
                if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == rootEl)
                    reader.ReadEndElement();
            }
            else
            {
                reader.Read();
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            foreach (PropertyPermissions perm in this)
            {
                // Each element uses the full name of the entry's runtime type as its namespace,
                // while ReadXml matches on the element name only and always creates a base
                // PropertyPermissions.
                writer.WriteStartElement("Permission", perm.GetType().FullName);
                perm.WriteXml(writer);
                writer.WriteEndElement();
            }
        }

        #endregion



        #region ISerializable Members

        protected PropertyPermissionsList(SerializationInfo info, StreamingContext context)
        {
            SetObjectData(info, context);
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Entries are stored under Permission0, Permission1 and so on after ListCount, and
            // SetObjectData reads them back in the same pattern.
            info.AddValue("ListCount", Count);
            for (int i = 0; i < Count; i++)
            {
                PropertyPermissions perm = this[i];
                info.AddValue("Permission" + i, perm);
            }
        }

        public virtual void SetObjectData(SerializationInfo info, StreamingContext context)
        {
            int permCount = info.GetInt32("ListCount");
            for (int i = 0; i < permCount; i++)
            {
                PropertyPermissions perm = info.GetValue("Permission" + i, typeof(PropertyPermissions)) as PropertyPermissions;
                perm.Property = Parent;
                Add(perm);
            }
        }
        #endregion

        #region IRemotable Members

        public void Write(SerializationWriter writer)
        {
            // The count comes first so Read knows how many remotable objects follow.
            writer.Write(Count);
            for (int i = 0; i < Count; i++)
            {
                PropertyPermissions perm = this[i];
                writer.WriteRemotableObject(perm);
            }
        }

        public void Read(SerializationReader reader)
        {
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                PropertyPermissions perm = new PropertyPermissions();
                // Property is set before ReadObject, so the entry is already tied to the template
                // while its fields are read.
                perm.Property = Parent;
                reader.ReadObject(perm);
                Add(perm);
            }
        }

        #endregion

        void IChangeableList.OnChanged()
        {
            // Reattaches every entry to the stored parent, which covers entries that bypassed the
            // new Add.
            for (int i = 0; i < Count; i++)
            {
                this[i].Property = parent;
            }
        }

        int IRemotable.Version
        {
            // This list's own format has version 1, and readVersion is stored but Read does not
            // check it.
            get { return 1; }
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
    }
}
