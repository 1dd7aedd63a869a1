using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Calculation;
using Calculation.Controls;
using Calculation.Controls.Dialogs;
using Calculation.Database;
using Calculation.Dialogs;
using Calculation.Forms;
using Calculation.Interfaces;
using Service;
using Xunit;

/// <summary>
/// The content explorer of the production part: its element commands on the server's objects.
/// </summary>
public class ContentTests : ExplorerTestBase
{
    public ContentTests(ClientFixture fixture)
        : base(fixture)
    {
    }

    // A control's bounds in the main window's client area.
    private Rectangle Within(Control control)
    {
        Rectangle bounds = new Rectangle(Point.Empty, control.Size);
        for (Control c = control; c != form; c = c.Parent)
            bounds.Offset(c.Location);
        return bounds;
    }

    [Fact]
    public void ChapterTreeIsNotCoveredByTheDockedPartsWindow()
    {
        form.PerformLayout();
        Rectangle tree = Within(Dialogs.All(content).OfType<ConfigTree>().Single());
        Rectangle parts = Within(form.PartsForm.DockPanel);
        Assert.True(tree.Width > 0 && parts.Width > 0);
        Assert.False(tree.IntersectsWith(parts), tree + " under " + parts);
    }

    [Fact]
    public void SavedRowsValueIsReadableInItsGridCell()
    {
        DataGridView grid = Dialogs.All(content).OfType<DataGridView>().First();
        Row row = Add("Кузнецов");
        DataGridViewColumn caption = grid.Columns.Cast<DataGridViewColumn>().Single(c => c.HeaderText == "Заголовок");
        DataGridViewRow shown = grid.Rows.Cast<DataGridViewRow>().Single(r => content.Grid.RowSource[r.Index].ObjectId == row.ObjectId);
        Assert.Equal(row.Caption, shown.Cells[caption.Index].FormattedValue);
    }

    // An employee's caption is calculated: the short name where it is set, else the name.
    [Fact]
    public void EmployeesShowTheirNameOrShortNameAsCaption()
    {
        DataGridView grid = Dialogs.All(content).OfType<DataGridView>().First();
        Row ivanov = Add("Иванов Иван");
        Dialogs.Answer<RowDialog>(DialogResult.OK, d =>
        {
            ((Row)d.CurrentRow)["Name"] = "Петров Петр";
            ((Row)d.CurrentRow)["ShortName"] = "Петров П.";
        });
        Run("AddElement");
        Row petrov = Selected();
        DataGridViewColumn caption = grid.Columns.Cast<DataGridViewColumn>().Single(c => c.HeaderText == "Заголовок");
        Func<Row, object> shown = row => grid.Rows.Cast<DataGridViewRow>().Single(r => content.Grid.RowSource[r.Index].ObjectId == row.ObjectId).Cells[caption.Index].FormattedValue;
        Assert.Equal("Иванов Иван", shown(ivanov));
        Assert.Equal("Петров П.", shown(petrov));
    }

    [Fact]
    public void ElementIsAddedShownInItsCardAndRemoved()
    {
        Row row = Add("Сидоров");
        Assert.True(row.Id > 0);

        Run("MainContent_Card");
        CardForm card = Application.OpenForms.OfType<CardForm>().Last();
        Assert.Equal(row.ObjectId, card.CurrentObject.ObjectId);
        Assert.NotNull(card.Card.GetView(0));
        card.Close();

        // the question names the row by its caption, as the grid does
        string named = null;
        Dialogs.Answer<DeleteListObjectsDialog>(DialogResult.OK, d => named = Dialogs.All(d).OfType<CheckedListBox>().Select(l => l.GetItemText(l.Items[0])).Single());
        Run("RemoveElement");
        Assert.Equal(row.Caption, named);
        Assert.Null(content.Grid.RowSource.FindByObjectId(row.ObjectId));
        content.ReloadGrid(row.ObjectId);
        Assert.Null(content.Grid.RowSource.FindByObjectId(row.ObjectId));
    }

    // Cancelled, the removal leaves the row and lets the grid follow its row source again.
    [Fact]
    public void CancelledRemovalKeepsTheRowAndUnlocksTheRowSource()
    {
        Row row = Add("Морозов");
        Dialogs.Answer<DeleteListObjectsDialog>(DialogResult.Cancel);
        Run("RemoveElement");
        Assert.NotNull(content.Grid.RowSource.FindByObjectId(row.ObjectId));
        Assert.False(content.Grid.RowSource.LockedStructureChanged);
    }

    [Fact]
    public void RemovedElementIsShownInTheRecyclerAndRestoredFromIt()
    {
        Row row = Add("Петров");
        Dialogs.Answer<DeleteListObjectsDialog>(DialogResult.OK);
        Run("RemoveElement");

        Dialogs.Run(() => form.Execute(form.FindCommand("Options_ShowDeleted")));
        ContentForm recycler = ServiceManager.Instance.AllWindows.OfType<ContentForm>().Single(w => w.RecycleMode);
        Assert.Equal("Корзина", recycler.TabText);
        recycler.SelectedChapter = content.SelectedChapter;
        recycler.ReloadGrid(row.ObjectId);
        Assert.True(recycler.Grid.Selected.Single().Deleted);

        Dialogs.Run(() => recycler.Execute(form.FindCommand("MainContent_UndoRemove")));
        Assert.Null(recycler.Grid.RowSource.FindByObjectId(row.ObjectId));
        recycler.Close();
        // the explorer's commands, shared with the recycler, stay with the explorer
        Assert.Same(content, form.FindCommand("MainContent_UndoRemove").Manager);
        content.ReloadGrid(row.ObjectId);
        Assert.False(content.Grid.Selected.Single().Deleted);
    }
    // A main menu item, e.g. "Сервис", "Корзина".
    private ToolStripMenuItem MenuItem(string menu, string item)
    {
        var top = Dialogs.All(form).OfType<MenuStrip>().SelectMany(m => m.Items.OfType<ToolStripMenuItem>()).First(i => i.Text == menu);
        return top.DropDownItems.OfType<ToolStripMenuItem>().Single(i => i.Text == item);
    }

    // Once the recycler has been opened, the explorer brought forward (its tab clicked) runs its own commands again.
    [Fact]
    public void ExplorerRunsItsOwnCommandsAfterTheRecyclerWasOpened()
    {
        // shown, as its tabs switch documents only then
        form.Show();
        Dialogs.Run(() => MenuItem("Сервис", "Корзина").PerformClick());
        ContentForm recycler = ServiceManager.Instance.AllWindows.OfType<ContentForm>().Single(w => w.RecycleMode);
        try
        {
            TabPage page = Dialogs.All(form).OfType<TabPage>().Single(p => p.Contains(content));
            ((TabControl)page.Parent).SelectedTab = page;
            Dialogs.Answer<RowDialog>(DialogResult.OK, d => ((Row)d.CurrentRow)["Name"] = "Васильев");
            Dialogs.Run(() => MenuItem("Элементы", "Добавить").PerformClick());
            Assert.Equal("Васильев", Selected()["Name"]);
        }
        finally
        {
            recycler.Close();
            form.Hide();
        }
    }

    // The versionable chapter edited with check-out that the fixture adds (ClientFixture.Configure).
    private void SelectIzdelie()
    {
        content.SelectedChapter = DataSchema.Instance.ActivePart.FindChapter("Izdelie");
    }

    [Fact]
    public void ElementIsCheckedInCheckedOutAndItsCheckOutUndone()
    {
        SelectIzdelie();
        // a new element is created checked out by its author
        Row row = Add("Стол");
        Assert.Equal(User.CurrentUser.Id, row.UserId);
        Run("App_CheckIn");
        Assert.Equal(0, Selected().UserId);

        Run("App_CheckOut");
        Assert.Equal(User.CurrentUser.Id, Selected().UserId);
        Selected()["Name"] = "Стул";
        Dialogs.AnswerMessage(DialogResult.Yes);
        Run("App_UndoCheckOut");
        Assert.Equal(0, Selected().UserId);
        Assert.Equal("Стол", Selected()["Name"]);
    }

    [Fact]
    public void ElementIsCopied()
    {
        Row row = Add("Иванов");
        Dialogs.AnswerMessage(DialogResult.Yes);
        Run("MainContent_CreateCopy");
        Row copy = Selected();
        Assert.NotEqual(row.ObjectId, copy.ObjectId);
        Row saved = (Row)DatabaseHelper.Connector.LoadObject(copy.ObjectId, copy.GetType(), true, copy.Chapter);
        Assert.Equal("Иванов", saved["Name"]);
    }

    [Fact]
    public void ElementGetsANewVersion()
    {
        SelectIzdelie();
        Row row = Add("Шкаф");
        Run("App_CheckIn");
        Dialogs.Answer<CreateVersionDialog>(DialogResult.OK);
        Run("MainContent_NewVersion");
        Row version = Selected();
        Row saved = (Row)DatabaseHelper.Connector.LoadObject(version.ObjectId, version.GetType(), true, version.Chapter);
        Assert.Equal(row.ProductId, saved.ProductId);
        Assert.NotEqual(row.VersionId, saved.VersionId);
        Assert.Equal("Шкаф", saved["Name"]);
    }

    [Fact]
    public void ElementTakesTheParentChosenForIt()
    {
        SelectIzdelie();
        Row parent = Add("Шкаф");
        Run("App_CheckIn");
        // checked in, the element is checked out, given its parent, saved and checked in by the command
        Row row = Add("Шкаф-купе");
        Run("App_CheckIn");
        AnswerLink(parent);
        Run("AddElementWithParent");
        content.ReloadGrid(row.ObjectId);
        Assert.Equal(parent.ObjectId, Selected().ParentId);
    }
}
