// Stands in for DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode: whether rows or cells are selected.

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum GridMultiSelectMode
    {
        RowSelect = 0,
        CellSelect = 1
    }
}
