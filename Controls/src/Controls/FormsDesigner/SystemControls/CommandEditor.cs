/*
 * User control for editing a command; its constructor lays out twelve text boxes, a formula
 * control and four check boxes, each tagged with a PropName.
 */
using System.Windows.Forms;

namespace Calculation.Controls.FormsDesigner.SystemControls
{
    public partial class CommandEditor : FormsDesigner.Controls.FormUserControl
    {
        public CommandEditor()
        {
            InitializeComponent();
        }
    }
}
