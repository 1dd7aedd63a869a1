using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using Calculation.Controls.Dialogs;
using Calculation.Database;
using Calculation.Service;
using Service;

namespace Calculation.Controls.Converters
{
	/// <summary>
	/// Base of the editors that pick one object of a section in LinkDialog; a cancelled dialog or
	/// an object of another kind keeps the old value.
	/// </summary>
	public abstract class RowSelectEditor : UITypeEditor
	{
		/// <summary>
		/// The section to pick from; null when there is none.
		/// </summary>
		protected abstract BaseChapter GetChapter(ITypeDescriptorContext context);

		/// <summary>
		/// The new value for the picked object, or null when the object does not fit.
		/// </summary>
		protected abstract object GetValue(DBObject row);

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			BaseChapter bc = GetChapter(context);
			if (bc != null)
			{
				using (LinkDialog fd = new LinkDialog(bc, IxsafenDateTime.MaxTime))
				{
					fd.MultiSelect = false;
					if (fd.ShowDialog() == DialogResult.OK && fd.SelectedRows.Count > 0)
					{
						object picked = GetValue(fd.SelectedRows[0]);
						if (picked != null)
							value = picked;
					}
				}
			}
			return value;
		}
	}
}
