namespace Calculation.Database.Interfaces
{
	/// <summary>
	/// Gives the SQL helper of a local connector.
	/// </summary>
	public interface ILocalConnectorBuilder
	{
		ILocalConnectorHelper GetHelper(IDatabaseConnector connector);
	}
}
