using DevExpress.XtraEditors;

namespace Calculation.BaseControls
{
    /// <summary>
    /// Multi-line text box.
    /// </summary>
    public class IxsafenMemoEdit : MemoEdit
    {
    }
}
