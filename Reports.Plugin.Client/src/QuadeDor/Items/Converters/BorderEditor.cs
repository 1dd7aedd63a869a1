/*
 * Property-grid editors for border settings. Each EditValue first gets the
 * IWindowsFormsEditorService from the provider. The modal editor works on a copy of the Border in
 * a dialog. The lines editor shows a BorderSample drop-down that changes the Lines flags of the
 * owning Border directly. The line-style editor shows a LineStyleControl drop-down and returns
 * whatever style it holds when the drop-down closes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;
using QuadeDor.Controls;
using QuadeDor.Forms;
using QuadeDor.UI;
using System.Windows.Forms.Design;

namespace QuadeDor.Items.Converters
{
	/// <summary>
	/// Modal editor for Border values; values that are not a Border are returned unchanged.
	/// </summary>
	public class BorderEditor: UITypeEditor
	{
		IWindowsFormsEditorService edSvc;

		public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

        /// <summary>
        /// Вызов окна границ
        /// </summary>
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object Value)
		{
			edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			Border b = Value as Border;
			if (b != null) return EditBorder(b);
			else return Value;
		}

		/// <summary>
		/// The dialog edits a clone, so Cancel or closing the form leaves the caller's Border
		/// untouched and returns that same instance; only OK returns the edited clone.
		/// </summary>
		public static Border EditBorder(Border border)
		{
			using (BorderEditorForm frm = new BorderEditorForm())
			{
				frm.Border = border.Clone();
				if (frm.ShowDialog() == DialogResult.OK)
					return frm.Border;
			}
			return border;
		}
	}

	/// <summary>
	/// Edits the Lines flags of the Border that owns the property, taken from the context rather
	/// than from the passed value.
	/// </summary>
	class BorderLinesEditor:UITypeEditor
	{
		IWindowsFormsEditorService edSvc;

		public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		private void selector_ToggleLine(object sender, ToggleLineEventArgs e)
		{

			// Sets or clears only the toggled flag; for example, Lines = Top|Left with Left
			// toggled off gives Top.
			if (e.Toggle)
				e.Border.Lines = e.Border.Lines | e.Line;
			else
				e.Border.Lines = e.Border.Lines & ~e.Line;
		}

		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object Value)
		{
			edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			Border border = null;
			// A single selection gives the Border itself; a multi-selection gives an object array,
			// and only its first element is edited.
			if (context != null)
			{
				if (context.Instance is Border) border = context.Instance as Border;
				else if (context.Instance is object[]) border = ((object[])context.Instance)[0] as Border;
			}
			if (border != null)
			{
				BorderSample selector = new BorderSample();
				selector.Border = border;
				selector.ToggleLine += new ToggleLineEventHandler(selector_ToggleLine);
				// DropDownControl blocks until the drop-down closes, and toggles have already been
				// written to the border by then, so its current Lines becomes the property value.
				edSvc.DropDownControl(selector);

				return border.Lines;
			}
			else
				return Value;
		}
	}

	class LineStyleEditor: UITypeEditor
	{
		IWindowsFormsEditorService edSvc;

		public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		/// <summary>
		/// Closing the drop-down ends the blocking DropDownControl call in EditValue, so a single
		/// pick both selects and commits the style.
		/// </summary>
		private void ls_StyleSelected(object sender, EventArgs e)
		{
			edSvc.CloseDropDown();
		}

		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object Value)
		{
			edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			LineStyleControl ls = new LineStyleControl();
			// Value is unboxed straight to LineStyle, so a null or non-LineStyle value throws
			// here.
			ls.Style = (LineStyle)Value;
			ls.LineWidth = 2;
			ls.StyleSelected += new EventHandler(ls_StyleSelected);
			edSvc.DropDownControl(ls);
			return ls.Style;
		}
	}
}
