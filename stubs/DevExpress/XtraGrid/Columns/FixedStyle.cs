// Stands in for DevExpress.XtraGrid.Columns.FixedStyle: whether a column stays fixed at a side while scrolling.

namespace DevExpress.XtraGrid.Columns
{
    public enum FixedStyle
    {
        None = 0,
        Left = 1,
        Right = 2
    }
}
