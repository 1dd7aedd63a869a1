using Calculation.Database;

namespace Calculation.Interfaces
{
	/// <summary>
	/// Object that works through a database connector; the connector is handed on when objects move
	/// between connectors.
	/// </summary>
	public interface IDatabaseConnectorObject
	{
		IDatabaseConnector Connector { get; set; }
	}
}
