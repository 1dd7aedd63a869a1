// Stands in for DevExpress.XtraLayout.Utils.LayoutVisibility: when a layout item is shown.
namespace DevExpress.XtraLayout.Utils
{
    public enum LayoutVisibility
    {
        Always = 0,
        Never = 1,
        OnlyInCustomization = 2,
        OnlyInRuntime = 3
    }
}
