/*
 * Internal chart control that inherits all its behaviour from the DevExpress ChartControl and adds
 * nothing of its own.
 */
using System.Windows.Forms;
using DevExpress.XtraCharts;
using DevExpress.XtraBars;


namespace Calculation.Controls.FormsDesigner.Controls
{
    internal class FormExChart : DevExpress.XtraCharts.ChartControl
    {
        #region .  Fields  .

        #endregion

        #region .  ctor  .

        public FormExChart()
		{
		}
		#endregion
    }
}
