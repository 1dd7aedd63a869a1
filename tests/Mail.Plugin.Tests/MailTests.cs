using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Calculation;
using Calculation.Controls.CommonControls;
using Calculation.Database;
using Calculation.Database.Interfaces;
using Calculation.Dialogs;
using Calculation.Forms;
using Mail.Plugin;
using Mail.Plugin.Server;
using Service;
using Xunit;

/// <summary>
/// Internal mail, e-mail and the mail list through the mail service the plugin publishes, from the running client
/// against the server.
/// </summary>
[Collection("mail")]
public class MailTests
{
    private readonly MainForm form;
    private readonly ContentForm content;

    public MailTests(MailFixture fixture)
    {
        form = fixture.LoggedIn();
        content = fixture.MailExplorer();
    }

    private static MailRow[] Mails(string subject)
    {
        return MailChapter.Instance.ReloadRows(null).Cast<MailRow>().Where(m => (string)m["MailSubject"] == subject).ToArray();
    }

    private static IMail Mail()
    {
        return ServiceProvider.GetService<IMailManager>().GetMail(DatabaseHelper.Connector);
    }

    private void Run(string command)
    {
        Dialogs.Run(() => content.Execute(form.FindCommand(command)));
    }

    [Fact]
    public void PluginGivesThePartItsMailAndForumChaptersOnce()
    {
        // The part has been opened again since the plugin made them.
        BaseChapter main = DataSchema.Instance.ActivePart.FindChapter("Main");
        Assert.Equal("Users", Assert.Single(main.Chapters.OfType<MailChapter>()).Properties["ToUser"].PropertyChapter.Type);
        Assert.Single(main.Chapters.OfType<ForumChapter>());
    }

    [Fact]
    public void InternalMailIsCreatedForEachNamedUser()
    {
        Assert.True(Mail().SendMail("Совещание", new[] { "Система", "Никто" }, "В 10:00", false));
        MailRow row = Assert.Single(Mails("Совещание"));
        Assert.Equal("В 10:00", row.Body);
        Assert.Equal(DatabaseHelper.Connector.CurrentUser.UserObject.ObjectId, ((Row)row["ToUser"]).ObjectId);
    }

    [Fact]
    public void EventSendsMailToItsUsers()
    {
        Row employee = (Row)content.SelectedChapter.CreateObject();
        employee["Name"] = "Орлов";
        employee.Create();
        EventsChapter events = DataSchema.Instance.ActivePart.Config.EventsChapter;
        Row ev = (Row)events.CreateObject();
        ev["Name"] = "Прием";
        ev["MessageCaption"] = "Принят";
        ev["MessageText"] = "Принят сотрудник";
        ev.Create();
        // as the card's links tab adds a user to the event
        DatabaseHelper.Connector.SaveLink(ev.AddLink(DatabaseHelper.Connector.CurrentUser.UserObject));

        // The event's users are found through its links, which a content cache resolves (as the script connector's does).
        Row loaded = events.ReloadRows(null).Cast<Row>().Single(r => (string)r["Name"] == "Прием");
        var cached = (EventRow)new ContentObjectRow().AddAllRows(loaded, false, true);
        Assert.True(cached.DoAction(null, new List<EventData> { new EventData(employee) }));
        MailRow row = Assert.Single(Mails("Принят"));
        Assert.StartsWith("Принят сотрудник", row.Body);
        Assert.Contains("obj:" + ((ObjectBase)employee.Chapter.IChapter).ProductId + "." + employee.ObjectId, row.Body);
    }

    [Fact]
    public void EMailGoesToTheUsersHostAndPort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var received = new List<string>();
        var server = new Thread(() =>
        {
            using (TcpClient client = listener.AcceptTcpClient())
            using (var reader = new StreamReader(client.GetStream()))
            using (var writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" })
            {
                writer.WriteLine("220 localhost");
                string line;
                bool data = false;
                while ((line = reader.ReadLine()) != null)
                {
                    received.Add(line);
                    if (data)
                    {
                        if (line == ".") { data = false; writer.WriteLine("250 queued"); }
                    }
                    else if (line.StartsWith("DATA")) { data = true; writer.WriteLine("354 go on"); }
                    else if (line.StartsWith("QUIT")) { writer.WriteLine("221 bye"); break; }
                    else writer.WriteLine("250 ok");
                }
            }
        });
        server.Start();

        Row admin = DatabaseHelper.Connector.CurrentUser.UserObject;
        admin["EMail"] = "admin@localhost";
        admin["MailHost"] = "127.0.0.1";
        admin["MailPort"] = ((IPEndPoint)listener.LocalEndpoint).Port;
        admin.Save();
        Row petrov = (Row)DataSchema.Instance.ActivePart.FindChapter("Users").CreateObject();
        petrov["UserName"] = "Петров";
        petrov["EMail"] = "petrov@localhost";
        petrov.Save();

        Assert.True(Mail().SendMail("Отгрузка", new[] { "Петров" }, "Готово: <a href = \"obj:1.2\">Заказ </a>", true));
        Assert.True(server.Join(30000));
        listener.Stop();
        Assert.Single(Mails("Отгрузка"));
        Assert.Contains(received, l => l.StartsWith("MAIL FROM:") && l.Contains("admin@localhost"));
        Assert.Contains(received, l => l.StartsWith("RCPT TO:") && l.Contains("petrov@localhost"));
        Assert.Contains(received, l => l.StartsWith("Subject:"));
        Assert.DoesNotContain(received, l => l.Contains("obj:1.2"));
    }

    [Fact]
    public void MailListShowsFoldersWithCounts()
    {
        Mail().SendMail("Папка", new[] { "Система" }, "Письмо в папку", false);
        MailRow row = Assert.Single(Mails("Папка"));
        content.SelectedChapter = MailChapter.Instance;
        Dialogs.Answer<Controls.Selections.SelectionChapterEditor>(DialogResult.OK, d => d.Chapter.Caption = "Входящие");
        Run("MainContent_CreateSelection");
        SelectionChapter folder = MailChapter.Instance.Chapters.OfType<SelectionChapter>().Single(c => c.Caption == "Входящие");
        content.SelectedChapter = folder;
        Dialogs.Answer<Calculation.Controls.Dialogs.LinkDialog>(DialogResult.OK, d =>
        {
            ListBox list = Dialogs.All(d).OfType<ListBox>().Single();
            list.SelectedItem = list.Items.Cast<ObjectBase>().Single(o => o.ObjectId == row.ObjectId);
        });
        Run("MainContent_AddToSelection");

        content.SelectedChapter = MailChapter.Instance;
        AllMailGrid grid = Assert.IsType<AllMailGrid>(content.Grid);
        ListView list1 = Dialogs.All(grid).OfType<ListView>().Single();
        for (int i = 0; i < 100 && list1.Items.Count == 0; i++)
        {
            Application.DoEvents();
            Thread.Sleep(100);
        }
        ListViewItem item = list1.Items.Cast<ListViewItem>().Single(x => x.Text == "Входящие");
        Assert.Equal("1", item.SubItems[1].Text);
        // A folder picked in the list opens in the explorer.
        item.Selected = true;
        Assert.Same(folder, content.SelectedChapter);
    }
}
