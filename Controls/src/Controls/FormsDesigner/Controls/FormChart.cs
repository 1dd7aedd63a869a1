using System.Windows.Forms.DataVisualization.Charting;

namespace Calculation.Controls.FormsDesigner.Controls
{
    public partial class FormChart:Chart
    {

    }
}
