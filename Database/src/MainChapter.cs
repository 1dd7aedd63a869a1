/*
 * Defines a chapter with type id 4002 that cannot be deleted, creates only ChapterElement children
 * and no subchapters, returns no rows on reload, and saves or loads itself as XML through
 * SerializeHelper by file name or by stream.
 */
using System;
using System.Xml.Serialization;
using System.IO;

using Service;
using Calculation.Interfaces;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace Calculation.Database
{
    [Serializable()]
    public class MainChapter : BaseChapter, IType
    {
        public MainChapter()
            : base()
        {
        }

        #region Реализация ISerialized
        protected MainChapter(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }
        #endregion

        public MainChapter(BaseChapter parent) : base(parent) {}
        public MainChapter(BaseChapter parent, string type, string caption) : base(parent, type, caption) { }

        public override ObjectBaseList ReloadRows(DateTime? time)
        {
            return null;
        }

        #region IType Members

        /// <summary>
        /// The number BaseChapterList stores next to each item and later passes to DataTypes to
        /// recreate it.
        /// </summary>
        int IType.TypeId
        {
            get
            {
                return 4002;
            }
        }

        #endregion

        #region Реализация абстрактных методов BaseChapter
        public override bool Deletable
        {
            get
            {
                return false;
            }
        }

		[ReadOnly(true)]
        public override string Type
        {
            get
            {
                return base.Type;
            }
            set
            {
                base.Type = value;
            }
        }

        /// <summary>
        /// Each new child is a ChapterElement, initialised through InitNew before it is returned.
        /// </summary>
        public override BaseChapter CreateChapter()
        {
            ChapterElement ce = new ChapterElement();
            ce.InitNew();
            return ce;
        }

        public override bool CanCreateChapter()
        {
            return true;
        }

        public override bool CanCreateSubChapter()
        {
            return false;
        }
        /// <summary>
        /// The setter ignores any value that is not a ChapterElement and leaves the slot unchanged.
        /// </summary>
        [XmlIgnore]
        public override Calculation.Database.BaseChapter this[int i]
        {
            get
            {
                return Chapters[i];
            }
            set
            {
                if (value is ChapterElement)
                    Chapters[i] = value as ChapterElement;
            }
        }

        #endregion

        #region Сохранение в файл
        public bool SaveToXml( string filename )
        {
            return SerializeHelper.Save( filename, typeof(MainChapter), this );
        }

        /// <summary>
        /// Returns the loaded chapter without filling this instance, or null when the loaded object
        /// is not a MainChapter.
        /// </summary>
        public object LoadFromXml(string filename)
        {
            return SerializeHelper.Load(filename, typeof( MainChapter )) as MainChapter;
        }

        public bool SaveToXml(Stream stream)
        {
            return SerializeHelper.Save(stream, this);
        }

        public object LoadFromXml(Stream stream)
        {
            return SerializeHelper.Load(stream, typeof(MainChapter)) as MainChapter;
        }
        #endregion

    }
}
