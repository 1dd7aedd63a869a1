/*
 * Holds one substitutes group: an object id, two link ids, a caption and the Row it belongs to,
 * and moves the id, links and caption through three serialization paths. XML uses attributes,
 * leaving out empty links on write and leaving those fields untouched on read. The runtime
 * ISerializable path and the SerializationWriter/Reader path both carry all four values in one
 * fixed order. Row is never serialized or cloned, so a group that is read back or copied has no
 * Row until a SubstitutesList assigns one.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace Calculation.Database
{
	[Serializable]
	public class SubstitutesGroup :IXmlSerializable,ICloneable, System.Runtime.Serialization.ISerializable, IRemotable
	{
        /// <summary>
        /// Filled in by SubstitutesList when the group is added or when the list's Parent changes;
        /// no serialized form or clone carries it.
        /// </summary>
        public Row Row;
		public Guid ObjectId;
		public Guid ActiveLink;
		public Guid MainLink;

        private string caption = "Группа заменителей";
        [System.ComponentModel.DisplayName("Заголовок")]
        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }

		public SubstitutesGroup(Guid objectId,Guid activeLink)
		{
			ObjectId = objectId;
			ActiveLink = activeLink;
		}

		public SubstitutesGroup()
		{
		}

		public XmlSchema GetSchema()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		/// <summary>
		/// ObjectId is required, because a missing attribute passes null to the Guid constructor,
		/// which throws. Caption is taken straight from the attribute, so it becomes null when the
		/// attribute is absent and replaces the default text. The reader is not moved here; the
		/// caller steps past the element.
		/// </summary>
		public void ReadXml(XmlReader reader)
		{
			string o = reader.GetAttribute("ObjectId");
			ObjectId = new Guid(o);
			o = reader.GetAttribute("ActiveLink");
            if (o != null)
    			ActiveLink = new Guid(o);
			o = reader.GetAttribute("MainLink");
            if (o != null)
                MainLink = new Guid(o);
            Caption = reader.GetAttribute("Caption");
		}

		public void WriteXml(XmlWriter writer)
		{
			writer.WriteAttributeString("ObjectId",ObjectId.ToString());
            // Empty links are left out, so ReadXml leaves those fields at their current value,
            // which is Guid.Empty on a new instance.
            if (ActiveLink != Guid.Empty)
    			writer.WriteAttributeString("ActiveLink",ActiveLink.ToString());
            if (MainLink != Guid.Empty)
                writer.WriteAttributeString("MainLink", MainLink.ToString());
            writer.WriteAttributeString("Caption", Caption);
		}

        protected SubstitutesGroup(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            SetObjectData(info, context);
        }

        public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("ObjectId", this.ObjectId);
            info.AddValue("ActiveLink", this.ActiveLink);
            info.AddValue("MainLink", this.MainLink);
            info.AddValue("Caption", this.Caption);
        }

        public virtual void SetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            this.ObjectId = (Guid)info.GetValue("ObjectId", typeof(Guid));
            this.ActiveLink = (Guid)info.GetValue("ActiveLink", typeof(Guid));
            this.MainLink = (Guid)info.GetValue("MainLink", typeof(Guid));
            this.Caption = info.GetString("Caption");
        }

        /// <summary>
        /// Read must use the same order as this method: ObjectId, ActiveLink, MainLink, Caption.
        /// </summary>
        public void Write(SerializationWriter writer)
        {
            writer.Write(ObjectId);
            writer.Write(ActiveLink);
            writer.Write(MainLink);
            writer.Write(Caption);
        }

        public void Read(SerializationReader reader)
        {
            ObjectId = reader.ReadGuid();
            ActiveLink = reader.ReadGuid();
            MainLink = reader.ReadGuid();
            Caption = reader.ReadString();
        }

        public object Clone()
        {
            SubstitutesGroup result = new SubstitutesGroup(ObjectId, ActiveLink);
            result.Caption = Caption;
            result.MainLink = MainLink;
            return result;
        }

        /// <summary>
        /// Holds the version that the reader reports, narrowed to a byte, so a value of 256 would
        /// be stored as 0.
        /// </summary>
        private byte readVersion = 0;

        /// <summary>
        /// Reports version 1 for every instance.
        /// </summary>
        int IRemotable.Version
        {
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
