/*
 * Keeps an ordered list of substitutes groups plus a dictionary keyed by ObjectId for fast lookup,
 * and stamps each group with the owning Row. Only this class's Add and Remove update the
 * dictionary. Methods inherited from List<T>, or reached through a List<T> reference, leave it as
 * it was. XML reading, runtime deserialization and SerializationReader reading all go through Add,
 * so every loaded group is indexed and receives the current Parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace Calculation.Database
{
    [Serializable]
    public class SubstitutesList : System.Collections.Generic.List<SubstitutesGroup>, IXmlSerializable, System.Runtime.Serialization.ISerializable, IRemotable
    {
        private Row parent;
        /// <summary>
        /// Maps ObjectId to group. If two groups share an id, the list holds both but the
        /// dictionary keeps only the one added last.
        /// </summary>
        Dictionary<Guid, SubstitutesGroup> items = new Dictionary<Guid, SubstitutesGroup>();

        public SubstitutesList()
        {
        }

        public SubstitutesGroup FindById(Guid id)
        {
            if (items.ContainsKey(id))
                return items[id];
            else
                return null;
        }

        /// <summary>
        /// Hides List.Add rather than overriding it, so it runs only when the call goes through a
        /// SubstitutesList reference. Row is set only when a Parent is already known.
        /// </summary>
        new public void Add(SubstitutesGroup sg)
        {
            if (Parent != null)
                sg.Row = Parent;
            base.Add(sg);
            items[sg.ObjectId] = sg;
        }

        new public void Remove(SubstitutesGroup sg)
        {
            // Removes the first group that equals sg (reference equality, since SubstitutesGroup
            // shows no Equals override), then drops the id key even if another listed group still
            // has that id.
            base.Remove(sg);
            if (items.ContainsKey(sg.ObjectId))
                items.Remove(sg.ObjectId);
        }

        [XmlIgnore]
        public Row Parent
        {
            get { return parent; }
            // A non-null Parent is pushed into every current group's Row. Setting null leaves the
            // existing Row values as they were.
            set { parent = value;
            if (parent != null)
            {
                foreach (SubstitutesGroup item in this)
                {
                    item.Row = Parent;
                }
            }
            }
        }

        public XmlSchema GetSchema()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Expects the reader to be on the list's own element. An empty element is skipped with a
        /// single Read. Otherwise each child named SubstitutesGroup is read from its attributes and
        /// added, and the reader moves past a child with ReadStartElement only when that child is
        /// empty.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            if (!reader.IsEmptyElement)
            {
                string name = reader.LocalName;
                reader.ReadStartElement();
                System.Type itemType = this.GetType();
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    reader.ReadEndElement();
                    return;
                }

                while (reader.Name == "SubstitutesGroup")
                {
                    bool bIsEmptyElement = reader.IsEmptyElement;
                    SubstitutesGroup row = (SubstitutesGroup)System.Activator.CreateInstance(typeof(SubstitutesGroup));
                    row.ReadXml(reader);
                    Add(row);

                    if (bIsEmptyElement)
                        reader.ReadStartElement();
                }

                // The closing tag is consumed only when it belongs to this list's element, matched
                // by the local name saved at the start.
                if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == name)
                    reader.ReadEndElement();
            }
            else
                reader.Read();
        }

        /// <summary>
        /// Writes one SubstitutesGroup element per item inside an element the caller has already
        /// opened; the list's own start and end tags are not written here.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            foreach (SubstitutesGroup row in this)
            {
                writer.WriteStartElement("SubstitutesGroup");
                row.WriteXml(writer);
                writer.WriteEndElement();
            }
        }

        protected SubstitutesList(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            SetObjectData(info, context);
        }

        /// <summary>
        /// Stores the count under ListCount and each item under Object0, Object1 and so on; for
        /// three items that gives ListCount=3 and keys Object0 to Object2, which SetObjectData
        /// reads back in index order.
        /// </summary>
        public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("ListCount", Count);
            for (int i = 0; i < Count; i++)
            {
                SubstitutesGroup item = this[i];
                info.AddValue("Object" + i.ToString(), item);
            }
        }

        public virtual void SetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            int ncount = info.GetInt32("ListCount");
            for (int i = 0; i < ncount; i++)
            {
                SubstitutesGroup item = info.GetValue("Object" + i.ToString(), typeof(SubstitutesGroup)) as SubstitutesGroup;
                Add(item);
            }
        }

        /// <summary>
        /// Writes the count first and then each group; Read expects exactly that order and creates
        /// a fresh group for each of the counted entries.
        /// </summary>
        public void Write(SerializationWriter writer)
        {
            writer.Write(this.Count);
            for (int i = 0; i < this.Count; i++)
            {
                SubstitutesGroup item = this[i];
                writer.WriteRemotableObject(item);
            }
        }

        public void Read(SerializationReader reader)
        {
            int ncount = reader.ReadInt32();
            for (int i = 0; i < ncount; i++)
            {
                SubstitutesGroup item = new SubstitutesGroup();
                reader.ReadObject(item);
                Add(item);
            }
        }

        /// <summary>
        /// Holds the version that the reader reports, narrowed to a byte.
        /// </summary>
        private byte readVersion = 0;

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
