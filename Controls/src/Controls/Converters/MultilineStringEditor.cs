/*
 * Declares a UITypeEditor subclass whose only member is a constructor calling the base.
 */
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;

namespace Calculation.Controls.Converters
{
    class MultilineStringEditor : UITypeEditor
	{
		public MultilineStringEditor() : base()
		{}
     }
}
