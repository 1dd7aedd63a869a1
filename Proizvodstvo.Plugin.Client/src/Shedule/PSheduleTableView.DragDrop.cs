/*
 * Lets the user reorder or duplicate grid rows by dragging. A left press on a row with Shift or
 * Control held is kept in downHitInfo. Moving past the system drag threshold then drags the
 * selected rows. Drag-over allows a drop only onto a row, and the drop either moves the rows
 * before the target row or inserts clones of them there.
 */
using Calculation.Database;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using Microsoft.CSharp.RuntimeBinder;
using Proizvodstvo.Plugin.Client.Shedule;
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Proizvodstvo.Plugin.Client.Shedule
{
    public partial class PSheduleTableView : Calculation.Controls.IxsafenUserControl
    {
        private void Tree_DragDrop(object sender, DragEventArgs e)
        {
            DevExpress.XtraGrid.Views.Grid.GridView view = this.grid.Tree.CurrentView as DevExpress.XtraGrid.Views.Grid.GridView;
            // Drag event coordinates are in screen space, so they are converted to the tree's
            // client space before hit testing; a drop outside any row has a negative handle and
            // does nothing.
            DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo info = view.CalcHitInfo(this.grid.Tree.PointToClient(new System.Drawing.Point(e.X, e.Y)));
            if (info.RowHandle >= 0)
            {
                e.Effect = e.AllowedEffect;
                Row pPanePlan2Row = view.GetRow(info.RowHandle) as Row;
                ObjectBaseList mark = e.Data.GetData(typeof(ObjectBaseList)) as ObjectBaseList;
                // Shift drags offer only Move and Control drags only Copy, so at most one of these
                // branches runs.
                if (e.Effect == DragDropEffects.Move)
                {
                    ((dynamic)tableView).SetObjectsBefore(mark, pPanePlan2Row);
                    grid.Selected = mark;
                }
                if (e.Effect == DragDropEffects.Copy)
                {
                    ObjectBaseList kpMark = new ObjectBaseList();
                    foreach (DBObject pane in mark)
                    {
                        // Each clone takes the target row's RabMesto and is registered through
                        // AddDocPlaneRow; then all clones are placed before the target in one call
                        // and become the selection.
                        Row newPane = pane.Clone(true, false) as Row;
                        // The Temp flag and the parent link are cleared on the clone before it is
                        // added.
                        newPane.ResetFlag(ObjectFlags.Temp);
                        newPane.ParentObject = null;
                        ((dynamic)newPane).RabMesto = ((dynamic)pPanePlan2Row).RabMesto;
                        ((dynamic)tableView).AddDocPlaneRow(newPane);
                        kpMark.Add(newPane);
                    }
                    ((dynamic)tableView).SetObjectsBefore(kpMark, pPanePlan2Row);
                    grid.Selected = kpMark;
                }
            }
        }

        private void Tree_MouseDown(object sender, MouseEventArgs e)
        {
            DevExpress.XtraGrid.Views.Grid.GridView view = this.grid.Tree.CurrentView as DevExpress.XtraGrid.Views.Grid.GridView;
            // Reset on every press, so a hit kept from an earlier press cannot start a drag.
            downHitInfo = null;
            DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo hitInfo = view.CalcHitInfo(new System.Drawing.Point(e.X, e.Y));
            // The equality tests need Shift or Control held alone; Shift and Control together
            // record nothing.
            if (Control.ModifierKeys == Keys.Shift || Control.ModifierKeys == Keys.Control)
            {
                if (e.Button == MouseButtons.Left && hitInfo.RowHandle >= 0)
                    downHitInfo = hitInfo;
            }
        }

        private void Tree_DragOver(object sender, DragEventArgs e)
        {
            DevExpress.XtraGrid.Views.Grid.GridView view = this.grid.Tree.CurrentView as DevExpress.XtraGrid.Views.Grid.GridView;
            // Only a position over a row accepts the drop; elsewhere the cursor shows no-drop.
            DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo info = view.CalcHitInfo(this.grid.Tree.PointToClient(new System.Drawing.Point(e.X, e.Y)));
            if (info.RowHandle >= 0)
            {
                e.Effect = e.AllowedEffect;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        private void Tree_MouseMove(object sender, MouseEventArgs e)
        {
            DevExpress.XtraGrid.Views.Grid.GridView view = this.grid.Tree.CurrentView as DevExpress.XtraGrid.Views.Grid.GridView;

            if (e.Button == MouseButtons.Left)
            {
                if (downHitInfo != null && (Control.ModifierKeys == Keys.Shift || Control.ModifierKeys == Keys.Control))
                {
                    Size dragSize = SystemInformation.DragSize;
                    // The threshold box is centred on the press point: with a 4×4 drag size and a
                    // press at (100,50) it spans x 98–101, so moving to (103,50) starts the drag.
                    System.Drawing.Rectangle dragRect = new System.Drawing.Rectangle(new System.Drawing.Point(downHitInfo.HitPoint.X - dragSize.Width / 2, downHitInfo.HitPoint.Y - dragSize.Height / 2), dragSize);
                    if (!dragRect.Contains(new System.Drawing.Point(e.X, e.Y)))
                    {
                        // The drag carries a list built from the whole current selection, not only
                        // the pressed row.
                        ObjectBaseList mark = new ObjectBaseList(grid.Selected);
                        if (mark.Count > 0)
                        {
                            if (Control.ModifierKeys == Keys.Shift)
                                view.GridControl.DoDragDrop(mark, DragDropEffects.Move);
                            if (Control.ModifierKeys == Keys.Control)
                                view.GridControl.DoDragDrop(mark, DragDropEffects.Copy);
                            // Clearing downHitInfo stops later moves from starting another drag,
                            // and marking the event handled keeps the grid from also processing
                            // this move.
                            downHitInfo = null;
                            DevExpress.Utils.DXMouseEventArgs.GetMouseArgs(e).Handled = true;
                        }
                    }
                }
            }
        }
    }
}
