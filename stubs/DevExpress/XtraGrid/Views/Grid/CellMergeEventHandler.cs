// Stands in for DevExpress.XtraGrid.Views.Grid.CellMergeEventHandler: the handler of CellMerge.

namespace DevExpress.XtraGrid.Views.Grid
{
    public delegate void CellMergeEventHandler(object sender, CellMergeEventArgs e);
}
