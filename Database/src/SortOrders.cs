namespace Calculation.Database
{
	/// <summary>
	/// Sort direction of a SortCondition.
	/// </summary>
	public enum SortOrders
	{
		ASC = 0,
		DESC = 1,
		Descending = 1
	}
}
