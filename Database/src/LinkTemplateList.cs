/*
 * Keeps a list of link templates whose ParentChapter follows the list's own. It is assigned by
 * Add, by the ParentChapter setter, and by each of the XML, ISerializable and IRemotable read
 * paths. The Find methods return the first template whose child or parent chapter matches an id or
 * type. When recursive, they also accept a template whose chapter has the sought chapter beneath
 * it, looked up through that chapter's Part. Every write path emits the count or elements in list
 * order, and the matching read path rebuilds templates in the same order.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Runtime.Serialization;


namespace Calculation.Database
{
    [Serializable]
    public class LinkTemplateList : List<LinkTemplate>, IXmlSerializable, ISerializable, IRemotable
    {
        public LinkTemplateList()
        {
        }

        public LinkTemplateList(ChapterElement chapter)
            : this()
        {
            ParentChapter=chapter;
        }

        /// <summary>
        /// This hides List.Add rather than overriding it, so templates added through a
        /// List&lt;LinkTemplate&gt; or interface reference do not get the parent chapter.
        /// </summary>
        public void Add(LinkTemplate lt)
        {
            if(ParentChapter != null)
                lt.ParentChapter = ParentChapter;
            base.Add( lt );
        }

        public new LinkTemplate this[int index]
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

        /// <summary>
        /// Updates the templates only; pChapter is unchanged, so later Add calls still assign the
        /// previous ParentChapter.
        /// </summary>
        public void SetParentChapter(ChapterElement chap)
        {
            for (int i = 0; i < Count; i++)
            {
                this[i].ParentChapter = chap;
            }
        }

        [XmlIgnore]
        public BaseChapter ParentChapter
        {
            get { return pChapter; }
            set
            {
                pChapter = value;
                foreach (LinkTemplate lt in this)
                {
                    lt.ParentChapter = pChapter;
                }
            }
        }
        BaseChapter pChapter;

        public LinkTemplateList(int capacity)
            : base(capacity)
        {
        }


        public LinkTemplate FindByChildChapterId(Guid id, bool recursive)
        {
            // A recursive match on an earlier template wins over a direct id match on a later one,
            // because both tests run for each template in order.
            for (int i = 0; i < Count; i++)
            {
                if (this[i].ChildChapterId == id) return this[i];
                if (recursive && this[i].ChildChapter != null)
                {
                    BaseChapter c = this[i].ChildChapter.Part.FindChapter(id);
                    if (c != null && c.IsSubchapterOf(this[i].ChildChapter))
                        return this[i]; 
                }
            }
            return null;
        }
        public LinkTemplate FindByChildChapterType(string type, bool recursive)
        {
            for (int i = 0; i < Count; i++)
            {
                // Templates without a child chapter are skipped.
                if (this[i].ChildChapter != null && this[i].ChildChapter.Type == type) return this[i];
                if (recursive && this[i].ChildChapter != null)
                {
                    BaseChapter c = this[i].ChildChapter.Part.FindChapter(type);
                    if (c != null && c.IsSubchapterOf(this[i].ChildChapter))
                        return this[i];
                }
            }
            return null;
        }
        public LinkTemplate FindByParentChapterType(string type, bool recursive)
        {
            for (int i = 0; i < Count; i++)
            {
                // Templates without a parent chapter are skipped.
                if (this[i].ParentChapter != null && this[i].ParentChapter.Type == type) return this[i];
                if (recursive && this[i].ParentChapter != null)
                {
                    BaseChapter c = this[i].ParentChapter.Part.FindChapter(type);
                    if (c != null && c.IsSubchapterOf(this[i].ParentChapter))
                        return this[i];
                }
            }
            return null;
        }

        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void ReadXml(XmlReader reader)
        {
            if (!reader.IsEmptyElement)
            {
                string endTag = reader.LocalName;
                reader.ReadStartElement();

                // Each non-empty LinkTemplate element is read by the template itself, which must
                // leave the reader past its element for the loop to advance. Empty elements are
                // stepped over, and reading stops at the first element with a different name.
                while (reader.Name == "LinkTemplate")
                {
                    bool isEmpty = reader.IsEmptyElement;
                    if (!isEmpty)
                    {
                        LinkTemplate lt = new LinkTemplate();
                        lt.ParentChapter = ParentChapter;
                        lt.ReadXml(reader);
                        Add(lt);
                    }
                    if (isEmpty) reader.ReadStartElement();
                }
                // The closing tag is consumed only when the reader sits on an element with the
                // outer element's local name. An empty outer element consumes nothing.
                if (reader.LocalName == endTag)
                    reader.ReadEndElement();
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            foreach (LinkTemplate lt in this)
            {
                // Each template is wrapped in a LinkTemplate element, the name ReadXml loops on.
                writer.WriteStartElement("LinkTemplate");
                lt.WriteXml(writer);
                writer.WriteEndElement();
            }
        }
        #endregion

        #region ISerializable Members

        protected LinkTemplateList(SerializationInfo info, StreamingContext context)
        {
            SetObjectData(info, context);
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Stores ListCount and then keys Object0 up to Object(ListCount-1), which
            // SetObjectData reads back.
            info.AddValue("ListCount", Count);
            for(int i = 0; i < Count; i++) {
                LinkTemplate o = this[i];
                info.AddValue("Object"+i, o);
            }
        }

        public virtual void SetObjectData(SerializationInfo info, StreamingContext context)
        {
            int cnt = info.GetInt32("ListCount");
            for(int i=0;i<cnt; i++) {
                LinkTemplate o = info.GetValue("Object"+i, typeof(LinkTemplate)) as LinkTemplate;
                // When reached from the deserialization constructor, pChapter has not been set
                // yet, so each template receives a null parent chapter.
                o.ParentChapter = ParentChapter;
                Add(o);
            }
        }

        #endregion


        #region IRemotable Members

        public void Write(SerializationWriter writer)
        {
            // Writes the count first, then each template, the order Read expects.
            writer.Write(Count);
            for (int i = 0; i < Count; i++)
            {
                LinkTemplate o = this[i];
                writer.WriteRemotableObject(o);
            }
        }

        public void Read(SerializationReader reader)
        {
            int cnt = reader.ReadInt32();
            for(int i=0;i<cnt; i++) {
                // The template is created here and given the parent chapter before its fields are
                // read into it.
                LinkTemplate o = new LinkTemplate();
                o.ParentChapter = ParentChapter;
                reader.ReadObject(o);
                Add(o);
            }
        }

        int IRemotable.Version
        {
            get
            {
                return 1;
            }
        }

        byte readVersion = 0;
        int IRemotable.ReadVersion
        {
            get
            {
                return readVersion;
            }
            set
            {
                // The value is truncated to a byte, so 300 is stored as 44.
                readVersion = (byte)value;
            }
        }
        #endregion

    }
}
