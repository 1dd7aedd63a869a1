/*
 * Subclasses the DevExpress split container without adding any members or behaviour.
 */
using System.Windows.Forms;

using DevExpress.XtraEditors;

namespace Calculation.Controls.FormsDesigner.Controls
{
	public class FormSplitContainer : SplitContainerControl
	{
	}
}
