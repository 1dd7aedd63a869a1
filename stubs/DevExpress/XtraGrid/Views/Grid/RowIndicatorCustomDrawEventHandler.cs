// Stands in for DevExpress.XtraGrid.Views.Grid.RowIndicatorCustomDrawEventHandler: the handler of CustomDrawRowIndicator.

namespace DevExpress.XtraGrid.Views.Grid
{
    public delegate void RowIndicatorCustomDrawEventHandler(object sender, RowIndicatorCustomDrawEventArgs e);
}
