/*
 * Edits an object's chapter property in the property grid by letting the user pick a chapter from
 * a modal tree dialog. EditValue takes the object from the grid context and opens the dialog on
 * its current chapter with the tree fully expanded. The picked chapter is returned only when it
 * holds the same data type as the current one; otherwise the old value comes back unchanged.
 * PaintValue draws a framed thumbnail of the chapter's image next to the value.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Xml.Serialization;
using Calculation;
using Calculation.Database;
using Calculation.BaseControls;
using Calculation.Service;
using Calculation.Controls.Dialogs;
using Service;

namespace Calculation.Controls.Converters
{
	internal class ObjectChapterEditor : UITypeEditor
	{
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			ObjectBase objectBase = context.Instance as ObjectBase;

			// When several objects are edited at once, Instance is an array, and only its first
			// element decides which chapter the dialog starts from.
			if (objectBase == null && context.Instance is Array)
				objectBase = (context.Instance as Array).GetValue(0) as ObjectBase;

			if (objectBase != null && objectBase.Chapter != null)
			{
				ChapterSelectorDlg dlg = new ChapterSelectorDlg(objectBase.Chapter.IChapter, false);
				dlg.ConfigTree.ExpandAll();
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					BaseChapter selectedChapter = dlg.ConfigTree.SelectedChapter;

					Type selType = selectedChapter.GetDataType();
					Type contracChapType = objectBase.Chapter.GetDataType();

					// A null data type on either side, or two different types, rejects the pick,
					// so a cancelled or mismatched choice leaves the property as it was.
					if (selType != null && contracChapType != null && selType.Equals(contracChapType))
					{
						value = selectedChapter;
					}
				}
				// Dispose runs after both OK and Cancel, because ShowDialog does not dispose a
				// modal form.
				dlg.Dispose();
			}
			return value;
		}
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			// A read-only property gets no edit button at all.
			if (context.PropertyDescriptor.IsReadOnly)
				return UITypeEditorEditStyle.None;
			else
				return UITypeEditorEditStyle.Modal;
		}

		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override void PaintValue(PaintValueEventArgs e)
		{
			if (e.Value is BaseChapter)
			{
				Rectangle rect = e.Bounds;
				// DrawRectangle covers Width+1 by Height+1 pixels, so shrinking each by one keeps
				// the frame's right and bottom edges inside Bounds.
				rect.Width--;
				rect.Height--;
				e.Graphics.DrawRectangle(SystemPens.WindowFrame, rect);
				e.Graphics.DrawImage((e.Value as BaseChapter).Image as Image, e.Bounds);
			}
		}
	}
}
