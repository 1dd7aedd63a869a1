/*
 * Paired save and load of an element's data, with no arguments or result.
 */
namespace Calculation.Interfaces
{
	public interface IDatabaseElement
	{
		void SaveData();

		void LoadData();
	}
}
