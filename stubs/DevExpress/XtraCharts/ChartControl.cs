// Stands in for DevExpress.XtraCharts.ChartControl: the WinForms chart of System.Windows.Forms.DataVisualization.
using System.Windows.Forms.DataVisualization.Charting;

namespace DevExpress.XtraCharts
{
    public class ChartControl : Chart
    {
    }
}
