namespace Calculation.Controls.Converters
{
	/// <summary>
	/// Editor of the owner of an object (a user id); picks as BaseUserEditor does.
	/// </summary>
	public class OwnerUserEditor : BaseUserEditor
	{
	}
}
