using System.Windows.Forms;
using ActiproSoftware.Text;
using Calculation.Controls.FormsDesigner.Controls;


namespace Calculation.Controls.FormsDesigner.SystemControls
{
	public partial class DocumentEditor : FormUserControl
	{

        #region .  Fields  .
		#endregion

		#region .  ctor  .
		#endregion

		#region .  Methods  .
		#endregion
	}
}
