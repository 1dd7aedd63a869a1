using Calculation.BaseControls;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Calculation.Controls.FormsDesigner.Controls
{
    /// <summary>
    /// Label type for the designer toolbox; it inherits all behaviour from IxsafenLabel.
    /// </summary>
    public class CustomFormLabel : IxsafenLabel
    {
        public CustomFormLabel()
        {
        }
    }
   
}
