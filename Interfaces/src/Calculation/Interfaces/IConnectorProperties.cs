/*
 * Read-write debug-mode switch on a connector.
 */
namespace Calculation.Interfaces
{
	public interface IConnectorProperties
	{
		bool DebugMode { get;set;}
	}
}
