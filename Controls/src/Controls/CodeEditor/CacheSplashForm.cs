/*
 * A small fixed-size window centered on screen, with no control box and no taskbar entry. It shows
 * a fixed message about building a .NET assembly reflection cache.
 */
using System.Windows.Forms;
using System.Drawing;


namespace Calculation.Controls.CodeEditor
{
    public class CacheSplashForm : Form
    {
        public CacheSplashForm()
        {
            this.ControlBox = false;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.Size = new Size(300, 70);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = null;

            Rectangle rc = this.ClientRectangle;
            // Shrinks the label area by 5 pixels on each side, so the client width w becomes w
            // minus 10.
            rc.Inflate(-5, -5);

            Label lblGenDll = new Label();
            lblGenDll.Bounds = rc;
            lblGenDll.Parent = this;
            lblGenDll.Text = "Building .NET assembly reflection cache...\r\n" +
                "If this is the first time loading this form then it may take several seconds but will be much faster the next time this form loads.";
        }
    }
}
