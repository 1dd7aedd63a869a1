using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace Calculation.Controls.Converters
{
	/// <summary>
	/// Picks the group of a user in UserSelectorDlg, which then lists groups only.
	/// </summary>
	public class UserGroupEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			using (UserSelectorDlg dlg = new UserSelectorDlg(false))
			if (dlg.ShowDialog() == DialogResult.OK && dlg.usersTree.SelectedUsersGroup != null)
				return dlg.usersTree.SelectedUsersGroup;
			return value;
		}
	}
}
