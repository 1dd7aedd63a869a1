// Stands in for DevExpress.XtraGrid.Views.Base.CellToolTipInfo: the cell a tool tip is shown for.
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraGrid.Views.Base
{
    public class CellToolTipInfo
    {
        public CellToolTipInfo(int rowHandle, GridColumn column, object info)
        {
            RowHandle = rowHandle;
            Column = column;
            Info = info;
        }

        public int RowHandle { get; }

        public GridColumn Column { get; }

        public object Info { get; }

        public override bool Equals(object obj)
        {
            CellToolTipInfo other = obj as CellToolTipInfo;
            return other != null && other.RowHandle == RowHandle && other.Column == Column && Equals(other.Info, Info);
        }

        public override int GetHashCode()
        {
            return RowHandle.GetHashCode() ^ (Column == null ? 0 : Column.GetHashCode());
        }
    }
}
