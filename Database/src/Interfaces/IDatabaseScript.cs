namespace Calculation.Database.Interfaces
{
	/// <summary>
	/// Script or form that works with a database connector.
	/// </summary>
	public interface IDatabaseScript
	{
		IDatabaseConnector Connector { get; set; }
	}
}
