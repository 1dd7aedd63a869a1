using System.Windows.Forms;
using DevExpress.XtraEditors;
using Service;

namespace Calculation.Controls.Service
{
  /// <summary>
  /// Shows the messages of IxsafenMessage in the message box of the UI.
  /// </summary>
  public class IxsafenXtraMessageBox : IIxsafenMessageProvider
  {
    public DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
    {
      return XtraMessageBox.Show(text, caption, buttons, icon);
    }
  }
}
