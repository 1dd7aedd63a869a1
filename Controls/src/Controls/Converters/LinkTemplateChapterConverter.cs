namespace Calculation.Controls.Converters
{
	/// <summary>
	/// Converter of the child section of a link template: shows its caption.
	/// </summary>
	public class LinkTemplateChapterConverter : DisplayTextConverter
	{
	}
}
