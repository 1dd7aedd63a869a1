using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using Calculation.Database;

namespace Calculation.Controls.Converters
{
	/// <summary>
	/// Edits a formula or a script in a dialog. The dialog shows the short editor form of the
	/// helper calls (ScriptHelper.ToEditor); the stored text gets the full form back.
	/// </summary>
	public class FormulaEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			using (FormulaEditorDialog dlg = new FormulaEditorDialog())
			{
				if (context != null && context.PropertyDescriptor != null)
					dlg.Text = context.PropertyDescriptor.DisplayName;
				dlg.Script = ScriptHelper.ToEditor(value as string);
				if (dlg.ShowDialog() == DialogResult.OK)
					return ScriptHelper.FromEditor(dlg.Script);
			}
			return value;
		}
	}
}
