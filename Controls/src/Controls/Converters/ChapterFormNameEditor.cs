using System.ComponentModel;
using Calculation.Database;
using Service;

namespace Calculation.Controls.Converters
{
	/// <summary>
	/// Picks the form of a section from the forms section; the name of the picked form is the new
	/// value.
	/// </summary>
	public class ChapterFormNameEditor : RowSelectEditor
	{
		protected override BaseChapter GetChapter(ITypeDescriptorContext context)
		{
			return DataSchema.Instance.ActivePart.FindChapter(GuidHelper.Forms);
		}

		protected override object GetValue(DBObject row)
		{
			FormBase fb = row as FormBase;
			return fb != null ? fb.Name : null;
		}
	}
}
