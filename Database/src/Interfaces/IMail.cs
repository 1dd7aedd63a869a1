namespace Calculation.Database.Interfaces
{
	/// <summary>
	/// Mail sender for one connector: plain text mail or a message to users.
	/// </summary>
	public interface IMail
	{
		bool SendMail(string subject, string[] users, string body, bool sendEmail);
		string GetObjectText(object obj);
		string GetNewLine();
	}
}
