using System.ComponentModel;
using Calculation.Database;
using Service;

namespace Calculation.Controls.Converters
{
	/// <summary>
	/// Picks the status schema of a section from the status schemas section.
	/// </summary>
	public class ChapterStatusEditor : RowSelectEditor
	{
		protected override BaseChapter GetChapter(ITypeDescriptorContext context)
		{
			ChapterElement chapter = context == null ? null : context.Instance as ChapterElement;
			if (chapter == null || chapter.Part == null)
				return null;
			return chapter.Part.FindChapter(GuidHelper.StatusSchema);
		}

		protected override object GetValue(DBObject row)
		{
			return row as StatusSchemaRow;
		}
	}
}
