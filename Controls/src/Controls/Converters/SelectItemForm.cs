/*
 * Property-grid editors that open a modal dialog from the value's button and return what the
 * dialog selected, or the value unchanged when the dialog is cancelled or its precondition fails.
 * SelectObjectEditor picks a row from a link dialog over the active part's chapters. ChapterEditor
 * and LinkTemplateChapterEditor pick a chapter from a tree, scoped by the PropertyTemplate or
 * LinkTemplate being edited. FilterEditor reopens a property-selection dialog for an object-link
 * filter. The two chapter editors also draw the chapter's image in the grid's small value box.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using Calculation.BaseControls;
using Calculation.Database;
using System;
using Calculation.Database.Filters;
using Controls.Filters;
using Service;
using Calculation.Controls.Dialogs;
using System.Windows.Forms.Design;
using System.ComponentModel.Design;

namespace Calculation.Controls.Converters
{
	class SelectObjectEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// Only an OK result changes the value: OK with no selected row returns null and clears
			// the property, while Cancel keeps the previous value.
			using (LinkDialog dlg = new LinkDialog(Part.ActivePart.Config.AllChapters, IxsafenDateTime.MaxTime))
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				if (dlg.SelectedRows.Count > 0)
					value = dlg.SelectedRows[0];
				else
					value = null;
			}
			return value;
		}
		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return true;
		}
	}
	class ChapterEditor : UITypeEditor
	{
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// context.Instance is the object whose property is being edited; a PropertyTemplate
			// scopes the choice to its chapter's config, and any other instance falls back to the
			// active part's config.
			PropertyTemplate pt = context.Instance as PropertyTemplate;
			if (pt != null)
			{
				// A template without a chapter has no config to pick from, so the value is
				// returned unchanged.
				if (pt.Chapter != null)
				{
					BaseChapterList chapters = pt.Chapter.Config.AllChapters.Chapters;
					// Enum-typed properties may only point at chapters under the config's enum
					// chapter, so the list is narrowed to those.
					if (pt.Type == PropertyType.ptEnum)
						chapters = pt.Chapter.Config.EnumChapter.Chapters;

					using (ChapterSelectorDlg dlg = new ChapterSelectorDlg(chapters, pt.Chapter.Config, true))
					if (dlg.ShowDialog() == DialogResult.OK)
						value = dlg.ConfigTree.SelectedChapter;
				}
			}
			else
			{
				// ApplicationOptions.DebugMode is passed as the flag argument here, while the
				// template branch always passes true.
				using (ChapterSelectorDlg dlg = new ChapterSelectorDlg(Part.ActivePart.Config, ApplicationOptions.DebugMode))
				if (dlg.ShowDialog() == DialogResult.OK)
					value = dlg.ConfigTree.SelectedChapter;
			}
			return value;
		}
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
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
				// The frame is drawn one pixel smaller than the bounds because DrawRectangle's
				// outline reaches one pixel past the given width and height, which would clip the
				// right and bottom edges.
				Rectangle rc = e.Bounds;
				rc.Width--;
				rc.Height--;
				e.Graphics.DrawRectangle(SystemPens.WindowFrame, rc);
				// The image is stretched over the full bounds, on top of the frame.
				if ((e.Value as BaseChapter).Image != null)
					e.Graphics.DrawImage((e.Value as BaseChapter).Image as Image, e.Bounds);
			}
		}
	}
	class FilterEditor : UITypeEditor
	{
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// Only object-link filters are edited; any other value, including null, is returned as
			// is.
			if (value is BaseObjectLinkColumnFilter)
			{
				BaseObjectLinkColumnFilter filter = value as BaseObjectLinkColumnFilter;
				BaseChapter objChapter = context.Instance as BaseChapter;
				// A LinkGridColumnFilter widens the selection type from Object to All; every other
				// object-link filter stays at Object.
				SelectType type = SelectType.Object;
				if (value is LinkGridColumnFilter)
				{
					type = SelectType.All;
				}
				if (objChapter != null)
				{
					DBObject obj = null;
					// When the chapter has a real data type, a fresh instance of it is created
					// through its parameterless constructor and handed to the dialog; otherwise
					// null is passed.
					if (objChapter.GetRealDataType() != null)
					{
						obj = Activator.CreateInstance(objChapter.GetRealDataType()) as DBObject;
					}
					using (SelectProperties dlg = new SelectProperties(DataSchema.Instance.ActivePart, obj, filter, (List<Prop>)null, type, objChapter, (LinkTemplate)null))
					{
						dlg.SystemDialog = true;
						// The dialog is owned by the service's main form; on OK its Filter
						// replaces the edited value, otherwise the filter passed in is returned.
						if (dlg.ShowDialog(ServiceManager.Instance.MainForm) == DialogResult.OK)
						{
							return dlg.Filter;
						}
					}
				}
			}
			return value;
		}
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}
		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return false;
		}
		public override void PaintValue(PaintValueEventArgs e)
		{
		}
	}
	class LinkTemplateChapterEditor : UITypeEditor
	{
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			LinkTemplate linkTemplate = context.Instance as LinkTemplate;
			if (linkTemplate != null && linkTemplate.ParentChapter != null)
			{
				// Unlike ChapterEditor, the chapters come from the config's main chapter and the
				// flag is false.
				using (ChapterSelectorDlg dlg = new ChapterSelectorDlg(linkTemplate.ParentChapter.Config.MainChapter.Chapters, linkTemplate.ParentChapter.Config, false))
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					value = dlg.ConfigTree.SelectedChapter;
				}
			}
			return value;
		}
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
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
				Rectangle rc = e.Bounds;
				rc.Width--;
				rc.Height--;
				e.Graphics.DrawRectangle(SystemPens.WindowFrame, rc);
				if ((e.Value as BaseChapter).Image != null)
					e.Graphics.DrawImage((e.Value as BaseChapter).Image as Image, e.Bounds);
			}
		}
	}
}
