namespace Calculation.Controls.Converters
{
	/// <summary>
	/// Converter of the sections of a property: shows their captions.
	/// </summary>
	public class ChapterConverter : DisplayTextConverter
	{
	}
}
