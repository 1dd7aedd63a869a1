/*
 * Calls script methods by name, locally or on the server, and reports through HasMethod whether a
 * method of that name exists.
 */
using System;

namespace Interfaces
{
	public interface IScript2
	{
		Object ExecuteMethod(String name, params Object[] parameters);

		Object ExecuteMethodServer(String name, params Object[] parameters);

		bool HasMethod(String name);
	}
}
