using System.Linq;
using Calculation.Database;
using Calculation.Database.Interfaces;
using Calculation.Forms;
using Mail.Plugin.Server;
using Service;
using Xunit;

/// <summary>
/// Internal mail and e-mail through the mail service the plugin publishes, from the running client against the server.
/// </summary>
[Collection("mail")]
public class MailTests
{
    private readonly ContentForm content;

    public MailTests(MailFixture fixture)
    {
        fixture.LoggedIn();
        content = fixture.MailExplorer();
    }

    private static MailRow[] Mails(string subject)
    {
        return MailChapter.Instance.ReloadRows(null).Cast<MailRow>().Where(m => (string)m["MailSubject"] == subject).ToArray();
    }

    [Fact]
    public void InternalMailIsCreatedForEachNamedUser()
    {
        IMail mail = ServiceProvider.GetService<IMailManager>().GetMail(DatabaseHelper.Connector);
        Assert.True(mail.SendMail("Совещание", new[] { "Система", "Никто" }, "В 10:00", false));
        MailRow row = Assert.Single(Mails("Совещание"));
        Assert.Equal("В 10:00", row.Body);
        Assert.Equal(DatabaseHelper.Connector.CurrentUser.UserObject.ObjectId, ((Row)row["ToUser"]).ObjectId);
    }
}
