/*
 * Extra server plugin hook, separate from IServerPlugin, for after the server loads.
 */
namespace Calculation.Interfaces
{
	public interface IServerPlugin1
	{
		void AfterLoadServer();
	}
}
