using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Calculation;
using Calculation.BaseControls;
using Calculation.Controls.CommonControls;
using Calculation.Controls.Dialogs;
using Calculation.Database;
using Calculation.Dialogs;
using Calculation.Forms;
using Mail.Plugin;
using Mail.Plugin.Server;
using Xunit;

/// <summary>
/// The discussion tab of an object's card: messages sent, answered with a quote, changed and deleted through the
/// page's links, and an object link opening that object's card. Mono's WebBrowser draws no HTML, so the links are
/// followed as the page would raise them.
/// </summary>
[Collection("mail")]
public class ForumTests
{
    private readonly MainForm form;
    private readonly ContentForm content;

    public ForumTests(MailFixture fixture)
    {
        form = fixture.LoggedIn();
        content = fixture.MailExplorer();
    }

    private static void Navigate(Control view, string url)
    {
        IxsafenWebBrowser browser = Dialogs.All(view).OfType<IxsafenWebBrowser>().Single();
        typeof(IxsafenWebBrowser).GetMethod("OnNavigating", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(browser, new object[] { new WebBrowserNavigatingEventArgs(new Uri(url), "") });
    }

    private static void Send(Control view, string text)
    {
        Dialogs.All(view).OfType<NewMessageControl>().Single().MessageText = text;
        Dialogs.All(view).OfType<IxsafenButton>().Single(b => b.Text == "Отправить").PerformClick();
    }

    private static ForumRow Message(string body)
    {
        return ForumChapter.Instance.ReloadRows(null).Cast<ForumRow>().SingleOrDefault(r => r.Body == body);
    }

    [Fact]
    public void DiscussionIsSentAnsweredChangedAndDeleted()
    {
        Dialogs.Answer<RowDialog>(DialogResult.OK, d => ((Row)d.CurrentRow)["Name"] = "Лебедев");
        Dialogs.Run(() => content.Execute(form.FindCommand("AddElement")));
        Row employee = (Row)content.Grid.Selected.Cast<ObjectBase>().Single();
        Dialogs.Run(() => content.Execute(form.FindCommand("MainContent_Card")));
        CardForm card = Application.OpenForms.OfType<CardForm>().Last();
        card.Card.ShowView(typeof(ForumCardView));
        ForumCardView view = Assert.IsType<ForumCardView>(card.Card.SelectedView);
        NewMessageControl editor = Dialogs.All(view).OfType<NewMessageControl>().Single();

        Send(view, "Когда выходит?");
        ForumRow first = Message("Когда выходит?");
        Assert.NotNull(first);

        Navigate(view, "answermessage:" + first.ObjectId);
        // The page's answer link quotes as [cit=<id>[/cit], the form the page reads back.
        string quote = "[cit=" + first.ObjectId + "[/cit]";
        Assert.Equal(quote, editor.MessageText);
        Send(view, editor.MessageText + "В понедельник");
        Assert.NotNull(Message(quote + "В понедельник"));

        Navigate(view, "changemessage:" + first.ObjectId);
        Assert.Equal("Когда выходит?", editor.MessageText);
        Send(view, "Когда он выходит?");
        Assert.Equal(first.ObjectId, Message("Когда он выходит?").ObjectId);

        // The tab lists the object's messages again from the server.
        view.ShowView();
        var rows = (ObjectBaseList)typeof(ForumCardView).GetField("Rows", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view);
        Assert.Equal(2, rows.Count);

        Navigate(view, "deletemessage:" + first.ObjectId);
        Assert.Null(Message("Когда он выходит?"));
        Assert.Single(rows.Cast<ForumRow>());

        Guid opened = Guid.Empty;
        Dialogs.Answer<CardForm>(DialogResult.Cancel, f => opened = f.CurrentObject.ObjectId);
        Dialogs.Run(() => Navigate(view, "obj:" + ((ObjectBase)employee.Chapter.IChapter).ProductId + "." + employee.ObjectId));
        Assert.Equal(employee.ObjectId, opened);
        card.Close();
    }
}
