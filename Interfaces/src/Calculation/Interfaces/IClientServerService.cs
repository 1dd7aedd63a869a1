/*
 * Server administration queries: connection ids, connection captions for all clients, Windows
 * clients and tablets, the cache size as text, the server log as bytes, running a command string
 * against the main or another database, and checking whether the database is the system one.
 */
using System.Collections.Generic;

namespace Calculation.Interfaces
{
	public interface IClientServerService
	{
		System.Collections.Generic.List<int> GetConnections();

		List<string> GetConnectionsCaptions();

		List<string> GetWindowsConnectionsCaptions();

		List<string> GetTabletConnectionsCaptions();


		string GetCacheSize();

		byte[] GetServerLog();

		int Execute(string str, bool mainDatabase);
		bool IsSystemDatabase();
	}
}
