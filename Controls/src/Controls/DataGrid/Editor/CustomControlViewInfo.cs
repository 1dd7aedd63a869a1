/*
 * Supplies view info for an editor whose row height follows a hosted control. Through
 * IHeightAdaptable, the grid can ask it for a height at a given width. EditValue and DisplayText
 * only pass through to the base view info.
 */
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors.Repository;
using DevExpress.Utils.Drawing;

namespace Calculation.Controls.DataGrid.Editor
{
    class CustomControlViewInfo : BaseEditViewInfo, DevExpress.XtraEditors.ViewInfo.IHeightAdaptable
    {
        /// <summary>
        /// The constructor is private, so only code inside this class can create an instance.
        /// </summary>
        private CustomControlViewInfo(RepositoryItem Item)
            : base(Item)
        {
        }

        #region IHeightAdaptable Members

        /// <summary>
        /// The width argument is ignored. When no ControlType is set, the height is a fixed 5.
        /// Otherwise the height of the item's DrawControl is used, so the row grows with the hosted
        /// control.
        /// </summary>
        int DevExpress.XtraEditors.ViewInfo.IHeightAdaptable.CalcHeight(GraphicsCache cache, int width)
        {
            PropertyGridEditorRepositoryItem item = Item as PropertyGridEditorRepositoryItem;
            if (item.ControlType == null)
                return 5;
            return item.DrawControl.Height;
        }

        #endregion


        #region BaseEditViewInfo
        public override object EditValue
        {
            get
            {
                return base.EditValue;
            }
            set
            {
                base.EditValue = value;
            }
        }
        public override string DisplayText
        {
            get
            {
                return base.DisplayText;
            }
        }
        #endregion
    }
}
