using System.IO;
using System.Linq;
using System.Windows.Forms;
using Calculation.Interfaces;
using QuadeDor;
using QuadeDor.Items;
using Xunit;

/// <summary>
/// The page designer of a report template: pages and items by its commands, undo and redo, save and open a .drep file.
/// </summary>
[Collection("reports")]
public class DesignerTests
{
    private readonly ReportsFixture fixture;

    public DesignerTests(ReportsFixture fixture)
    {
        this.fixture = fixture;
    }

    [Fact]
    public void DesignerAddsAPageUndoesRedoesAndSavesAndOpensTheDrepFile()
    {
        var form = new Form { Width = 900, Height = 700 };
        var designer = new DesignerForm { Dock = DockStyle.Fill };
        form.Controls.Add(designer);
        form.Show();
        designer.Document = new DocumentItem();
        // the designer's own commands (its context menu and bar) and the main window's Undo and Redo, which the template's
        // editor hands on to it
        var commands = (Calculation.Controls.CommandHelper)typeof(DesignerForm).GetField("ch", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(designer);

        designer.Execute(commands.FindCommand("NewPage"));
        Assert.Single(designer.Document.GetPages());
        Assert.Contains(designer.Document.GetPages()[0].Items, i => i.Id == "PageNumber");

        designer.Execute(commands.FindCommand("NewPage"));
        Assert.Equal(2, designer.Document.GetPages().Count);
        designer.Execute(fixture.Form.FindCommand("Undo"));
        Assert.Single(designer.Document.GetPages());
        designer.Execute(fixture.Form.FindCommand("Redo"));
        Assert.Equal(2, designer.Document.GetPages().Count);

        string file = Path.Combine(Path.GetTempPath(), "reports-designer-" + System.Guid.NewGuid().ToString("N") + ".drep");
        Dialogs.AnswerFile(file);
        Dialogs.Run(() => designer.Execute(commands.FindCommand("SaveAs")));
        designer.Document = new DocumentItem();
        Dialogs.AnswerFile(file);
        Dialogs.Run(() => designer.Execute(commands.FindCommand("Open")));
        Assert.Equal(2, designer.Document.GetPages().Count);
        form.Close();
    }

    [Fact]
    public void RedoOfTheRemovalOfTheShownPageShowsAPageLeft()
    {
        var form = new Form { Width = 900, Height = 700 };
        var designer = new DesignerForm { Dock = DockStyle.Fill };
        form.Controls.Add(designer);
        form.Show();
        designer.Document = new DocumentItem();
        var commands = (Calculation.Controls.CommandHelper)typeof(DesignerForm).GetField("ch", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(designer);
        var tabs = (DevExpress.XtraTab.XtraTabControl)typeof(DesignerForm).GetField("ixsafenNavigator", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(designer);
        designer.Execute(commands.FindCommand("NewPage"));
        designer.Execute(commands.FindCommand("NewPage"));

        // the second page removed, the removal undone, the page shown again and the removal redone
        tabs.SelectedTabPage = tabs.TabPages[1];
        designer.Execute(commands.FindCommand("RemovePage"));
        designer.Execute(fixture.Form.FindCommand("Undo"));
        Assert.Equal(2, designer.Document.GetPages().Count);
        tabs.SelectedTabPage = tabs.TabPages[1];
        designer.Execute(fixture.Form.FindCommand("Redo"));
        Assert.Single(designer.Document.GetPages());
        Assert.Same(designer.Document.GetPages()[0], designer.ActivePage);
        form.Close();
    }
}
