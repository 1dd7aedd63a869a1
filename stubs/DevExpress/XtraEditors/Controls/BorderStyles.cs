// Stands in for DevExpress.XtraEditors.Controls.BorderStyles: the border of an editor or panel.
namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles
    {
        Default,
        NoBorder,
        Simple
    }
}
