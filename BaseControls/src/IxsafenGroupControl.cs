using DevExpress.XtraEditors;

namespace Calculation.BaseControls
{
    /// <summary>
    /// Panel with a caption bar.
    /// </summary>
    public class IxsafenGroupControl : GroupControl
    {
    }
}
