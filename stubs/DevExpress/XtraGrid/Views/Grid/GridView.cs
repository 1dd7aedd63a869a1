// Stands in for DevExpress.XtraGrid.Views.Grid.GridView: the table view of a GridControl (row headers, column headers, hit tests).
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid.Views.Grid
{
    public class GridView : ColumnView
    {
        public GridView()
        {
        }

        public GridView(GridControl gridControl)
        {
            GridControl = gridControl;
        }

        public GridOptionsView OptionsView { get; } = new GridOptionsView();

        public GridHitInfo CalcHitInfo(int x, int y)
        {
            return CalcHitInfo(new Point(x, y));
        }

        // The point is in the GridControl's client coordinates.
        public GridHitInfo CalcHitInfo(Point pt)
        {
            DataGridView grid = GridControl?.Grid;
            if (grid == null) return new GridHitInfo(pt, GridHitTest.None, GridControl.InvalidRowHandle, null);
            DataGridView.HitTestInfo info = grid.HitTest(pt.X, pt.Y);
            GridColumn column = info.ColumnIndex >= 0 ? grid.Columns[info.ColumnIndex].Tag as GridColumn : null;
            switch (info.Type)
            {
                case DataGridViewHitTestType.Cell: return new GridHitInfo(pt, GridHitTest.RowCell, info.RowIndex, column);
                case DataGridViewHitTestType.RowHeader: return new GridHitInfo(pt, GridHitTest.RowIndicator, info.RowIndex, null);
                case DataGridViewHitTestType.ColumnHeader: return new GridHitInfo(pt, GridHitTest.Column, GridControl.InvalidRowHandle, column);
                default:
                    return grid.ClientRectangle.Contains(pt)
                        ? new GridHitInfo(pt, GridHitTest.EmptyRow, GridControl.InvalidRowHandle, null)
                        : new GridHitInfo(pt, GridHitTest.None, GridControl.InvalidRowHandle, null);
            }
        }

        public override void LayoutChanged()
        {
            base.LayoutChanged();
            DataGridView grid = GridControl?.Grid;
            if (grid == null || GridControl.MainView != this) return;
            grid.RowHeadersVisible = OptionsView.ShowIndicator;
            grid.ColumnHeadersVisible = OptionsView.ShowColumnHeaders;
            grid.AutoSizeColumnsMode = OptionsView.ColumnAutoWidth ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
        }
    }
}
