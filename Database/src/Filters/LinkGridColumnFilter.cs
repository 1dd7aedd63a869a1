namespace Calculation.Database.Filters
{
	/// <summary>
	/// Column filter of a link grid.
	/// </summary>
	public class LinkGridColumnFilter : BaseObjectLinkColumnFilter
	{
	}
}
