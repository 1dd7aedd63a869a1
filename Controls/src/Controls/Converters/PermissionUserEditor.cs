using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using Calculation.Database;

namespace Calculation.Controls.Converters
{
	/// <summary>
	/// Picks the user or the group that a permission applies to.
	/// </summary>
	public class PermissionUserEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			using (UserSelectorDlg dlg = new UserSelectorDlg())
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				// A group is a User too, so either kind of node is taken.
				User user = dlg.usersTree.SelectedTag as User;
				if (user != null)
					return user;
			}
			return value;
		}
	}
}
