namespace Calculation.Controls.Converters
{
	/// <summary>
	/// Converter of the section of an object: shows the section's caption.
	/// </summary>
	public class ObjectChapterConverter : DisplayTextConverter
	{
	}
}
