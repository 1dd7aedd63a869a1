namespace Calculation.Database.Interfaces
{
	/// <summary>
	/// Service that forwards a mail message to the Bitrix portal.
	/// </summary>
	public interface IBitrixService
	{
		void SendMessage(Row fromUser, Row toUser, string subject, string body);
	}
}
