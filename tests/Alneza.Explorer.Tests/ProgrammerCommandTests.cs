using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Calculation;
using Calculation.BaseControls;
using Calculation.Controls;
using Calculation.Controls.CommonControls;
using Calculation.Controls.Service;
using Calculation.Database;
using Calculation.Forms;
using DevExpress.XtraPrinting.Preview;
using OfficeOpenXml;
using Service;
using Xunit;

/// <summary>
/// The content explorer's commands for documents and for the programmer (search in forms, metadata to files; shown in
/// debug mode, their output goes to the log then), and its grid's export to Excel and print preview.
/// </summary>
[Collection("explorer")]
public class ProgrammerCommandTests : ExplorerTestBase
{
    public ProgrammerCommandTests(ExplorerCommandsFixture fixture)
        : base(WithDocuments(fixture))
    {
        Calculation.Service.Options.Instance.ViewOptions.DebugMode = true;
    }

    private static string Log()
    {
        return File.ReadAllText(Calculation.Service.LogManager.Instance.FullPath);
    }

    [Fact]
    public void DocumentIsCommittedAndRolledBack()
    {
        content.SelectedChapter = DataSchema.Instance.ActivePart.FindChapter("Nakladnaya");
        Row row = Add("Накладная 1");
        Run("App_Commit");
        Assert.True((bool)Load(row)["ItemApplied"]);
        Run("App_Rollback");
        Assert.False((bool)Load(row)["ItemApplied"]);
    }

    private static Row Load(Row row)
    {
        return (Row)DatabaseHelper.Connector.LoadObject(row.Id, typeof(ObjectBase), true, row.Chapter);
    }

    // A chapter of documents: a commit script and an ItemApplied property; the explorer opens the part anew to show it.
    private static ClientFixture WithDocuments(ClientFixture fixture)
    {
        fixture.Explorer();
        Part part = DataSchema.Instance.ActivePart;
        if (part.FindChapter("Nakladnaya") == null)
        {
            BaseChapter main = part.FindChapter("Main");
            ChapterElement chapter = new ChapterElement(main, "Nakladnaya", "Накладные");
            chapter.Connector = DatabaseHelper.Connector;
            chapter.InitNew();
            chapter.Part = part;
            chapter.ProductId = Guid.NewGuid();
            chapter.VersionId = Guid.NewGuid();
            chapter.ObjectId = chapter.VersionId;
            chapter.CommitScript = "// применение";
            chapter.Properties.Add(new PropertyTemplate("Name", "Наименование") { Type = PropertyType.String });
            chapter.Properties.Add(new PropertyTemplate("ItemApplied", "Применен") { Type = PropertyType.Boolean });
            main.Chapters.Add(chapter);
            chapter.Create();
            ClientFixture.TakeRowClasses(part);
            fixture.Form.Execute(fixture.Form.FindCommand("Part_Close"));
        }
        return fixture;
    }

    [Fact]
    public void PropertiesOfTypeLinkAreFoundInTheConfiguration()
    {
        Run("MainContent_FindPropertyForms");
        Assert.Contains("Config.", Log());
    }

    [Fact]
    public void TextIsFoundInFormsAndReports()
    {
        DataForm script = DataSchema.Instance.ActivePart.FindChapter(GuidHelper.ScriptForms).CreateObject() as DataForm;
        script.Name = "Поиск";
        script.ScriptBody = Encoding.Unicode.GetBytes("");
        script.ScriptText = Encoding.Unicode.GetBytes("int a;\r\nint найдиМеня;");
        script.Create();
        Run("MainContent_FindTextForms");
        IxsafenFindForm find = Application.OpenForms.OfType<IxsafenFindForm>().Last();
        find.FindWhat = "найдиМеня";
        Dialogs.Run(() => Dialogs.All(find).OfType<IxsafenButton>().Single(b => b.Text == "Найти далее").PerformClick());
        find.Close();
        Assert.Contains("Поиск:  строка 1 : int найдименя;", Log());
    }

    // SaveMetadata fills the briefcase, SaveAllMetadata writes the configuration and the data into the folder the code names.
    [Fact]
    public void MetadataIsSavedToTheBriefcaseAndToFiles()
    {
        foreach (string n in new[] { "Forms", "ObjForms", "ReportsTemplates", "Toolbars", "Commands", "Enums", "Tasks", "Koef", "Role", "DefaultInterface", "Status", "StatusSchema", "Permissions", "SystemNotification", "DataCollector", "SpecSection" }) if (DataSchema.Instance.ActivePart.FindChapter(n) == null) Console.Error.WriteLine("MISSING " + n);
        Run("MainContent_SaveMetadata");
        string briefcase = Path.Combine(ApplicationOptions.TempPath, "metadata" + ObjectsIEManager.Extension);
        Dialogs.Run(() => form.Execute(form.FindCommand("Briefcase")));
        Dialogs.AnswerFile(briefcase);
        Dialogs.Run(() => Dialogs.All(BriefcaseForm.Instance).OfType<ToolStrip>().SelectMany(s => s.Items.Cast<ToolStripItem>()).Single(i => i.Text == "Экспортировать").PerformClick());
        Assert.NotEmpty(((IEObject)SerializeHelper.Load(briefcase, typeof(IEObject))).Objects);

        string folder = "Y:\\Calculation2\\SetupProject\\Data\\";
        Directory.CreateDirectory(folder);
        Dialogs.AnswerMessage(DialogResult.OK);
        Run("MainContent_SaveAllMetadata");
        foreach (string file in new[] { "meta1.brc", "data1.brc" })
            Assert.NotEmpty(((IEObject)SerializeHelper.Load(folder + file, typeof(IEObject))).Objects);
    }

    // The exported file is then handed to the system's program for it; Mono here has none and throws, as the command lets it.
    [Fact]
    public void GridIsExportedToExcelAndPreviewed()
    {
        Add("Смирнов");
        var grid = (ContentFormGrid)content.Grid;
        string file = Path.Combine(ApplicationOptions.TempPath, "grid.xlsx");
        Dialogs.AnswerFile(file);
        Exception opened = Record.Exception(() => Dialogs.Run(() => grid.Execute(grid.FindCommand("ToExcel"))));
        Assert.True(opened == null || opened is System.ComponentModel.Win32Exception, opened?.ToString());
        using (var package = new ExcelPackage(new FileInfo(file)))
            Assert.Contains(package.Workbook.Worksheets[1].Cells.Select(c => c.Value), v => "Смирнов".Equals(v));

        Dialogs.Run(() => grid.Execute(grid.FindCommand("Print")));
        PrintPreviewRibbonFormEx preview = Application.OpenForms.OfType<PrintPreviewRibbonFormEx>().Last();
        Assert.True(preview.PrintingSystem.Document.PageCount > 0);
        preview.Close();
    }
}
