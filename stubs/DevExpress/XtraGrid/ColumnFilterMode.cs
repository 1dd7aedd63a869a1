// Stands in for DevExpress.XtraGrid.ColumnFilterMode: what a column filters by.

namespace DevExpress.XtraGrid
{
    public enum ColumnFilterMode
    {
        Value = 0,
        DisplayText = 1
    }
}
