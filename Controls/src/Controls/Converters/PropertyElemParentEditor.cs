using System.Collections;
using System.ComponentModel;
using Calculation.Database;

namespace Calculation.Controls.Converters
{
	/// <summary>
	/// Picks the parent of a property template among the default templates of its configuration;
	/// the template takes the picked parent's settings.
	/// </summary>
	public class PropertyElemParentEditor : ListDropDownEditor
	{
		protected override ICollection GetValues(ITypeDescriptorContext context)
		{
			PropertyTemplate pt = context == null ? null : context.Instance as PropertyTemplate;
			if (pt == null)
				return null;
			if (pt.Chapter != null && pt.Chapter.Config != null && pt.Chapter.Config.AllChapters != null)
				return pt.Chapter.Config.AllChapters.DefaultProps;
			if (pt.LinkTemplate != null && pt.LinkTemplate.ParentChapter != null && pt.LinkTemplate.ParentChapter.Config != null
				&& pt.LinkTemplate.ParentChapter.Config.AllChapters != null)
				return pt.LinkTemplate.ParentChapter.Config.AllChapters.DefaultProps;
			return null;
		}

		public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			// Parent has no setter, so the grid opens only a modal editor for it; the pick is
			// stored through AssignParent.
			return System.Drawing.Design.UITypeEditorEditStyle.Modal;
		}

		protected override object SetValue(ITypeDescriptorContext context, object item)
		{
			PropertyTemplate pt = context.Instance as PropertyTemplate;
			pt.AssignParent(item as PropertyTemplate, true);
			return pt.Parent;
		}
	}
}
