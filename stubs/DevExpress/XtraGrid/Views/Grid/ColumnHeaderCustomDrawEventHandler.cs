// Stands in for DevExpress.XtraGrid.Views.Grid.ColumnHeaderCustomDrawEventHandler: the handler of CustomDrawColumnHeader.

namespace DevExpress.XtraGrid.Views.Grid
{
    public delegate void ColumnHeaderCustomDrawEventHandler(object sender, ColumnHeaderCustomDrawEventArgs e);
}
