/*
 * Serves assemblies by name: a list of data assembly names, the raw bytes of an assembly or of a
 * script assembly, an assembly's type name as a string, and a DateTime version for each of the two
 * kinds.
 */
using System;
using System.Collections.Generic;

namespace Calculation.Interfaces
{
	public interface IGetAssembies
	{
		// Methods (6) 

		List<string> GetDataAssemblies();
		byte[] GetAssembly(string name);
		string GetAssemblyType(string name);
		byte[] GetScriptAssembly(string name);
		DateTime GetScriptAssemblyVersion(string name);
		DateTime GetAssemblyVersion(string name);
	}
}
