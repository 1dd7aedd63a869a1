/*
 * Restart, stop and start calls for the client, the server or both, chosen by two flags, each
 * returning a string.
 */
namespace Calculation.Interfaces
{
	public interface IRestartService
	{
		string Restart(bool client, bool server);
		string Stop(bool client, bool server);
		string Start(bool client, bool server);
	}


}
