using System.Windows.Forms;

namespace Calculation.BaseControls
{
    /// <summary>
    /// Plain WinForms base of dialogs that need no skinning.
    /// </summary>
    public class BaseIxsafenForm : Form
    {
    }
}
