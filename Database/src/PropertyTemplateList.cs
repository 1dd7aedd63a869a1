/*
 * Keeps an ordered list of PropertyTemplate with two name indexes. dict maps a name to its
 * template, and dict1 maps a name to its list position, which PropertyList uses to place values. A
 * template without a name is indexed under its parentName. Add and AddRange pass the list's
 * chapter and link template on to each template. In a top-level list they also collect templates
 * that need calculation into a nested CalculatableProperties list, which itself has no nested
 * list. The Chapter and LinkTemplate setters add index entries that are still missing, and the
 * XML, ISerializable and SerializationWriter reads all rebuild through Add.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Runtime.Serialization;
using System.ComponentModel;
using Calculation.Database.Service;

namespace Calculation.Database
{
    [Serializable]
    public class PropertyTemplateList :  List<PropertyTemplate>, IXmlSerializable,  ISerializable,  IRemotable
    {
        [Browsable(false)]
        public BaseChapter Chapter
        {
            get
            {
                return chapter;
            }
            set
            {
                // Assigns the chapter to every template and adds index entries only for names not
                // yet present, so existing entries keep their recorded positions.
                chapter = value;
                if (chapter != null)
                {
                    for(int i=0;i< this.Count;i++)
                    {
                        var pt = this[i];
                        pt.Chapter = chapter;
                        string name = pt.Name;
                        if (name != null && !dict.ContainsKey(name))
                            dict.Add(name, pt);
                        if (name != null && !dict1.ContainsKey(name))
                            dict1.Add(name, i);
                    }
                }
            }
        }
        #region Constructors
        public PropertyTemplateList()
        {
            Init();
        }

        /// <summary>
        /// Passing false builds the nested calculatable list without a nested list of its own,
        /// which stops the recursion.
        /// </summary>
        private PropertyTemplateList(bool calcPropertiesList)
        {
            this.calcPropertiesList = calcPropertiesList;
            Init();
        }

        private void Init()
        {
            // The field initializer sets calcPropertiesList to true before any constructor body
            // runs, so the public constructors create a nested list; only the private constructor
            // can turn that off first.
            if (calcPropertiesList)
            {
                calculatableProperties = new PropertyTemplateList(false);
            }
        }

        /// <summary>
        /// Declared with new rather than override, like Add, Remove and the indexers, so calls
        /// through a List&lt;PropertyTemplate&gt; reference skip all indexing. This method fills
        /// dict but not dict1 and sets no Index, so IndexOfPropertyTemplate returns -1 for these
        /// names until a Chapter or LinkTemplate setter records their positions.
        /// </summary>
        public void AddRange(IEnumerable<PropertyTemplate> collection)
        {
            foreach (PropertyTemplate pt in collection)
            {
                AddCalculatable(pt);
                if (pt.name != null && pt.name != string.Empty)
                {
                    dict[pt.name] = pt;
                }
                else
                {
                    if (pt.parentName != null && pt.parentName != string.Empty)
                        dict[pt.parentName] = pt;
                }
                if (chapter != null) pt.Chapter = chapter;
                if (lt != null) pt.LinkTemplate = lt;
            }
            base.AddRange(collection);
        }
        public void Add(PropertyTemplate pt)
        {
            AddCalculatable(pt);
            if (pt.name != null && pt.name != string.Empty)
            {
                dict[pt.name] = pt;
                // Count is read before base.Add, so it equals the new item's index. With 2
                // templates present, the new one is recorded at 2 and gets Index 2. A duplicate
                // name overwrites both maps with the later template.
                dict1[pt.name] = Count;
            }
            else
            {
                if (pt.parentName != null && pt.parentName != string.Empty)
                {
                    dict[pt.parentName] = pt;
                    dict1[pt.parentName] = Count;
                }
            }
            if (chapter != null) pt.Chapter = chapter;
            if (lt != null) pt.LinkTemplate = lt;

            base.Add(pt);
            // Index is a byte, so positions above 255 wrap around.
            pt.Index = (byte)(Count - 1);
        }

        /// <summary>
        /// Drops the name or parentName entries, the nested calculatable entry and the list item.
        /// </summary>
        public void Remove(PropertyTemplate pt)
        {
            if (pt.Name != null)
            {
                dict.Remove(pt.Name);
                dict1.Remove(pt.Name);
            }
            if (string.IsNullOrEmpty(pt.name) && !string.IsNullOrEmpty(pt.parentName))
            {
                dict.Remove(pt.parentName);
                dict1.Remove(pt.parentName);
            }
            if (calculatableProperties != null) calculatableProperties.Remove(pt);
            base.Remove(pt);
        }
        public PropertyTemplateList(int capacity)
            : base(capacity)
        {
            Init();
        }
        #endregion
        #region Private fields

        private LinkTemplate lt;
        private bool calcPropertiesList = true;
        private PropertyTemplateList calculatableProperties = null;
        private void AddCalculatable(PropertyTemplate pt)
        {
            // A template is collected when it is both Calculated and CalculateValue, and it is
            // either not AutoCalculate or is of type Link or ProductLink. An AutoCalculate Double,
            // for example, is left out. In the nested list this check does nothing, because its
            // own calculatableProperties is null.
            if (calculatableProperties != null)
                if (pt.Calculated && pt.CalculateValue)
                {
                    if (!(pt.AutoCalculate && pt.Type != PropertyType.Link) || 
                        pt.Type == PropertyType.ProductLink)
                    {
                        calculatableProperties.Add(pt);
                    }
                }
        }
        #endregion
        #region Accessors
        public PropertyTemplate this[int index]
        {
            get
            {
                return base[index];
            }
            set
            {
                base[index] = value;
            }
        }
        public PropertyTemplate this[string name]
        {
            get
            {
                PropertyTemplate pt = null;
                // Tries the dictionary first and then a linear search by Name, which also finds
                // templates added without indexing; a null name goes straight to the search.
                if (name != null && dict.TryGetValue(name, out pt)) return pt;
                return Find(x => x.Name == name);
            }
            set
            {
                // Only replaces an existing dict entry; the list item and dict1 are left
                // unchanged.
                if (dict.ContainsKey(name)) dict[name] = value;
            }
        }
        public LinkTemplate LinkTemplate
        {
            get
            {
                return lt;
            }
            set
            {
                lt = value;
                if (lt != null)
                {
                    // i tracks the list position during the foreach, giving the same positions
                    // that Add would have recorded.
                    int i = 0;
                    foreach (PropertyTemplate pt in this)
                    {
                        pt.LinkTemplate = lt;
                        string name = pt.Name;
                        if (name != null && !dict.ContainsKey(name))
                            dict.Add(name, pt);
                        if (name != null && !dict1.ContainsKey(name))
                            dict1.Add(name, i);
                        i++;
                    }
                }
            }
        }
        public PropertyTemplateList CalculatableProperties
        {
            get { return calculatableProperties; }
            set { calculatableProperties = value; }
        }
        #endregion
        #region Private fields
        [XmlIgnore]
        private Dictionary<string, PropertyTemplate> dict = new Dictionary<string, PropertyTemplate>();
        private Dictionary<string, int> dict1 = new Dictionary<string, int>();
        private byte readVersion = 0;
        private BaseChapter chapter;

        #endregion
        #region Methods
        #region Public
        public int IndexOfPropertyTemplate(string name)
        {
            int i = -1;
            // TryGetValue sets i to 0 on a miss, so it must be reset to -1. A null name makes the
            // dictionary throw ArgumentNullException.
            if (!dict1.TryGetValue(name, out i))
            {
                i = -1;
            }
            return i;
        }
        public PropertyTemplate FindPropertyTemplate(string name)
        {
            PropertyTemplate pt = null;
            dict.TryGetValue(name, out pt);
            return pt;
        }
        public PropertyTemplate FindPropertyTemplateByCaption(string caption)
        {
            PropertyTemplate pt = null;
            // Linear search that returns the first template with the given caption, or null.
            pt =  Find(x => x.Caption == caption);
            return pt;
        }
        #endregion

        #endregion
        #region IXmlSerializable Members

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>Метод десериализует объект используя XmlReader</summary>
        public void ReadXml(XmlReader reader)
        {
            if (!reader.IsEmptyElement)
            {
                string readPos = reader.LocalName;
                reader.ReadStartElement();
                while (reader.Name == "PropertyTemplate")
                {
                    bool isEmpty = reader.IsEmptyElement;
                    PropertyTemplate pt = new PropertyTemplate();
                    // The chapter is assigned before the template reads itself, and Add assigns it
                    // again afterwards.
                    pt.Chapter = this.Chapter;
                    pt.ReadXml(reader);
                    this.Add(pt);
                    if (isEmpty) reader.ReadStartElement();
                }
                // Consumes the wrapper's end tag only when the reader has stopped on it.
                if (reader.LocalName == readPos) reader.ReadEndElement();
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            foreach (var o in this)
            {
                writer.WriteStartElement("PropertyTemplate");
                o.WriteXml(writer);
                writer.WriteEndElement();
            }
        }

        #endregion

        #region ISerializable Members
        protected PropertyTemplateList(SerializationInfo info, StreamingContext context)
        {
            // Init runs first so that the nested list exists before SetObjectData adds items
            // through Add.
            Init();
            SetObjectData(info, context);
        }
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Stored as ListCount plus entries named Object0 to ObjectN-1, which are the keys
            // SetObjectData reads back.
            info.AddValue("ListCount", this.Count);
            for (int i = 0; i < this.Count; i++)
            {
                PropertyTemplate ci = this[i];
                info.AddValue("Object" + i.ToString(), ci);
            }
        }
        public virtual void SetObjectData(SerializationInfo info, StreamingContext context)
        {
            int iCount = info.GetInt32("ListCount");
            for (int i = 0; i < iCount; i++)
            {
                PropertyTemplate ci = info.GetValue("Object" + i.ToString(), typeof(PropertyTemplate)) as PropertyTemplate;
                ci.Chapter = this.Chapter;
                Add(ci);
            }
        }
        #endregion
        #region IRemotable Members

        public void Write(SerializationWriter writer)
        {
            // The stream layout is the count followed by each template in list order, which is the
            // order Read consumes.
            writer.Write(Count);
            for (int i = 0; i < Count; i++)
            {
                PropertyTemplate pt = this[i];
                writer.WriteRemotableObject(pt);
            }
        }

        public void Read(SerializationReader reader)
        {
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                PropertyTemplate pt = new PropertyTemplate();
                pt.Chapter = this.Chapter;
                reader.ReadObject(pt);
                this.Add(pt);
            }
        }
        int IRemotable.Version
        {
            get { return 1; }
        }

        int IRemotable.ReadVersion
        {
            set
            {
                readVersion = (byte)value;
            }
            get { return readVersion; }
        }
        #endregion
    }
}
