/*
 * Stores string-valued extra fields as a string-to-string dictionary and maps them to XML and to
 * binary serialization. Both forms name each entry "Value." followed by the key. Both readers take
 * the key as everything after the first dot and insert it with Add, so a duplicate key raises an
 * exception. The IRemotable members report a version and keep a read version.
 */
namespace Calculation.Database
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    /// <summary>
    /// Список доп. полей
    /// </summary>
    [Serializable]
    public class UserPropertiesList : Dictionary<string, string>, IXmlSerializable, ISerializable, IRemotable
    {
        /// <summary>
        /// Чтение (Version)
        /// </summary>
        byte readVersion = 0;

        #region Constructors
        public UserPropertiesList() { }
        #endregion

        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void ReadXml(XmlReader reader)
        {
            // An empty element means an empty list, and only that element is consumed from the reader.
            if (!reader.IsEmptyElement)
            {
                // вошли в привязку
                reader.ReadStartElement();
                // читаем значения
                while (reader.NodeType == XmlNodeType.Element)
                {
                    // Child elements not named Value.* are skipped, so unknown content does not
                    // stop the reading.
                    if (reader.LocalName.StartsWith("Value."))
                    {
                        int ind = reader.LocalName.IndexOf('.');
                        // Everything after the first dot is the key, so Value.Size.Width gives the
                        // key Size.Width.
                        string name = reader.LocalName.Substring(ind + 1);
                        string value = reader.ReadElementString();
                        // Add throws ArgumentException if the key is already in the list.
                        this.Add(name, value);
                    }
                    else
                        reader.Skip();
                }
                // Consumes the closing element, so the reader is left positioned after this list.
                if (reader.NodeType == XmlNodeType.EndElement)
                    reader.ReadEndElement();
            }
            else
                reader.Read();
        }

        public void WriteXml(XmlWriter writer)
        {
            foreach (var kvp in this)
            {
                // Each key becomes part of an element name, so it must be valid in an XML name.
                writer.WriteElementString("Value." + kvp.Key, kvp.Value);
            }
        }

        #endregion

        #region ISerializable Members

        protected UserPropertiesList(SerializationInfo info, StreamingContext context)
        {
            SetObjectData(info, context);
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // ListCount is written but never read back, because SetObjectData rebuilds the list
            // only from Value.* entries.
            info.AddValue("ListCount", this.Count);
            foreach (var kvp in this)
            {
                info.AddValue("Value." + kvp.Key, kvp.Value);
            }
        }

        public virtual void SetObjectData(SerializationInfo info, StreamingContext context)
        {
            SerializationInfoEnumerator enu = info.GetEnumerator();
            enu.Reset();
            while (enu.MoveNext())
            {
                string name = enu.Current.Name;
                if (name.StartsWith("Value."))
                {
                    int ind = name.IndexOf('.');
                    string nameValue = name.Substring(ind + 1);
                    // Convert.ToString turns a stored null into an empty string.
                    string value = Convert.ToString(enu.Current.Value);
                    this.Add(nameValue, value);
                }
            }
        }

        #endregion

        #region IRemotable Members

        public void Write(SerializationWriter writer)
        {
        }

        public void Read(SerializationReader reader)
        {
            throw new NotImplementedException();
        }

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
                // Only the low 8 bits are kept, so a value of 256 reads back as 0.
                readVersion = (byte)value;
            }
        }

        #endregion
    }
}
