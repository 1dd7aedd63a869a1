/*
 * Keeps an ordered list of chapters and, on each add, remove or replace through its own members,
 * updates each chapter's parent link, its registration with its Part and an optional ProductId
 * index. The Parent property pushes one owning chapter onto the items, and Searchable builds or
 * drops the index. The Find methods return the first match or null. The list saves itself as XML,
 * with each item under a Chapter element whose namespace is the item's numeric type id, and as
 * ISerializable entries keyed per index; both readers map the id back to a type through DataTypes
 * and add items through Add.
 */
using System;
using System.Collections.Generic;

using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using Calculation.Interfaces;
using System.Collections;

namespace Calculation.Database
{
    [Serializable()]
    public class BaseChapterList : List<BaseChapter>, IXmlSerializable, ISerializable
    {
        /// <summary>
        /// Owning chapter pushed onto the items; while it is null, Add leaves ParentChapter alone
        /// and removals skip Part.RemoveChapter.
        /// </summary>
        private BaseChapter pChapter = null;

        private bool searchable = false;
        /// <summary>
        /// Non-null only while Searchable is on. The members here that change the list update it,
        /// but inherited List members such as Insert, AddRange, RemoveAt or Clear, and calls made
        /// through a List&lt;BaseChapter&gt; reference, reach the hidden base methods and do not.
        /// With duplicate ProductIds the later item overwrites the earlier one.
        /// </summary>
        private Dictionary<Guid, BaseChapter> idDict = null;

        public BaseChapterList()
            : base()
        {

        }

        public BaseChapterList(IEnumerable<BaseChapter> col)
            :base(col)
        {
        }

        /// <summary>
        /// Detaches the old item from its Part only when the list has a Parent, but registers the
        /// new one with its Part in every case. The old index entry is removed before the new one
        /// is stored, so when both items share a ProductId the index ends up holding the new item.
        /// </summary>
        public new BaseChapter this[int index]
        {
            get
            {
                return base[index];
            }
            set
            {
                BaseChapter old = base[index];
                if (Parent != null)
                    old.Part.RemoveChapter(old);
                if (idDict != null)
                    idDict.Remove(old.ProductId);
                if (Parent != null)
                    value.ParentChapter = Parent;
                value.Part.SetChapter(value);
                base[index] = value;
                if (idDict != null)
                    idDict[value.ProductId] = value;
            }
        }

        public bool Searchable
        {
            get { return searchable; }
            set
            {
                searchable = value;
                // Turning the flag on builds the index from the items already in the list;
                // turning it off drops the index.
                if (value)
                {
                    idDict = new Dictionary<Guid, BaseChapter>();
                    foreach (BaseChapter ce in this)
                        idDict[ce.ProductId] = ce;
                }
                else
                    idDict = null;
            }
        }

        /// <summary>
        /// Gives null on an empty list instead of the exception the indexer would throw.
        /// </summary>
        public BaseChapter First
        {
            get
            {
                if (Count > 0)
                    return this[0];
                else
                    return null;
            }
        }

        public new void Remove(BaseChapter ce)
        {
            if (Parent != null)
                ce.Part.RemoveChapter(ce);
            base.Remove(ce);
            if (idDict != null)
                idDict.Remove(ce.ProductId);
        }

        /// <summary>
        /// The parent is assigned before Part.SetChapter runs, and SetChapter runs even when the
        /// list has no Parent.
        /// </summary>
        public new void Add(BaseChapter ce)
        {
            if (Parent != null)
                ce.ParentChapter = Parent;
            ce.Part.SetChapter(ce);
            base.Add(ce);
            if (idDict != null)
                idDict[ce.ProductId] = ce;
        }

        /// <summary>
        /// A non-null value rewrites ParentChapter on every current item; null only clears the
        /// field and leaves the items as they were.
        /// </summary>
        public BaseChapter Parent
        {
            
            get
            {
                return pChapter;
            }
            set
            {
                pChapter = value;
                if (pChapter != null)
                {
                    foreach (BaseChapter ce in this)
                    {
                        ce.ParentChapter = pChapter;
                    }
                }
            }
        }


        public BaseChapter FindById(int id)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].Id == id)
                    return this[i];
            }
            return null;
        }

        public BaseChapter FindByProductId(Guid id)
        {
            // With an index, lookup uses the index instead of scanning the list.
            if (idDict != null)
            {
                BaseChapter ce = null;
                if (!idDict.TryGetValue(id, out ce))
                    ce = null;
                return ce;
            }
            
            // On this path duplicates resolve to the first match, while the indexed path returns
            // the last one added.
            for (int i = 0; i < Count; i++)
            {
                if (this[i].ProductId == id)
                    return this[i];
            }
            return null;
        }

        public BaseChapter FindByCaption(string caption)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].Caption == caption)
                    return this[i];
            }
            return null;
        }

        public BaseChapter FindByType(string type)
        {
            for (int i = 0; i < Count; i++)
            {
                if (this[i].Type == type)
                    return this[i];
            }
            return null;
        }

        /// <summary>
        /// Builds a parenthesised Id list: ids 3 and 7 go "(" → "(3," → "(3,7,", the last character
        /// is removed, and the closing parenthesis gives "(3,7)".
        /// </summary>
        public string GetSQLString()
        {
            string str = "(";
            foreach (BaseChapter ce in this)
            {
                str += ce.Id.ToString() + ",";
            }
            str =  str.Remove(str.Length - 1,1);
            str += ")";
            return str;
        }

        #region Сортировка
        /// <summary>
        /// Reordering moves items without changing their ProductIds, so the index needs no update.
        /// </summary>
        public new void Sort()
        {
            base.Sort(new BaseChapterComparer());
        }

        private class BaseChapterComparer : IComparer<BaseChapter>
        {
			public BaseChapterComparer(){}

            /// <summary>
            /// Orders by SortIndex and then by Caption; a null Caption sorts first. Any exception
            /// makes the pair count as equal.
            /// </summary>
            public int Compare(BaseChapter x, BaseChapter y)
            {
                try
                {
                    int r = x.SortIndex.CompareTo(y.SortIndex);
                    if (r == 0)
                        r = string.Compare(x.Caption, y.Caption);
                    return r;
                }
                catch
                {
                    return 0;
                }
            }
        }
        #endregion

        #region Реализация IXmlSerializable
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Consumes the wrapper element itself and keeps its local name so that only the matching
        /// end tag is read at the end; WriteXml, by contrast, emits only the Chapter children. An
        /// empty or childless wrapper returns early.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            if (reader.IsEmptyElement)
                return;

            string str = reader.LocalName;
            reader.ReadStartElement();

            if (reader.NodeType == XmlNodeType.EndElement)
            {
                reader.ReadEndElement();
                return;
            }

            while (reader.Name == "Chapter")
            {
                bool empty = reader.IsEmptyElement;

                // The namespace carries the TypeId that WriteXml wrote, for example 4002 for a
                // MainChapter; a non-numeric namespace makes Int32.Parse throw.
                int tId = Int32.Parse(reader.NamespaceURI);
                Type ct = DataTypes.GetType(tId);
                if (ct != null)
                {
                    BaseChapter obj = (BaseChapter)Activator.CreateInstance(ct);
                    // Set before ReadXml so the chapter has its parent while reading; Add then
                    // sets it again and registers the chapter with its Part and the index.
                    obj.ParentChapter = Parent;
                    obj.ReadXml(reader);
                    Add(obj);
                }
                else
                {
                    // An unknown type id skips to the next Chapter sibling, and empty is cleared
                    // so that no extra start tag is consumed.
                    reader.ReadToNextSibling("Chapter");
                    empty = false;
                }
                if (empty)
                    reader.ReadStartElement();
            }
            if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == str)
                reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            foreach (BaseChapter obj in this)
            {
                writer.WriteStartElement("Chapter", ((IType)obj).TypeId.ToString());
                obj.WriteXml(writer);
                writer.WriteEndElement();
            }
        }
        #endregion

        #region Реализация ISerialized
        protected BaseChapterList(SerializationInfo info, StreamingContext context)
        {
            SetObjectData(info, context);
        }

        /// <summary>
        /// Writes ListCount, then a TypeN and an ObjectN entry for each index; two items give
        /// Type0, Object0, Type1 and Object1.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("ListCount", Count);
            for (int i = 0; i < Count; i++)
            {
                BaseChapter ce = this[i];
                info.AddValue("Type" + i.ToString(), ((IType)ce).TypeId);
                info.AddValue("Object" + i.ToString(), ce);
            }
        }

        /// <summary>
        /// An entry whose type id DataTypes does not map is skipped, so the list can come out
        /// shorter than ListCount. From the serialization constructor Parent is still null, so
        /// items get no parent until Parent is assigned.
        /// </summary>
        public virtual void SetObjectData(SerializationInfo info, StreamingContext context)
        {
            int cnt = info.GetInt32("ListCount");
            for (int i = 0; i < cnt; i++)
            {
                int t = info.GetInt32("Type" + i.ToString());
                System.Type tp = DataTypes.GetType(t);
                if (tp != null)
                {
                    BaseChapter ce = info.GetValue("Object" + i.ToString(), tp) as BaseChapter;
                    ce.ParentChapter = Parent;
                    Add(ce);
                }
            }
        }
        #endregion

        #region Заглушки IXmlSerializable
        public void ReadAttributes(XmlReader reader)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void ReadElements(XmlReader reader)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void WriteAttributes(XmlWriter writer)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void WriteElements(XmlWriter writer)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        #endregion
    }
}
