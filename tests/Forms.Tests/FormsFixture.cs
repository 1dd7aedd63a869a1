using System;
using System.IO;
using System.Text;
using Calculation.Database;
using Calculation.Interfaces;
using Service;

[Xunit.CollectionDefinition("forms")]
public class FormsCollection : Xunit.ICollectionFixture<FormsFixture>
{
}

public class FormsFixture : ClientFixture
{
    // as Program.Main sets it: forms are compiled against the assemblies of the program's folder
    public FormsFixture() : base(36200, "velratro_forms") { ApplicationOptions.ProgramPath = Folder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar; }

    private ChapterElement orders;

    /// <summary>
    /// A chapter of orders, edited with check-out, with a text, a flag and a date, whose card shows the form "Test.Zakaz"; made once, the
    /// client then takes the row classes the server rebuilt.
    /// </summary>
    public ChapterElement Orders()
    {
        Explorer();
        if (orders != null)
            return orders;
        Part part = DataSchema.Instance.ActivePart;
        BaseChapter main = part.FindChapter("Main");
        ChapterElement chapter = new ChapterElement(main, "Zakaz", "Заказы");
        chapter.Connector = DatabaseHelper.Connector;
        chapter.InitNew();
        chapter.Part = part;
        chapter.ProductId = Guid.NewGuid();
        chapter.VersionId = Guid.NewGuid();
        chapter.ObjectId = chapter.VersionId;
        chapter.ChapterType = ChapterType.NonVersionable;
        chapter.ChapterEditMode = EditMode.CheckOut;
        chapter.FormName = "Test.Zakaz";
        chapter.Properties.Add(new PropertyTemplate("Name", "Наименование") { Type = PropertyType.String });
        chapter.Properties.Add(new PropertyTemplate("Done", "Выполнен") { Type = PropertyType.Boolean });
        chapter.Properties.Add(new PropertyTemplate("Srok", "Срок") { Type = PropertyType.Date });
        main.Chapters.Add(chapter);
        chapter.Create();

        IDatabaseConnector connector = DatabaseHelper.Connector;
        connector.GetService<IConfigChanged>().ReloadConfig(part.Id);
        IGetAssembies assemblies = connector.GetService<IGetAssembies>();
        foreach (string name in assemblies.GetDataAssemblies())
            File.WriteAllBytes(ApplicationOptions.DataPath + name, assemblies.GetAssembly(name));
        DataTypes.LoadTypes();
        orders = (ChapterElement)DataSchema.Instance.ActivePart.FindChapter("Zakaz");
        return orders;
    }

    /// <summary>
    /// Stores a form in a chapter of forms as the designer does: the designer's code and the script, UTF-16.
    /// </summary>
    public DataForm StoreForm(Guid chapter, string name, string design, string script)
    {
        DataForm form = DataSchema.Instance.ActivePart.FindChapter(chapter).CreateObject() as DataForm;
        form.Name = name;
        form.DesignScriptBody = Encoding.Unicode.GetBytes(design);
        if (script != null)
            form.ScriptBody = Encoding.Unicode.GetBytes(script);
        form.Create();
        return form;
    }
}
