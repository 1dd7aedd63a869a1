// Stands in for DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo: the row, column and part of a grid view under a point.
using System.Drawing;
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    public class GridHitInfo
    {
        public GridHitInfo(Point hitPoint, GridHitTest hitTest, int rowHandle, GridColumn column)
        {
            HitPoint = hitPoint;
            HitTest = hitTest;
            RowHandle = rowHandle;
            Column = column;
        }

        public Point HitPoint { get; }

        public GridHitTest HitTest { get; }

        public int RowHandle { get; }

        public GridColumn Column { get; }

        public bool IsValid
        {
            get { return HitTest != GridHitTest.None; }
        }

        public bool InRow
        {
            get { return HitTest == GridHitTest.RowCell || HitTest == GridHitTest.RowIndicator; }
        }

        public bool InRowCell
        {
            get { return HitTest == GridHitTest.RowCell; }
        }

        public bool InDataRow
        {
            get { return InRow && RowHandle >= 0; }
        }

        public bool InColumn
        {
            get { return HitTest == GridHitTest.Column; }
        }

        public bool InColumnPanel
        {
            get { return HitTest == GridHitTest.Column; }
        }
    }
}
