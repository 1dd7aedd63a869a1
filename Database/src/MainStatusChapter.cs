/*
 * Defines a chapter that only groups status-settings subchapters: it cannot be deleted, refuses
 * new subchapters and has no rows to reload. On InitNew it marks itself abstract and sets its
 * fixed type, caption, icon and product id.
 */
using System;
using System.Data.SqlClient;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Runtime.Serialization;
using Calculation.Service;
using Calculation.Database;
using Service;
using Calculation.Interfaces;

namespace Calculation.Database
{
    #region MainStatusChapter
    // Main chapter for one block of the chapter structure
    public class MainStatusChapter : MainChapter, IType
    {
        protected MainStatusChapter(SerializationInfo info, StreamingContext context) : base(info, context){}

        public MainStatusChapter() : base() { }
        public MainStatusChapter(BaseChapter parent, string type, string caption) : base(parent, type, caption) { }
        /// <summary>
        /// ChapterType is set before base.InitNew, while Type, Caption, ImageSource and ProductId
        /// are set after it, so these values replace any the base assigns.
        /// </summary>
        public override void InitNew()
        {
            ChapterType = ChapterType.Abstract;
            base.InitNew();
            this.Type = "StatusSchemaSettings";
            this.Caption = "Настройки статусов";
            this.ImageSource = global::Service.ImageResourceLoader.LoadImage(this.GetType(), "Calculation.Database.Icons.component_view.png");
            this.ProductId = GuidHelper.MainStatus;
        }

        #region IType Members

        int IType.TypeId
        {
            get
            {
                return 4028;
            }
        }
        #endregion

        public override bool Deletable
        {
            get
            {
                return false;
            }
        }
        public override bool CanCreateChapter()
        {
            return false;
        }
        /// <summary>
        /// Indexes into the subchapter list; assigning null is ignored, so a slot cannot be cleared
        /// through this indexer.
        /// </summary>
        public override BaseChapter this[int i]
        {
            get
            {
                return Chapters[i];
            }
            set
            {
                if (value != null)
                    Chapters[i] = value;
            }
        }
        /// <summary>
        /// Returns null rather than an empty list, so callers get no row list from this chapter.
        /// </summary>
        public override ObjectBaseList ReloadRows(DateTime? time)
        {
            return null;
        }
    }
    #endregion
}
