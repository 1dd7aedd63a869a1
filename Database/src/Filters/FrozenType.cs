namespace Calculation.Database.Filters
{
	/// <summary>
	/// The side a column stays fixed at while the grid scrolls; values match the grid's own.
	/// </summary>
	public enum FrozenType
	{
		None = 0,
		Left = 1,
		Right = 2
	}
}
