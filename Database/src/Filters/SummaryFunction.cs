namespace Calculation.Database.Filters
{
	/// <summary>
	/// The aggregate a column total computes; values match the grid's summary types.
	/// </summary>
	public enum SummaryFunction
	{
		Sum = 0,
		Min = 1,
		Max = 2,
		Count = 3,
		Average = 4
	}
}
