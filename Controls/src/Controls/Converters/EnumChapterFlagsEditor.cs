using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Calculation.Database;

namespace Calculation.Controls.Converters
{
	/// <summary>
	/// Edits a flags value of an enum section in a drop-down list of check boxes, one per item of
	/// the section; the value is the sum of the checked items.
	/// </summary>
	public class EnumChapterFlagsEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		/// <summary>
		/// The enum section of the edited property, found as EnumChapterConverter finds it.
		/// </summary>
		private static EnumChapter GetEnumChapter(ITypeDescriptorContext context)
		{
			if (context == null)
				return null;
			IElementWithProperties row = context.Instance as IElementWithProperties;
			if (row == null && context.Instance is Array && (context.Instance as Array).Length > 0)
				row = (context.Instance as Array).GetValue(0) as IElementWithProperties;

			PropertyTemplate pt = null;
			if (row != null && context.PropertyDescriptor != null)
				pt = row.GetPropertyTemplate(context.PropertyDescriptor.Name);
			Coefficient coeff = context.Instance as Coefficient;
			if (coeff != null)
				pt = (coeff.Property as Property).PropertyTemplate;

			if (pt != null && pt.PropertyChapters.Count > 0)
				return pt.PropertyChapters[0] as EnumChapter;
			return null;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			EnumChapter chapter = GetEnumChapter(context);
			IWindowsFormsEditorService edSvc = provider == null ? null : provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
			if (chapter == null || edSvc == null)
				return value;

			int n = value == null ? 0 : Convert.ToInt32(value);
			CheckedListBox list = new CheckedListBox();
			list.Size = new Size(200, 200);
			list.BorderStyle = BorderStyle.None;
			list.CheckOnClick = true;
			List<int> keys = new List<int>();
			foreach (KeyValuePair<int, EnumRow> kv in chapter.Items)
			{
				// Key 0 is no flag: every value would contain it.
				if (kv.Key == 0)
					continue;
				keys.Add(kv.Key);
				list.Items.Add(kv.Value.Caption, (n & kv.Key) == kv.Key);
			}
			edSvc.DropDownControl(list);

			int result = 0;
			for (int i = 0; i < keys.Count; i++)
				if (list.GetItemChecked(i))
					result |= keys[i];
			if (value is byte)
				return (byte)result;
			return result;
		}
	}
}
