/*
 * Opens a modal dialog that edits a template list in place and always returns the same list
 * object. The list therefore has to be changed by the dialog itself, and the dialog's result makes
 * no difference. The item type comes from the list's int indexer through reflection, and the
 * config comes from the chapter being edited, or is null otherwise.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Serialization;
using Calculation;
using Calculation.Database;
using Calculation.BaseControls;
using Calculation.Service;
using Calculation.Controls;
using Calculation.Controls.Dialogs;
using Service;

namespace Calculation.Controls.Converters
{
	internal class PropertyTemplatesEditor : UITypeEditor
	{
		protected virtual Type GetItemType(IList coll)
		{
			// For a list whose this[int] returns T, the public indexer property named Item gives
			// T.
			PropertyInfo piItem = coll.GetType().GetProperty("Item", new Type[] { typeof(int) });
			return (piItem.PropertyType);
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// A null list returns null without opening the dialog.
			if (value == null)
				return null;

			IList coll = (IList)value;
			Type itemType = GetItemType(coll);
			Config config = null;
			Chapter currentChapter = context.Instance as Chapter;
			if (currentChapter != null)
			{
				config = currentChapter.Config;
			}

			// A list that is not a PropertyTemplateList reaches the dialog as null, since the as
			// cast is used.
			PropTemplatesEditorDlg ed = new PropTemplatesEditorDlg(coll as PropertyTemplateList, itemType, config);


			if (ed.ShowDialog() == DialogResult.OK)
			{
			}
			ed.Dispose();

			return value;
		}
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			// Painting is off, so the grid does not call PaintValue.
			return false;
		}

		public override void PaintValue(PaintValueEventArgs e)
		{
			Rectangle rect = e.Bounds;
			rect.Width--;
			rect.Height--;
			e.Graphics.DrawRectangle(SystemPens.WindowFrame, rect);
		}
	}
}
