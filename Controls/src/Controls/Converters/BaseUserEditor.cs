using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace Calculation.Controls.Converters
{
	/// <summary>
	/// Picks a user in UserSelectorDlg for a property that holds a user id. A picked group or an
	/// empty pick keeps the old value.
	/// </summary>
	public class BaseUserEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			if (context != null && context.PropertyDescriptor != null && context.PropertyDescriptor.IsReadOnly)
				return UITypeEditorEditStyle.None;
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			using (UserSelectorDlg dlg = new UserSelectorDlg())
			if (dlg.ShowDialog() == DialogResult.OK && dlg.SelectedUser != null)
				return dlg.SelectedUserId;
			return value;
		}
	}
}
