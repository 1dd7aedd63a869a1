using Calculation.BusinessLogic;
using DevExpress.Charts.Native;
using DevExpress.Utils.CodedUISupport;
using System.Windows.Forms;

namespace Calculation.Controls.FormsDesigner.SystemControls
{
    public partial class ToolBarEditor : FormsDesigner.Controls.FormUserControl
    {
        public ToolBarEditor()
        {
            // Must run first, because every field stays null until this call creates it.
            InitializeComponent();
        }
    }
}
