/*
 * Server-side plugin contract with one InitPlugin call; ServerPluginsList holds these.
 */
namespace Calculation.Interfaces
{
	public interface IServerPlugin
	{
		void InitPlugin();
	}
}
