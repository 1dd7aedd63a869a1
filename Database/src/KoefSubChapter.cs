#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;
using Service;

#endregion

namespace Calculation.Database
{
    /// <summary>
    /// Sub-chapter of a coefficient chapter; its records are Coefficient objects, and it can sit at
    /// any depth below a main chapter.
    /// </summary>
    public class KoefSubChapter : KoefChapter, ISubChapter, global::Calculation.Interfaces.IType
    {
        public KoefSubChapter(BaseChapter parent, string type, string caption)
            : base(parent, type, caption)
        {
        }

        public KoefSubChapter()
        {
        }

        public override System.Type GetDataType()
        {
            return typeof (Coefficient);
        }

        #region IType Members

        int global::Calculation.Interfaces.IType.TypeId
        {
            get { return 4005; }
        }

        #endregion

        #region ISubChapter Members

        /// <summary>
        /// Climbs ParentChapter links from this node until it reaches the first ancestor that
        /// implements IChapter. The loop has no null check, so a sub-chapter with no IChapter
        /// ancestor throws when it reaches the top.
        /// </summary>
        IChapter ISubChapter.IChapter
        {
            get
            {
                BaseChapter parent = this;

                while (!(parent is IChapter))
                    parent = parent.ParentChapter;

                return parent as IChapter;
            }
        }

        #endregion

        public override byte[] GetObject()
        {
           return base.GetObject();
        }

        /// <summary>
        /// Tries the base binary format first. If that throws, the bytes are read again as a
        /// ChapterSaver and its values are copied into this chapter. When that read yields nothing,
        /// the chapter keeps whatever the failed base call left behind.
        /// </summary>
        public override void SetObject(byte[] obj)
        {
            try
            {
                base.SetObject(obj);
            }
            catch
            {
                var ms = new IxsafenStream(obj);
                var sv = SerializeHelper.Load(ms, typeof (ChapterSaver), false) as ChapterSaver;

                if(sv != null)
                sv.SetValuesToChapter(this);
            }
        }
    }
}
