// Stands in for DevExpress.XtraGrid.Views.Grid.RowCellClickEventHandler: the handler of RowCellClick.

namespace DevExpress.XtraGrid.Views.Grid
{
    public delegate void RowCellClickEventHandler(object sender, RowCellClickEventArgs e);
}
