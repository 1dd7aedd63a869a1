/*
 * Edits link properties in the property grid in one of two ways. When the property's template
 * points at a selection chapter, it shows a drop-down list of that chapter's rows sorted by
 * caption. Otherwise it opens a modal link dialog over the template's chapters, and holding Alt or
 * Ctrl while clicking bypasses the dialog. GetEditStyle chooses the button from whether the edited
 * objects, one or several, allow manual editing, then forces a drop-down for selection chapters.
 * The list closes on a click or on Enter through the editor service kept in its Tag.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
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
	internal class ObjectLinkEditor : UITypeEditor
	{
		/// <summary>
		/// With several objects selected, the first one's template decides the chapter; null comes
		/// back when that template has no selection chapter.
		/// </summary>
		public System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			SelectionChapter chapter = null;
			if (context!=null)
			{
				IElementWithProperties obj2 = context.Instance as IElementWithProperties;
				if (obj2 == null && !(context.Instance as Array).IsNull() && (context.Instance as Array).Length > 0)
					obj2 = (context.Instance as Array).GetValue(0) as IElementWithProperties;
        PropertyTemplate propTempl = obj2.GetPropertyTemplate(context.PropertyDescriptor.Name);
        chapter = propTempl.PropertyChapter as SelectionChapter;
      }

			if (chapter.IsNotNull())
			{
				ObjectBaseList bList = new ObjectBaseList();
				foreach (ObjectBase item in chapter.GetRows().ToList())
				{
					bList.Add(item);
				}
				// Rows are copied into an ObjectBaseList so they can be sorted by Caption
				// ascending before the grid sees them.
				bList.Sort("Caption", ListSortDirection.Ascending, false);
				return new System.ComponentModel.TypeConverter.StandardValuesCollection(bList);

			}
			else
				return null;
		}

		/// <summary>
		/// Shared by mouse click and Enter; the editor service comes from Tag, which EditValue
		/// sets, and closing the drop-down lets DropDownControl return.
		/// </summary>
		private void listBox_Click(object sender, EventArgs e)
		{
			ListBox box = sender as ListBox;
			if (box != null)
			{
				IWindowsFormsEditorService edSvc = box.Tag as IWindowsFormsEditorService;
				if (edSvc != null)
				{
					edSvc.CloseDropDown();
				}
			}
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			Property prop = null;
			PropertyTemplate propTempl = null;
			IElementWithProperties iOwner = context.Instance as IElementWithProperties;
			List<DBObject> dbObjects = new List<DBObject>();
			if (context.Instance is DBObject) dbObjects.Add(context.Instance as DBObject);
			if (context.Instance is IEnumerable<DBObject>) dbObjects.AddRange(context.Instance as IEnumerable<DBObject>);
			// With several selected objects, the first supplies the property template.
			if (dbObjects.Count > 0) iOwner = dbObjects[0] as IElementWithProperties;
			if (iOwner != null)
			{
				propTempl = iOwner.GetPropertyTemplate(context.PropertyDescriptor.Name);
				// In debug mode the property name, the new value, the stored database value and
				// the link value are written to debug output.
				if (Options.Instance.ViewOptions.DebugMode)
				{
					API.PrintOutputDebug(context.PropertyDescriptor.Name);
					API.PrintOutputDebug(Convert.ToString(value));
					API.PrintOutputDebug(Convert.ToString(iOwner.GetDBValue(context.PropertyDescriptor.Name)));
					API.PrintOutputDebug(iOwner.GetLinkValue(context.PropertyDescriptor.Name).ToString());
        }
			}
			// A Coefficient instance takes the template from its own Property, replacing any found
			// above.
			Coefficient oCoeff = context.Instance as Coefficient;
			if (oCoeff != null)
      {
				prop = oCoeff.Property;
				propTempl = prop.PropertyTemplate;
      }

			if (propTempl != null)
			{
				SelectionChapter chapter1 = null;
				if (context != null)
				{
					IElementWithProperties obj2 = context.Instance as IElementWithProperties;
					if (obj2 == null && !(context.Instance as Array).IsNull() && (context.Instance as Array).Length > 0)
						obj2 = (context.Instance as Array).GetValue(0) as IElementWithProperties;
					chapter1 = propTempl.PropertyChapter as SelectionChapter;
				}

				if (chapter1.IsNotNull())
				{
					IWindowsFormsEditorService edSvc = null;
					if (provider.IsNotNull())
					{
						edSvc = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
					}

					if (edSvc.IsNotNull())
					{
						ListBox lBox = new ListBox();
						lBox.Size = new Size(120, 200);
						lBox.BorderStyle = BorderStyle.None;
						lBox.Click += new EventHandler(listBox_Click);
						lBox.KeyPress += new KeyPressEventHandler(listBox_KeyPress);
						lBox.KeyDown += new KeyEventHandler(listBox_KeyDown);
						lBox.Tag = edSvc;
						System.Collections.ICollection values = GetStandardValues(context);
						if (!values.IsNull())
						{
							ArrayList vals = new ArrayList(values);
							// ListBox items cannot be null, so null entries are removed before the
							// values are added.
							vals.Remove(null);
							Object[] objectArray = new Object[vals.Count];
							vals.CopyTo(objectArray);
							lBox.Items.AddRange(objectArray);
						}
						// The current value is preselected; DropDownControl blocks until the list
						// closes, and an empty selection keeps the old value.
						lBox.SelectedItem = value;
						edSvc.DropDownControl(lBox);
						if (lBox.SelectedItem.IsNotNull())
							value = lBox.SelectedItem;
					}
				}
				else
				{
					// Alt returns the value untouched without a dialog; Ctrl opens the current
					// row's card, or shows a message when no object is set, and also leaves the
					// value unchanged.
					if (Control.ModifierKeys == Keys.Alt)
					{
						return value;
					}
					else if (Control.ModifierKeys == Keys.Control)
					{
						if (value != null) CardForm.Execute(value as Row, false);
						else IxsafenMessage.ShowInformation("Объект не задан");
						return value;
					}
					BaseChapterList chapters = propTempl.PropertyChapters;
					if (chapters.IsNotNull() && chapters.Count > 0)
					{
						// Only one row may be picked; OK with nothing selected clears the link.
						using (LinkDialog dialog = new LinkDialog(chapters, IxsafenDateTime.MaxTime))
						{
							dialog.MultiSelect = false;
							if (dialog.ShowDialog() == DialogResult.OK)
							{
								// The object the property already has, picked again, leaves the value as it is.
								if (dialog.SelectedRows.Count == 0) value = null;
								else if (!ObjectBase.IsEquals(dialog.SelectedRows[0] as ObjectBase, value as ObjectBase)) value = dialog.SelectedRows[0];
							}
						}
					}
				}
			}
			return value;
		}

		private void listBox_KeyDown(object sender, KeyEventArgs e)
		{

		}
		private void listBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Enter commits the highlighted row exactly like a click.
			if (e.KeyChar == '\r')
			{
				listBox_Click(sender, null);
			}
		}

		/// <summary>
		/// Starts from None and raises it to Modal only for objects that allow manual editing; a
		/// selection chapter then overrides everything with DropDown.
		/// </summary>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			UITypeEditorEditStyle style = UITypeEditorEditStyle.None;

			List<DBObject> dbObjects = new List<DBObject>();
			if (context.Instance is DBObject) dbObjects.Add(context.Instance as DBObject);
			if (context.Instance is IEnumerable<DBObject>) dbObjects.AddRange(context.Instance as IEnumerable<DBObject>);
			if (dbObjects.Count > 0)
      {
				bool flag = false;
				foreach (DBObject item in dbObjects)
				{
					if (item is ObjectBase)
          {
						ObjectBase objectBase = item as ObjectBase;
						if (objectBase.CanManualEdit())
            {
							style = UITypeEditorEditStyle.Modal;
            }
						else flag = true;

          }

					if (item is BaseLink)
          {
						BaseLink link = item as BaseLink;						
						if (link.Row != null && link.Row.CanManualEdit())
            {
							style = UITypeEditorEditStyle.Modal;
            }
						else
            {						
							flag = true;
            }

          }
        }
				// One object that forbids manual editing turns a whole multi-selection to None;
				// with two objects where only the first is editable, the result is None.
				if (flag) style = UITypeEditorEditStyle.None;

      }
      if (context != null)
			{
				// A single ObjectBase or BaseLink instance that allows manual editing is set to
				// Modal here, even if the list check above gave None.
				if (context.Instance is ObjectBase)
				{
					ObjectBase objectBase = context.Instance as ObjectBase;

					if (objectBase.CanManualEdit())
					{
						style = UITypeEditorEditStyle.Modal;
					}
				}
				if (context.Instance is BaseLink)
				{
					BaseLink objectBase = context.Instance as BaseLink;

					if (objectBase.Row != null && objectBase.Row.CanManualEdit())
					{
						style = UITypeEditorEditStyle.Modal;
					}
				}
			}

			SelectionChapter chapter1 = null;
			if (context != null)
			{
				IElementWithProperties obj2 = context.Instance as IElementWithProperties;
				if (obj2 == null && !(context.Instance as Array).IsNull() && (context.Instance as Array).Length > 0)
					obj2 = (context.Instance as Array).GetValue(0) as IElementWithProperties;
        if (obj2 != null)        {
					PropertyTemplate propTempl = obj2.GetPropertyTemplate(context.PropertyDescriptor.Name);
					chapter1 = propTempl.PropertyChapter as SelectionChapter;
				}
			}

			// DropDown wins even when manual editing is refused, so selection chapters always show
			// the list.
			if (chapter1.IsNotNull())
			{
				style = UITypeEditorEditStyle.DropDown;
			}

			return style;
		}

		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// Draws a frame and the image of the row's chapter; a row without a chapter gets only the
		/// frame.
		/// </summary>
		public override void PaintValue(PaintValueEventArgs e)
		{
			if (e.Value is ObjectBase)
			{
				Rectangle rect = e.Bounds;
				rect.Width--;
				rect.Height--;
				e.Graphics.DrawRectangle(SystemPens.WindowFrame, rect);
				ObjectBase objectBase = e.Value as ObjectBase;
				if (objectBase.IsNotNull() && objectBase.Chapter.IsNotNull())
					e.Graphics.DrawImage(objectBase.Chapter.Image as Image, e.Bounds);
			}
		}
	}
}
