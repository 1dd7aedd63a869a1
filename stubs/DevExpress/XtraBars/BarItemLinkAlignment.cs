// Stands in for DevExpress.XtraBars.BarItemLinkAlignment: the side of a bar an item sits on.

namespace DevExpress.XtraBars
{
    public enum BarItemLinkAlignment
    {
        Default = 0,
        Left = 1,
        Right = 2
    }
}
