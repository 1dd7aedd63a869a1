using System;
using System.IO;
using Calculation;
using Calculation.Database;
using Calculation.Forms;
using Calculation.Interfaces;
using Mail.Plugin.Server;
using Service;

[Xunit.CollectionDefinition("mail")]
public class MailCollection : Xunit.ICollectionFixture<MailFixture>
{
}

/// <summary>
/// The client with the mail plugin against a server with its server half, on port 35000 and databases velratro_mail*.
/// The production part gets the chapters "Mails" and "Forum" and the users' mail settings once, as the configurator
/// leaves them.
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

    private static void Configure(Part part)
    {
        ChapterElement users = (ChapterElement)part.FindChapter("Users");
        users.Properties.Add(new PropertyTemplate("MailHost", "Почтовый сервер") { Type = PropertyType.String });
        users.Properties.Add(new PropertyTemplate("MailPort", "Порт почтового сервера") { Type = PropertyType.Integer });
        users.IsChanged = true;
        users.Save();

        Add(part, new MailChapter(part.FindChapter("Main"), "Mails", "Почта"),
            new PropertyTemplate("FromUser", "От кого") { Type = PropertyType.Link, PropertyChapter = users },
            new PropertyTemplate("ToUser", "Кому") { Type = PropertyType.Link, PropertyChapter = users },
            new PropertyTemplate("MailSubject", "Тема") { Type = PropertyType.String });
        Add(part, new ForumChapter(part.FindChapter("Main"), "Forum", "Обсуждения"),
            new PropertyTemplate("ForumObjectId", "Объект") { Type = PropertyType.Link });

        IDatabaseConnector connector = DatabaseHelper.Connector;
        connector.GetService<IConfigChanged>().ReloadConfig(part.Id);
        IGetAssembies assemblies = connector.GetService<IGetAssembies>();
        foreach (string name in assemblies.GetDataAssemblies())
            File.WriteAllBytes(ApplicationOptions.DataPath + name, assemblies.GetAssembly(name));
        DataTypes.LoadTypes();
    }

    private static void Add(Part part, ChapterElement chapter, params PropertyTemplate[] properties)
    {
        BaseChapter main = part.FindChapter("Main");
        chapter.Connector = DatabaseHelper.Connector;
        chapter.InitNew();
        chapter.Part = part;
        chapter.ProductId = Guid.NewGuid();
        chapter.VersionId = Guid.NewGuid();
        chapter.ObjectId = chapter.VersionId;
        chapter.ChapterType = ChapterType.Element;
        foreach (PropertyTemplate property in properties)
            chapter.Properties.Add(property);
        main.Chapters.Add(chapter);
        chapter.Create();
    }
}
