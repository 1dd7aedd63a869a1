using System.Drawing;
using System.Windows.Forms;

namespace QuadeDor.Forms
{
    /// <summary>
    /// An OK/Cancel dialog whose body is laid out by the derived editor.
    /// </summary>
    public class DialogBase : Form
    {
        protected Panel Body = new Panel();

        public DialogBase(string caption, Size size)
        {
            Text = caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = size;
            Body.SetBounds(0, 0, size.Width, size.Height - 36);
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel };
            ok.SetBounds(size.Width - 166, size.Height - 30, 75, 23);
            cancel.SetBounds(size.Width - 83, size.Height - 30, 75, 23);
            Controls.AddRange(new Control[] { Body, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }
}
