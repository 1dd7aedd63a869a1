using System.Collections;
using System.ComponentModel;
using Calculation.Database;

namespace Calculation.Controls.Converters
{
	/// <summary>
	/// Picks the parent of a link template among the default links of its configuration.
	/// </summary>
	public class LinkTemplateParentEditor : ListDropDownEditor
	{
		protected override ICollection GetValues(ITypeDescriptorContext context)
		{
			LinkTemplate lt = context == null ? null : context.Instance as LinkTemplate;
			if (lt == null || lt.ParentChapter == null || lt.ParentChapter.Config == null || lt.ParentChapter.Config.AllChapters == null)
				return null;
			return lt.ParentChapter.Config.AllChapters.DefaultLinks;
		}
	}
}
