/*
 * A status strip that docks itself to the bottom of its container.
 */
using System.Windows.Forms;
using Calculation.Database;

namespace Calculation.Controls.FormsDesigner.Controls
{
	public class FormStatusStrip : StatusStrip
	{
		public FormStatusStrip()
		{
         Dock = DockStyle.Bottom;
		}
	}
}
