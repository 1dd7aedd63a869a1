using DevExpress.XtraEditors;

namespace Calculation.Controls
{
    /// <summary>
    /// Two panels with a movable splitter between them.
    /// </summary>
    public class IxsafenSplitContainer : SplitContainerControl
    {
    }
}
