/*
 * Exposes the DevExpress wizard control as a form-designer type with its own toolbox image; it
 * adds no behaviour of its own.
 */
using System.Drawing;
using System.Windows.Forms;
using Calculation.BaseControls;
using Calculation.Service;
using Calculation.Controls.FormsDesigner.Controls.Converters;
using System.Xml.Serialization;
using Calculation.Database;
using System.Drawing.Design;
using DevExpress.XtraWizard;

namespace Calculation.Controls.FormsDesigner.Controls
{
    [ToolboxBitmap(typeof(FormTextBox), "ToolBox.Wizard.png")]
    public class FormWizard : DevExpress.XtraWizard.WizardControl
    {
        public FormWizard()
            : base()
        {
        }
    }
}
