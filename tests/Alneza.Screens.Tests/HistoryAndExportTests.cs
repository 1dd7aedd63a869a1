using System.IO;
using System.Linq;
using System.Windows.Forms;
using Calculation;
using Calculation.BaseControls;
using Calculation.Controls;
using Calculation.Controls.Service;
using Calculation.Database;
using Calculation.Dialogs;
using Calculation.Forms;
using Service;
using Xunit;

/// <summary>
/// The history of a row (HistoryDialog), the export window (ExportForm) and the briefcase's import, on employees.
/// </summary>
[Collection("screens")]
public class HistoryAndExportTests
{
    private readonly MainForm form;
    private readonly Chapter employees;

    public HistoryAndExportTests(ScreensFixture fixture)
    {
        form = fixture.Opened();
        employees = (Chapter)DataSchema.Instance.ActivePart.FindChapter(GuidHelper.Sotrudnik);
    }

    private Row Employee(string name)
    {
        Row row = (Row)employees.CreateObject();
        row["Name"] = name;
        row.Create();
        return row;
    }

    private static ToolStripItem BriefcaseButton(string text)
    {
        return Dialogs.All(BriefcaseForm.Instance).OfType<ToolStrip>().SelectMany(s => s.Items.Cast<ToolStripItem>()).Single(i => i.Text == text);
    }

    [Fact]
    public void HistoryOfASavedRowIsShown()
    {
        Row row = Employee("Белов");
        row["Name"] = "Белов А.";
        row.Save();
        using (var dialog = new HistoryDialog(row))
        {
            dialog.Show();
            Assert.Contains(Dialogs.All(dialog).OfType<IxsafenDataGridView>().Single().RowSource.Cast<ObjectBase>(), o => o.ObjectId == row.ObjectId);
        }
    }

    [Fact]
    public void ChosenRowIsExportedToABriefcaseFile()
    {
        Row row = Employee("Чернов");
        string file = Path.Combine(ApplicationOptions.TempPath, "export" + ObjectsIEManager.Extension);
        using (var export = new ExportForm())
        {
            export.Show();
            Dialogs.All(export).OfType<ConfigTree>().Single().SelectedChapter = employees;
            IxsafenDataGridView input = Dialogs.All(export).OfType<IxsafenDataGridView>().Single(g => g.Name == "gInput");
            input.Selected = new DBObjectList { input.RowSource.Cast<ObjectBase>().Single(o => o.ObjectId == row.ObjectId) };
            Dialogs.All(export).OfType<IxsafenButton>().Single(b => b.Name == "bDown").PerformClick();
            Dialogs.All(export).OfType<IxsafenTextBox>().Single(t => t.Name == "tbName").Text = file;
            Dialogs.All(export).OfType<IxsafenButton>().Single(b => b.Name == "bExport").PerformClick();
        }
        Assert.NotNull(((IEObject)SerializeHelper.Load(file, typeof(IEObject))).Objects.FindByObjectId(row.ObjectId));
    }

    // A row put into the briefcase is exported to a file, deleted, and brought back by importing the file.
    [Fact]
    public void ExportedRowIsImportedBack()
    {
        Row row = Employee("Жуков");
        BriefcaseManager.Instance.Add(row);
        Dialogs.Run(() => form.Execute(form.FindCommand("Briefcase")));
        string file = Path.Combine(ApplicationOptions.TempPath, "back" + ObjectsIEManager.Extension);
        Dialogs.AnswerFile(file);
        Dialogs.Run(() => BriefcaseButton("Экспортировать").PerformClick());
        Assert.True(row.Delete());
        Assert.Null(employees.GetLastRow("Name", "Жуков", System.DateTime.Now.AddDays(1)));

        ObjectBase back = null;
        Dialogs.AnswerFile(file);
        Dialogs.Run(() =>
        {
            BriefcaseButton("Импортировать").PerformClick();
            for (int i = 0; i < 200 && back == null; i++, System.Threading.Thread.Sleep(100))
            {
                Application.DoEvents();
                back = employees.GetLastRow("Name", "Жуков", System.DateTime.Now.AddDays(1));
            }
        });
        Assert.NotNull(back);
        Assert.Equal(row.ObjectId, back.ObjectId);
    }
}
