/*
 * Defines the fixed chapter that holds report templates, since GetDataType names ReportTemplate as
 * its content type. Its overrides block creating chapters or subchapters and deleting the chapter.
 * The Type override only forwards to the base so that it can carry ReadOnly, which shows the value
 * as read-only in property grids.
 */
using System;

using Calculation.Interfaces;
using Calculation.Database;
using System.ComponentModel;


namespace Reports.Plugin.Server
{
    public class ReportTemplateChapter : DocumentsChapter, IType
    {
        public ReportTemplateChapter()
            : base()
        {
        }

        public ReportTemplateChapter(BaseChapter parent, string type, string caption)
            : base(parent, type, caption)
        {
        }

        #region IType Members
        /// <summary>
        /// Fixed type id returned through IType; InitPlugin registers this class without passing an
        /// id.
        /// </summary>
        int IType.TypeId
        {
            get
            {
                return 4111;
            }
        }
        #endregion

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

        public override BaseChapter CreateChapter()
        {
            return null;
        }

        public override Type GetDataType()
        {
            return typeof(ReportTemplate);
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
