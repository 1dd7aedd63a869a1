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
/// Screens of the client that no command of the program opens (the main window that opened them is not among its files):
/// each is opened on its own, as the main window would, and used.
/// </summary>
[Collection("explorer")]
public class ScreenTests : ExplorerTestBase
{
    public ScreenTests(ExplorerCommandsFixture fixture)
        : base(fixture)
    {
    }

    [Fact]
    public void HistoryOfAnElementIsShown()
    {
        Row row = Add("Белов");
        using (var dialog = new HistoryDialog(row))
        {
            dialog.Show();
            Assert.Contains(Dialogs.All(dialog).OfType<IxsafenDataGridView>().Single().RowSource.Cast<ObjectBase>(), o => o.ObjectId == row.ObjectId);
        }
    }

    [Fact]
    public void ElementIsExportedToABriefcaseFile()
    {
        Row row = Add("Чернов");
        string file = Path.Combine(ApplicationOptions.TempPath, "export" + ObjectsIEManager.Extension);
        using (var export = new ExportForm())
        {
            export.Show();
            Dialogs.All(export).OfType<ConfigTree>().Single().SelectedChapter = content.SelectedChapter;
            IxsafenDataGridView input = Dialogs.All(export).OfType<IxsafenDataGridView>().Single(g => g.Name == "gInput");
            input.Execute(input.FindCommand("SelectAll"));
            Dialogs.All(export).OfType<IxsafenButton>().Single(b => b.Name == "bDown").PerformClick();
            Dialogs.All(export).OfType<IxsafenTextBox>().Single(t => t.Name == "tbName").Text = file;
            Dialogs.All(export).OfType<IxsafenButton>().Single(b => b.Name == "bExport").PerformClick();
        }
        Assert.NotNull(((IEObject)SerializeHelper.Load(file, typeof(IEObject))).Objects.FindByObjectId(row.ObjectId));
    }

    [Fact]
    public void ScriptCodeIsTypedAndTaken()
    {
        var select = new SelectScriptCodeForm();
        Dialogs.Answer<SelectScriptCodeForm>(DialogResult.OK, d => Dialogs.All(d).OfType<IxsafenTextBox>().Single().Text = "K-12");
        DialogResult result = DialogResult.None;
        Dialogs.Run(() => result = select.ShowDialog());
        Assert.Equal(DialogResult.OK, result);
        Assert.Equal("K-12", select.Code);
    }
}
