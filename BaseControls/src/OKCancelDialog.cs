using System.Windows.Forms;
using Calculation.Controls;

namespace Calculation.BaseControls
{
    /// <summary>
    /// Dialog with a content panel (panel1) above an OK/Cancel bar; ShowDialog returns OK or
    /// Cancel by the button pressed.
    /// </summary>
    public class OKCancelDialog : global::BaseControls.IxsafenForm
    {
        protected IxsafenPanel panel1;
        protected OKCancelBar okCancelBar;

        public OKCancelDialog()
        {
            panel1 = new IxsafenPanel();
            okCancelBar = new OKCancelBar();
            SuspendLayout();
            panel1.Dock = DockStyle.Fill;
            panel1.Name = "panel1";
            okCancelBar.Dock = DockStyle.Bottom;
            okCancelBar.Name = "okCancelBar";
            Controls.Add(panel1);
            Controls.Add(okCancelBar);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);
        }
    }
}
