/*
 * Exposes the current selection as an IDBObjectList.
 */
namespace Calculation.Interfaces
{
	public interface IDBObjectSelected
	{
		IDBObjectList Selection { get; }
	}
}
