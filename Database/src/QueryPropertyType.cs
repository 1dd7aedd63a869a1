namespace Calculation.Database
{
	/// <summary>
	/// Column a property condition compares against.
	/// </summary>
	public enum QueryPropertyType
	{
		StringValue = 0,
		DoubleValue = 1,
		LinkValue = 2
	}
}
