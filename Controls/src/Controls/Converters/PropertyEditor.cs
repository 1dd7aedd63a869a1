using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Calculation.Database;

namespace Calculation.Controls.Converters
{
	/// <summary>
	/// Picks a property name of the section being edited, or of the section of the edited form
	/// control (its Chapter property).
	/// </summary>
	public class PropertyEditor : ListDropDownEditor
	{
		protected override ICollection GetValues(ITypeDescriptorContext context)
		{
			if (context == null || context.Instance == null)
				return null;
			BaseChapter chapter = context.Instance as BaseChapter;
			if (chapter == null)
			{
				PropertyDescriptor pd = TypeDescriptor.GetProperties(context.Instance)["Chapter"];
				if (pd != null)
					chapter = pd.GetValue(context.Instance) as BaseChapter;
			}
			ChapterElement element = chapter as ChapterElement;
			if (element == null)
				return null;
			List<string> names = new List<string>();
			foreach (PropertyTemplate pt in element.Properties)
				names.Add(pt.Name);
			return names;
		}
	}
}
