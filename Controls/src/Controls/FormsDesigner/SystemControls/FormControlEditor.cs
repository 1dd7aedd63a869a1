/*
 * User control for a form; its constructor lays out two top-labelled text boxes, tagged
 * FormCaption and Name.
 */
using System.Windows.Forms;

namespace Calculation.Controls.FormsDesigner.SystemControls
{
    public partial class FormControlEditor : FormsDesigner.Controls.FormUserControl
    {
        public FormControlEditor()
        {
            InitializeComponent();
        }
    }
}
