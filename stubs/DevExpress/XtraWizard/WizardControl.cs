// Stands in for DevExpress.XtraWizard.WizardControl: a container control that holds the pages of a wizard.
using System.Windows.Forms;

namespace DevExpress.XtraWizard
{
    public class WizardControl : ContainerControl
    {
        public WizardControl()
        {
            Dock = DockStyle.Fill;
        }
    }
}
