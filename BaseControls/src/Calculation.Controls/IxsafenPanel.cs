using DevExpress.XtraEditors;

namespace Calculation.Controls
{
    /// <summary>
    /// Panel that hosts other controls.
    /// </summary>
    public class IxsafenPanel : PanelControl
    {
    }
}
