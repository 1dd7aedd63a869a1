using System.IO;
using System.Linq;
using System.Windows.Forms;
using Calculation;
using Calculation.Controls.Dialogs;
using Calculation.Controls.Service;
using Calculation.Database;
using Calculation.Forms;
using Service;
using Xunit;

/// <summary>
/// The content explorer's commands on elements and on the part's data: replacement, documents, resaving, scripts, export.
/// </summary>
public class ExplorerCommandTests : ExplorerTestBase
{
    public ExplorerCommandTests(ClientFixture fixture)
        : base(fixture)
    {
    }

    [Fact]
    public void ElementIsReplacedAndItsReplacementShown()
    {
        Row other = Add("Замена");
        Row row = Add("Заменяемый");
        AnswerLink(other);
        Run("MainContent_Replace");
        Assert.Equal(other.ProductId, ((ObjectBase)DatabaseHelper.Connector.LoadObject(row.Id, typeof(ObjectBase), true, row.Chapter)).ReplacedId);

        Run("MainContent_ReplaceView");
        Assert.Equal(other.ObjectId, Application.OpenForms.OfType<CardForm>().Last().CurrentObject.ObjectId);
        Application.OpenForms.OfType<CardForm>().Last().Close();
    }

    private static Row Load(Row row)
    {
        return (Row)DatabaseHelper.Connector.LoadObject(row.Id, typeof(ObjectBase), true, row.Chapter);
    }

    // Resaving checks each element out, appends "1" to its name and checks it in: an element of a chapter edited with check-out.
    [Fact]
    public void ElementIsResaved()
    {
        content.SelectedChapter = DataSchema.Instance.ActivePart.FindChapter("Izdelie");
        Row row = Add("Тумба");
        Run("App_CheckIn");
        Run("MainContent_ReSave");
        content.ReloadGrid(row.ObjectId);
        Assert.Equal("Тумба1", Selected()["Name"]);
    }

    // Only the file's INSERT/UPDATE/DELETE lines go to the server, one at a time.
    [Fact]
    public void ScriptFileIsExecutedOnTheServer()
    {
        Row row = Add("Носов");
        string file = Path.Combine(ApplicationOptions.TempPath, "script.sql");
        File.WriteAllLines(file, new[] { "-- rename", "UPDATE " + RemoteConnector.GetTableName(content.SelectedChapter) + " SET Name = 'Носков' WHERE Id = " + row.Id });
        Dialogs.AnswerFile(file);
        Dialogs.AnswerMessage(DialogResult.OK);
        Run("MainContent_ExecuteScript");
        Assert.Equal("Носков", Load(row)["Name"]);
    }

    [Fact]
    public void ElementIsAddedToTheDataCollectorOfItsChapter()
    {
        var collector = (DataCollectorRow)DataSchema.Instance.ActivePart.FindChapter(GuidHelper.DataCollector).CreateObject();
        collector.CollectedChapterType = content.SelectedChapter.IChapter.Type;
        collector.Create();
        Row row = Add("Зайцев");
        Run("MainContent_ToDataCollector");
        Assert.Contains(row.ObjectId, ((DataCollectorRow)DatabaseHelper.Connector.LoadObject(collector.Id, typeof(ObjectBase), true, collector.Chapter)).ObjectIds);
    }

    // A command of the part's chapter of commands is put into the main menu under its parent command, also when the
    // parent comes after it in their order.
    [Fact]
    public void ConfiguredCommandIsPutUnderItsParentMenuItemMadeAfterIt()
    {
        BaseChapter chapter = DataSchema.Instance.ActivePart.FindChapter(GuidHelper.Commands);
        Row child = AddCommand(chapter, "TestMenuChild", "TestMenuParent");
        Row parent = AddCommand(chapter, "TestMenuParent", "File");
        try
        {
            Calculation.Controls.MainMenuCommandsHelper.Instance.CreateCommands(form);
            Assert.NotNull(form.FindCommand("TestMenuChild").GetMenuButton());
        }
        finally
        {
            DatabaseHelper.Connector.DeleteObject(child);
            DatabaseHelper.Connector.DeleteObject(parent);
            form.commandHelper.Commands.RemoveCommand(form.FindCommand("TestMenuChild"));
            form.commandHelper.Commands.RemoveCommand(form.FindCommand("TestMenuParent"));
        }
    }

    private static Row AddCommand(BaseChapter chapter, string name, string menuIn)
    {
        Row row = (Row)chapter.CreateObject();
        row["Command_Name"] = name;
        row["Command_Caption"] = name;
        row["Command_MainMenuIn"] = menuIn;
        row["Command_CreateMainMenu"] = true;
        row["Command_CreateToolbar"] = false;
        row["Command_CreateContextMenu"] = false;
        row.Create();
        return row;
    }
}
