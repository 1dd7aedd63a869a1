/*
 * Single call that loads options from the database.
 */
namespace Calculation.Interfaces
{
	public interface IOptionsService
	{
		void LoadDBOptions();
	}
}
