// Stands in for DevExpress.XtraTab.TabOrientation: whether header text runs across or along the header side.
namespace DevExpress.XtraTab
{
    public enum TabOrientation
    {
        Default,
        Horizontal,
        Vertical
    }
}
