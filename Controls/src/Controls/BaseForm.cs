using System.Windows.Forms;

namespace Calculation.Controls
{
    /// <summary>
    /// Base of the program's windows: the derived window lays its controls out on panel1.
    /// </summary>
    public partial class BaseForm : Form
    {
        protected Panel panel1;

        public BaseForm()
        {
            this.panel1 = new Panel();
            this.panel1.Dock = DockStyle.Fill;
            this.Controls.Add(this.panel1);
            InitBars();
        }

        partial void InitBars();
    }
}
