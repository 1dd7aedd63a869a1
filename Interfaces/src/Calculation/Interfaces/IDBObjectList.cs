namespace Calculation.Interfaces
{
	/// <summary>
	/// A list of database objects (DBObjectList); callers cast it to the list they know.
	/// </summary>
	public interface IDBObjectList
	{
	}
}
