// Stands in for DevExpress.XtraGrid.ColumnSortMode: what a column sorts by.

namespace DevExpress.XtraGrid
{
    public enum ColumnSortMode
    {
        Default = 0,
        Value = 1,
        DisplayText = 2,
        Custom = 3
    }
}
