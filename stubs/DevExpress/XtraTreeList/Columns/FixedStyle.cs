// Stands in for DevExpress.XtraTreeList.Columns.FixedStyle: whether a tree list column stays fixed at a side while scrolling.

namespace DevExpress.XtraTreeList.Columns
{
    public enum FixedStyle
    {
        None = 0,
        Left = 1,
        Right = 2
    }
}
