/*
 * Event name constants for ISystemNotifyService, each value equal to its field name and compiled
 * into callers as a literal.
 */
namespace Calculation.Interfaces
{
	public static class SystemNotifyEventNames
	{
		public const string ScriptCodeChanged = "ScriptCodeChanged";
	}
}
