namespace Calculation.Controls.Converters
{
	/// <summary>
	/// Editor of the user who created or changed an object or a link (a user id); picks as
	/// BaseUserEditor does.
	/// </summary>
	public class EditUserEditor : BaseUserEditor
	{
	}
}
