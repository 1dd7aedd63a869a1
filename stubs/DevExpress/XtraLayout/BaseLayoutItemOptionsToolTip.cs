// Stands in for DevExpress.XtraLayout.BaseLayoutItemOptionsToolTip: the tool tip shown over a layout item's caption.
namespace DevExpress.XtraLayout
{
    public class BaseLayoutItemOptionsToolTip
    {
        public string ToolTip { get; set; } = string.Empty;

        public string ToolTipTitle { get; set; } = string.Empty;
    }
}
