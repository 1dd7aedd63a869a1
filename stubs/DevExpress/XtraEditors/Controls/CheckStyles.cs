// Stands in for DevExpress.XtraEditors.Controls.CheckStyles: the glyph of a CheckEdit (check box or radio button).
namespace DevExpress.XtraEditors.Controls
{
    public enum CheckStyles
    {
        Standard,
        Radio
    }
}
