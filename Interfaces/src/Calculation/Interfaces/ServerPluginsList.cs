/*
 * List of IServerPlugin with no added members.
 */
using System.Collections.Generic;

namespace Calculation.Interfaces
{
	public class ServerPluginsList:List<IServerPlugin>
	{
	}
}
