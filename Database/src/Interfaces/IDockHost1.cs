namespace Calculation.Database.Interfaces
{
	/// <summary>
	/// Main window service that opens objects.
	/// </summary>
	public interface IDockHost1
	{
		object Open(DBObject obj);
		void OpenCard(DBObject obj);
	}
}
