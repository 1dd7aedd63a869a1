namespace Calculation.Database.Filters
{
	/// <summary>
	/// Column filter of an object grid.
	/// </summary>
	public class ObjectColumnFilter : BaseObjectLinkColumnFilter
	{
	}
}
