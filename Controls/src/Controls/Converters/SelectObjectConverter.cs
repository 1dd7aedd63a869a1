namespace Calculation.Controls.Converters
{
	/// <summary>
	/// Converter of an object picked by SelectObjectEditor: shows the object's text.
	/// </summary>
	public class SelectObjectConverter : DisplayTextConverter
	{
	}
}
