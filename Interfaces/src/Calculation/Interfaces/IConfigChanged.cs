/*
 * Server service, tagged with ComonServerService, that reloads configuration or updates database
 * configuration for a given part id.
 */
namespace Calculation.Interfaces
{
	[ComonServerService]
	public interface IConfigChanged
	{
		void ReloadConfig(int partId);

		void UpdateDBConfig(int partId);
	}
}
