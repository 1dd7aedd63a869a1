using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Calculation.Controls.Converters
{
	/// <summary>
	/// Base of the editors that pick the value from a list: a drop-down list, or a dialog for an
	/// editor whose style is Modal. A click or Enter takes the highlighted item; closing the list
	/// otherwise keeps the old value.
	/// </summary>
	public abstract class ListDropDownEditor : UITypeEditor
	{
		/// <summary>
		/// The values to pick from; null when the edited object offers none.
		/// </summary>
		protected abstract ICollection GetValues(ITypeDescriptorContext context);

		/// <summary>
		/// Stores the picked item; returns the new value of the property.
		/// </summary>
		protected virtual object SetValue(ITypeDescriptorContext context, object item)
		{
			return item;
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			if (context != null && context.PropertyDescriptor != null && context.PropertyDescriptor.IsReadOnly)
				return UITypeEditorEditStyle.None;
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			IWindowsFormsEditorService edSvc = null;
			if (provider != null)
				edSvc = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
			ICollection values = GetValues(context);
			if (values == null)
				return value;

			if (GetEditStyle(context) == UITypeEditorEditStyle.Modal)
			{
				using (ListSelectDialog dlg = new ListSelectDialog(values, value))
				if (dlg.ShowDialog() == DialogResult.OK && dlg.SelectedItem != null)
					value = SetValue(context, dlg.SelectedItem);
				return value;
			}
			if (edSvc == null)
				return value;

			ListBox lBox = new ListBox();
			lBox.Size = new Size(200, 200);
			lBox.BorderStyle = BorderStyle.None;
			foreach (object item in values)
				if (item != null)
					lBox.Items.Add(item);
			lBox.SelectedItem = value;
			bool picked = false;
			lBox.Click += delegate { picked = true; edSvc.CloseDropDown(); };
			lBox.KeyPress += delegate(object sender, KeyPressEventArgs e)
			{
				if (e.KeyChar == '\r')
				{
					picked = true;
					edSvc.CloseDropDown();
				}
			};
			edSvc.DropDownControl(lBox);
			if (picked && lBox.SelectedItem != null)
				value = SetValue(context, lBox.SelectedItem);
			return value;
		}
	}
}
