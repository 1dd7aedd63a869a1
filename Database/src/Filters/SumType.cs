namespace Calculation.Database.Filters
{
	/// <summary>
	/// Where a column shows its total: under the column, in the group footers, or both.
	/// </summary>
	public enum SumType
	{
		None = 0,
		Column = 1,
		Group = 2,
		Both = 3
	}
}
