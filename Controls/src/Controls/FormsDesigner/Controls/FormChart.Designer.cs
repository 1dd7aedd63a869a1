using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace Calculation.Controls.FormsDesigner.Controls
{
    partial class FormChart
    {
        public FormChart()
        {
        }
    }
}
