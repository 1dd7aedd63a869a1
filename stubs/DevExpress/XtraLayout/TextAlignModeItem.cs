// Stands in for DevExpress.XtraLayout.TextAlignModeItem: how the caption width of a layout item is chosen.
namespace DevExpress.XtraLayout
{
    public enum TextAlignModeItem
    {
        UseParentOptions = 0,
        AutoSize = 1,
        CustomSize = 2
    }
}
