/*
 * A property grid editor that opens a modal part-picker dialog for an ObjectBase and returns the
 * chosen part's Id as the new property value.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using Calculation.Database;
using Calculation.Controls.Dialogs;

namespace Calculation.Controls.Converters
{
	/// <summary>
	/// Редактор для свойства типа Part
	/// </summary>
	class PartIdEditor : UITypeEditor
    {
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// When several objects are selected at once, the grid passes an array, and only
			// element 0's PartId seeds the dialog's preselection.
			ObjectBase obj = context.Instance as ObjectBase;
			if (obj == null && context.Instance is Array)
				obj = (context.Instance as Array).GetValue(0) as ObjectBase;

			if (obj != null)
			{
				Part part = PartSelectorDlg.Execute(DataSchema.Instance.Parts, DataSchema.Instance.Parts.FindById(obj.PartId) as Part);
				if (part != null)
				{
					return part.Id;
				}
			}
			// If the dialog is cancelled, or no ObjectBase is found, the original value comes back
			// unchanged.
			return value;
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			if (context.PropertyDescriptor.IsReadOnly)
				return UITypeEditorEditStyle.None;
			else
				return UITypeEditorEditStyle.Modal;
		}

		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return false;
		}

		public override void PaintValue(PaintValueEventArgs e)
		{
			if (e.Value is BaseChapter)
			{
				Rectangle rect = e.Bounds;
				// Shrinking by one pixel keeps DrawRectangle's outline, which extends one pixel
				// past Width and Height, inside e.Bounds.
				rect.Width--;
				rect.Height--;
				e.Graphics.DrawRectangle(SystemPens.WindowFrame, rect);
				e.Graphics.DrawImage((e.Value as BaseChapter).Image as Image, e.Bounds);
			}
		}
	}
}
