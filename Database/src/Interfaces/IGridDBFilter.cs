namespace Calculation.Database.Interfaces
{
	/// <summary>
	/// Grid filter that narrows the database query itself.
	/// </summary>
	public interface IGridDBFilter
	{
		void AddFilter(Query q);
	}
}
