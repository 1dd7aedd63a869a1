/*
 * User control for a toolbar; its constructor lays out three text boxes tagged ToolBar_Name,
 * ToolBar_ToolBarBefore and ToolBar_Y.
 */
using System.Windows.Forms;

namespace Calculation.Controls.FormsDesigner.SystemControls
{
    public partial class ToolBarEditor : FormsDesigner.Controls.FormUserControl
    {
        public ToolBarEditor()
        {
            InitializeComponent();
        }
    }
}
