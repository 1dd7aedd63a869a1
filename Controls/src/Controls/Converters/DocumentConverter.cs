namespace Calculation.Controls.Converters
{
	/// <summary>
	/// Converter of a document's file name: shows the name; the file is chosen through DocumentEditor.
	/// </summary>
	public class DocumentConverter : DisplayTextConverter
	{
	}
}
