/*
 * A tool strip with no behaviour beyond the standard ToolStrip.
 */
using System.Windows.Forms;

namespace Calculation.Controls.FormsDesigner.Controls
{
	public class FormToolStrip : ToolStrip
	{
		public FormToolStrip()
		{
		}

	}
}
