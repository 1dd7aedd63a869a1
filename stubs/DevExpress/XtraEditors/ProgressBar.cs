// Stands in for DevExpress.XtraEditors.ProgressBar as the callers name it: a ProgressBarControl.
namespace DevExpress.XtraEditors
{
    public class ProgressBar : ProgressBarControl
    {
    }
}
