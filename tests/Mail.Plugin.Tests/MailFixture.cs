using Calculation.Database;
using Calculation.Forms;

[Xunit.CollectionDefinition("mail")]
public class MailCollection : Xunit.ICollectionFixture<MailFixture>
{
}

/// <summary>
/// The client with the mail plugin against a server with its server half, on port 35000 and databases velratro_mail*.
/// The production part has the chapters "Mails" and "Forum" from the plugin, and gets the users' mail settings once.
/// </summary>
public class MailFixture : ClientFixture
{
    private bool mailConfigured;

    public MailFixture() : base(35000, "velratro_mail")
    {
    }

    public ContentForm MailExplorer()
    {
        ContentForm content = Explorer();
        if (!mailConfigured)
        {
            Configure(DataSchema.Instance.ActivePart);
            mailConfigured = true;
            Form.Execute(Form.FindCommand("Part_Close"));
            content = Explorer();
            // Admin's user object (user name "Система", as User.ToString gives it) in each part, where the client looks
            // for it. Made by the client on first use, it would be looked up in the chapters "Master" and "Worker",
            // which a new database lacks.
            foreach (Part part in DataSchema.Instance.Parts)
            {
                ChapterElement users = part.FindChapter("Users") as ChapterElement;
                if (users == null)
                    continue;
                Row admin = (Row)users.CreateObject();
                admin["UserName"] = "Система";
                admin["Name"] = "Администратор";
                admin.Save();
            }
        }
        return content;
    }

    // The users' mail settings as the configurator leaves them; the chapters "Mails" and "Forum" the plugin has made
    // get their row classes from the server, as at its next start.
    private static void Configure(Part part)
    {
        ChapterElement users = (ChapterElement)part.FindChapter("Users");
        users.Properties.Add(new PropertyTemplate("MailHost", "Почтовый сервер") { Type = PropertyType.String });
        users.Properties.Add(new PropertyTemplate("MailPort", "Порт почтового сервера") { Type = PropertyType.Integer });
        users.IsChanged = true;
        users.Save();
        TakeRowClasses(part);
    }
}
