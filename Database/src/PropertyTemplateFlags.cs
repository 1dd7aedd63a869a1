namespace Calculation.Database
{
	/// <summary>
	/// Flags of a property template.
	/// </summary>
	[System.Flags]
	public enum PropertyTemplateFlags
	{
		Normal = 0
	}
}
