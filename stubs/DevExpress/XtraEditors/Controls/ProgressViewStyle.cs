// Stands in for DevExpress.XtraEditors.Controls.ProgressViewStyle: how a progress bar draws its filled part.

namespace DevExpress.XtraEditors.Controls
{
    public enum ProgressViewStyle
    {
        Broken = 0,
        Solid = 1
    }
}
