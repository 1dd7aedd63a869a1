// Stands in for DevExpress.XtraBars.BarItemVisibility: when the links of a bar item are shown.
namespace DevExpress.XtraBars
{
    public enum BarItemVisibility
    {
        Always,
        Never,
        OnlyInCustomizing,
        OnlyInRuntime
    }
}
