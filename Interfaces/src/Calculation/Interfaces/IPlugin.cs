/*
 * Client plugin contract: an initialization call, a name, and an options object together with its
 * Type.
 */
using System;

namespace Calculation.Interfaces
{
	public interface IPlugin
	{
		void InitPlugin();

		string PluginName { get; }

		Object OptionsObject { get; }

		Type OptionsType { get; }
	}
}
