using System.Collections;
using System.ComponentModel;
using Calculation.Database;

namespace Calculation.Controls.Converters
{
	/// <summary>
	/// Picks the context (area of use) of a section among the default contexts of its part.
	/// </summary>
	public class ChapterContextEditor : ListDropDownEditor
	{
		protected override ICollection GetValues(ITypeDescriptorContext context)
		{
			ChapterElement chapter = context == null ? null : context.Instance as ChapterElement;
			if (chapter == null || chapter.Part == null || chapter.Part.Config == null || chapter.Part.Config.AllChapters == null)
				return null;
			return chapter.Part.Config.AllChapters.DefaultContexts;
		}
	}
}
