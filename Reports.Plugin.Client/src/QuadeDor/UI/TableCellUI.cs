/*
 * Adapts the rectangle editor for table cells and rows. Cells never move and can only be resized
 * sideways, which changes their column's width; the first column has no left handle and the last
 * none on the right. Rows never move and resize only from the bottom, and their context menu adds
 * a check item that flips Variant.
 */
using DevExpress.XtraBars;
using QuadeDor;
using QuadeDor.Items;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace QuadeDor.UI
{
    public class TableCellUI: RectangleUI
    {
        protected override bool CanMove()
        {
            return false;
        }
        protected override bool CanGrab(GrabPoints p)
        {
            var res = false;
            if (Owner.Locked) return false;
            switch (p)
            {
                case GrabPoints.LeftMiddle:
                    // The first column has no left neighbour, so its left edge cannot be dragged.
                    res = (Owner as TableCellItem).ColumnIndex == 0 ? false : true;
                    break;
                case GrabPoints.RightMiddle:
	                // The last column has no right neighbour, so its right edge cannot be dragged.
	                res = !((Owner as TableCellItem).ColumnIndex == (Owner as TableCellItem).TableItem.Columns.Count - 1);
                    break;
            }
            return res;
        }
        /// <summary>
        /// Gives the column the new absolute width and clears Percent; rect must have a value,
        /// because it is read without a check.
        /// </summary>
        public override void SetNewBounds(RectangleF? rect, GrabPoints grab)
        {
			var tci = (Owner as TableCellItem).Column;
            tci.Percent = false;
			var prev = tci.Width;
            tci.Width = rect.Value.Width;
            // Only Alt on its own, with no other modifier, makes the neighbouring column absorb
            // the change.
            if(Control.ModifierKeys == Keys.Alt)
            {
	            if (grab == GrabPoints.RightMiddle)
	            {
		            // For example, a previous width of 30, a new width of 35 and a right cell 40
		            // wide give the next column 40 - 5 = 35.
		            tci.Owner.Columns[tci.Owner.Columns.IndexOf(tci) + 1].Percent = false;
		            tci.Owner.Columns[tci.Owner.Columns.IndexOf(tci) + 1].Width =
			            (Owner as TableCellItem).RightCell.Width - (tci.Width - prev);
	            }

	            if (grab == GrabPoints.LeftMiddle)
	            {
		            tci.Owner.Columns[tci.Owner.Columns.IndexOf(tci) - 1].Percent = false;
		            tci.Owner.Columns[tci.Owner.Columns.IndexOf(tci) - 1].Width =
			            (Owner as TableCellItem).LeftCell.Width - (tci.Width - prev);
	            }
            }
        }
    }

    public class TableRowUI: RectangleUI
    {
        protected override bool CanMove()
        {
            return false;
        }
        /// <summary>
        /// Only BottomMiddle is enabled, so rows change height only.
        /// </summary>
        protected override bool CanGrab(GrabPoints p)
        {
            var res = false;
	        if (Owner.Locked) return false;
	        switch (p)
            {
                case GrabPoints.BottomMiddle:
                    res = true;
                    break;
            }
            return res;
        }

        /// <summary>
        /// The check item mirrors the current Variant and is placed ahead of the base menu items.
        /// </summary>
        public override BarItem[] GetContextMenu()
        {
	        var list = new List<BarItem>();
            var item = new BarButtonItem();
            item.Caption = "Вариант";
            item.ItemClick += item_Click;
            item.ButtonStyle = BarButtonStyle.Check;
            item.Down = (Owner as TableRowItem).Variant;
            list.Add(item);

            list.AddRange(base.GetContextMenu());

            return list.ToArray();
        }

        void item_Click(object sender, EventArgs e)
        {
            (Owner as TableRowItem).Variant = !(Owner as TableRowItem).Variant;
        }
    }
}
