// Stands in for DevExpress.XtraTab.TabHeaderLocation: the side of an XtraTabControl that holds the page headers.
namespace DevExpress.XtraTab
{
    public enum TabHeaderLocation
    {
        Top,
        Bottom,
        Left,
        Right
    }
}
