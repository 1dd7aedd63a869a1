/*
 * Form that only builds its designer layout, a wizard control with two steps.
 */
using System.Windows.Forms;

namespace Proizvodstvo.Plugin.Client.Controls
{
    public partial class OperSelector : Calculation.Controls.BaseForm
    {
        public OperSelector()
        {
            InitializeComponent();
        }
    }
}
