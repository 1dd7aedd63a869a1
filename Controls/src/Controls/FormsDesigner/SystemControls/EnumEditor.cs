/*
 * User control for enums; its constructor lays out three top-labelled text boxes tagged
 * Enum_Caption, Enum_Name and Enum_Value.
 */
using System.Windows.Forms;

namespace Calculation.Controls.FormsDesigner.SystemControls
{
    public partial class EnumEditor : FormsDesigner.Controls.FormUserControl
    {
        public EnumEditor()
        {
            InitializeComponent();
        }
    }
}
