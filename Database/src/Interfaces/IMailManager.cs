namespace Calculation.Database.Interfaces
{
	/// <summary>
	/// Service that gives the mail sender of a connector.
	/// </summary>
	public interface IMailManager
	{
		IMail GetMail(IDatabaseConnector connector);
	}
}
