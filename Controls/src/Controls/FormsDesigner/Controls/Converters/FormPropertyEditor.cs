/*
 * Modal property editor that opens the property selection dialog and returns the name of the
 * chosen property. The edited control's form control supplies the chapter and row that seed the
 * dialog, but only when that chapter has properties. Value painting is reported as unsupported.
 */
namespace Calculation.Controls.FormsDesigner.Controls.Converters
{
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Drawing.Design;
	using Calculation.Database;
	using Calculation.Database.Filters;
	using global::Controls.Dialogs;
	using System.Windows.Forms;

	/// <summary>
	/// Диалог выбора видимого свойства
	/// </summary>
	internal class FormPropertyEditor : UITypeEditor
	{
		/// <inheritdoc/>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			var formControl = context.Instance as FormsDesigner.Controls.BaseFormControl;
			// With several controls selected, only the first one seeds the dialog.
			if (context.Instance is Array)
			{
				formControl = (context.Instance as Array).GetValue(0) as FormsDesigner.Controls.BaseFormControl;
			}

			BaseChapter chapter = null;
			DBObject row = null;
			if (formControl != null && formControl.FormControl != null)
			{
				// A chapter with no properties leaves both chapter and row null, so the dialog
				// opens without them.
				if (formControl.FormControl.Chapter.Properties.Count > 0)
				{
					chapter = formControl.FormControl?.Chapter;
					row = formControl.FormControl?.Row;
				}
			}
			var dialog = new SelectPropertiesDialog(Part.ActivePart, row, null, global::Controls.Filters.SelectType.All, chapter);
			dialog.SystemDialog = true;
			// Only OK with at least one selection changes the value. When several properties are
			// selected, only the first name is returned.
			if (dialog.ShowDialog() == DialogResult.OK)
				if (dialog.Selected.Count > 0)
				return dialog.Selected[0].Name;
			return value;
		}

		/// <inheritdoc/>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		/// <inheritdoc/>
		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return false;
		}

		/// <inheritdoc/>
		public override void PaintValue(PaintValueEventArgs e)
		{
			// Рисуем рамку вокруг ячейки грида
			var rect = e.Bounds;
			// Shrinking by one pixel keeps the frame inside the bounds, because DrawRectangle
			// covers width plus one pixels.
			rect.Width--;
			rect.Height--;
			e.Graphics.DrawRectangle(System.Drawing.SystemPens.WindowFrame, rect);
		}
	}
}
