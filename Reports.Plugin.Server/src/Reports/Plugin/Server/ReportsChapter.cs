/*
 * Defines the fixed chapter whose documents are ReportDocument instances, as GetDataType returns.
 * The chapter cannot be deleted, and no chapters or subchapters can be created in it.
 */
using System;
using System.ComponentModel;

using Calculation.Interfaces;
using Calculation.Database;


namespace Reports.Plugin.Server
{
    public class ReportsChapter : DocumentsChapter, IType
    {
        public ReportsChapter()
            : base()
        { }

        public ReportsChapter(BaseChapter parent, string type, string caption)
            : base(parent, type, caption)
        { }

        #region IType Members
        /// <summary>
        /// Fixed id returned through IType; InitPlugin registers this class without an explicit id.
        /// </summary>
        int IType.TypeId
        {
            get
            {
                return 4110;
            }
        }
        #endregion

        public override BaseChapter CreateChapter()
        {
            return null;
        }

        /// <summary>
        /// The override adds nothing but ReadOnly, so property grids show Type without letting it
        /// be edited.
        /// </summary>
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

        public override bool Deletable
        {
            get
            {
                return false;
            }
        }

        public override Type GetDataType()
        {
            return typeof(ReportDocument);
        }

        public override BaseChapter CreateSubChapter()
        {
            return null;
        }

        public override bool CanCreateChapter()
        {
            return false;
        }

        public override bool CanCreateSubChapter()
        {
            return false;
        }

    }
 

}
