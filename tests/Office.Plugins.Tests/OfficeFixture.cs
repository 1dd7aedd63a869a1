using System;
using System.IO;
using Calculation;
using Calculation.Database;
using Calculation.Interfaces;
using Service;

[Xunit.CollectionDefinition("office")]
public class OfficeCollection : Xunit.ICollectionFixture<OfficeFixture>
{
}

/// <summary>
/// The client with the three office plugins of bin/Plugins, logged in as Admin on the production part, which holds a
/// chapter of goods (code, name, link to a unit) and the chapter of units it links to (name, code; edited in the base).
/// </summary>
public class OfficeFixture : ClientFixture
{
    public ChapterElement Goods;
    public ChapterElement Units;

    public OfficeFixture() : base(35200, "velratro_office")
    {
        LoggedIn();
        AlnezaClient.OpenPart(SystemConsts.ProizvodstvoPart);
        Part part = DataSchema.Instance.ActivePart;
        BaseChapter main = part.FindChapter("Main");
        ChapterElement units = NewChapter(part, main, "ExcelUnit", "Единицы");
        units.Properties.Add(new PropertyTemplate("Name", "Наименование") { Type = PropertyType.String });
        units.Properties.Add(new PropertyTemplate("Code", "Код") { Type = PropertyType.String });
        units.Create();
        ChapterElement goods = NewChapter(part, main, "ExcelGoods", "Товары");
        goods.ChapterType = ChapterType.Versionable;
        goods.ChapterEditMode = EditMode.CheckOut;
        goods.Properties.Add(new PropertyTemplate("Code", "Код") { Type = PropertyType.String });
        goods.Properties.Add(new PropertyTemplate("Name", "Наименование") { Type = PropertyType.String });
        goods.Properties.Add(new PropertyTemplate("Unit", "Единица") { Type = PropertyType.Chapter, PropertyChapter = units });
        goods.Create();

        // the client takes the row classes the server built for them
        IDatabaseConnector connector = DatabaseHelper.Connector;
        connector.GetService<IConfigChanged>().ReloadConfig(part.Id);
        IGetAssembies assemblies = connector.GetService<IGetAssembies>();
        foreach (string name in assemblies.GetDataAssemblies())
            File.WriteAllBytes(ApplicationOptions.DataPath + name, assemblies.GetAssembly(name));
        DataTypes.LoadTypes();
        Form.Execute(Form.FindCommand("Part_Close"));
        AlnezaClient.OpenPart(SystemConsts.ProizvodstvoPart);
        Goods = (ChapterElement)DataSchema.Instance.ActivePart.FindChapter("ExcelGoods");
        Units = (ChapterElement)DataSchema.Instance.ActivePart.FindChapter("ExcelUnit");
    }

    private static ChapterElement NewChapter(Part part, BaseChapter main, string type, string caption)
    {
        ChapterElement chapter = new ChapterElement(main, type, caption);
        chapter.Connector = DatabaseHelper.Connector;
        chapter.InitNew();
        chapter.Part = part;
        chapter.ProductId = Guid.NewGuid();
        chapter.VersionId = Guid.NewGuid();
        chapter.ObjectId = chapter.VersionId;
        main.Chapters.Add(chapter);
        return chapter;
    }

    // The office plugins and the files they bring, as the build leaves them in bin/Plugins.
    protected override void AddPlugins(string folder)
    {
        string root = Folder;
        while (!File.Exists(Path.Combine(root, "Program.sln")))
            root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
        foreach (string file in Directory.GetFiles(Path.Combine(root, "bin", "Plugins"), "*.dll"))
        {
            string name = Path.GetFileName(file);
            if (!name.EndsWith(".Client.dll") || name.StartsWith("Excel.") || name.StartsWith("Word.") || name.StartsWith("Pdf."))
                File.Copy(file, Path.Combine(folder, name), true);
        }
    }
}
