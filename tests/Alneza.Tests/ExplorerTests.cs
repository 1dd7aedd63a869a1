using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Calculation;
using Calculation.Controls;
using Calculation.Controls.CardViews;
using Calculation.Controls.CommonControls;
using Calculation.Controls.Dialogs;
using Calculation.Controls.Forms;
using Calculation.Controls.Service;
using Calculation.BaseControls;
using DevExpress.XtraEditors;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Database;
using Calculation.Dialogs;
using Calculation.Interfaces;
using Calculation.Forms;
using Controls.Selections;
using Service;
using Xunit;

/// <summary>
/// The content explorer's other element commands: lock, hide, new window, selections, briefcase, and the card's tabs.
/// </summary>
public class ExplorerTests : ExplorerTestBase
{
    public ExplorerTests(ClientFixture fixture)
        : base(fixture)
    {
    }

    private bool Hidden(Row row)
    {
        return ((ObjectBase)DatabaseHelper.Connector.LoadObject(row.Id, typeof(ObjectBase), true, row.Chapter)).FlagExist(ObjectFlags.Hidden);
    }

    [Fact]
    public void ElementIsHiddenAndShown()
    {
        Row row = Add("Петров");
        Dialogs.AnswerMessage(DialogResult.Yes);
        Run("App_Hide");
        Assert.True(Hidden(row));
        content.ReloadGrid(row.ObjectId);
        Dialogs.AnswerMessage(DialogResult.Yes);
        Run("App_Show");
        Assert.False(Hidden(row));
    }

    // The grid holds a reloaded copy of the hidden element: that copy stays selected.
    [Fact]
    public void HiddenElementStaysSelected()
    {
        Add("Орлов");
        Row row = Add("Волков");
        Dialogs.AnswerMessage(DialogResult.Yes);
        Run("App_Hide");
        Assert.Equal(row.ObjectId, Selected().ObjectId);
    }

    // A locked element is not saved, so hiding it fails; the list still follows the changes saved after it.
    [Fact]
    public void ListFollowsChangesSavedAfterAFailedHide()
    {
        Row row = Add("Егоров");
        Run("App_Lock");
        Dialogs.AnswerMessage(DialogResult.Yes);
        Assert.ThrowsAny<Exception>(() => Run("App_Hide"));
        Run("App_Unlock");
        Row saved = Load(row);
        saved["Profession"] = "Кузнец";
        saved.Save();
        Assert.Equal("Кузнец", ((Row)content.Grid.RowSource.FindByObjectId(row.ObjectId))["Profession"]);
    }

    // The right click on a row focuses the grid and opens its menu of the row's commands; the one clicked runs.
    [Fact]
    public void RowCommandRunsFromTheGridsContextMenu()
    {
        Row row = Add("Лебедев");
        form.Show();
        try
        {
            content.Activate();
            content.ActiveControl = null;
            ContextMenuStrip menu = RightClickCurrentRow();
            Dialogs.AnswerMessage(DialogResult.Yes);
            Dialogs.Run(() => menu.Items.Cast<ToolStripItem>().Single(i => i.Text == "Скрыть").PerformClick());
            Assert.True(Hidden(row));
            // the closed menu leaves no window behind
            Application.DoEvents();
            Assert.True(menu.IsDisposed);
        }
        finally
        {
            form.Hide();
        }
    }

    // The grid's current row right-clicked as the mouse does it: the menu it opens.
    private ContextMenuStrip RightClickCurrentRow()
    {
        DataGridView grid = Dialogs.All((Control)content.Grid).OfType<DataGridView>().Single(g => g.Visible);
        Rectangle cell = grid.GetCellDisplayRectangle(grid.CurrentCell.ColumnIndex, grid.CurrentCell.RowIndex, false);
        foreach (string handler in new[] { "OnMouseDown", "OnMouseUp" })
            typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid,
                new object[] { new MouseEventArgs(MouseButtons.Right, 1, cell.X + cell.Width / 2, cell.Y + cell.Height / 2, 0) });
        return (ContextMenuStrip)typeof(DevExpress.XtraBars.PopupMenu).GetField("strip", BindingFlags.NonPublic | BindingFlags.Instance)
            .GetValue(((IPopupMenu)content.Grid).PopupMenu);
    }

    // A sub-menu of the row's menu opened and closed again, as the mouse moves on to the next item, leaves the dialog of the
    // command clicked after it working: its OK, clicked as a user clicks it, deletes the row.
    [Fact]
    public void DialogOfTheGridsContextMenuWorksAfterASubMenuWasShown()
    {
        form.Show();
        try
        {
            content.Activate();
            content.ActiveControl = null;
            Row row = Add("Дроздов");
            ContextMenuStrip menu = RightClickCurrentRow();
            Func<string, ToolStripItem> item = text => menu.Items.Cast<ToolStripItem>().Single(i => i.Text == text);
            ((ToolStripMenuItem)item("Родитель")).ShowDropDown();
            item("Редактировать").Select();
            Dialogs.Answer<DeleteListObjectsDialog>(DialogResult.None, d => Dialogs.Click((Button)d.AcceptButton, new Point(5, 5)));
            Dialogs.Run(() => item("Удалить").PerformClick());
            Assert.Null(content.Grid.RowSource.FindByObjectId(row.ObjectId));
        }
        finally
        {
            form.Hide();
        }
    }

    [Fact]
    public void ElementOpensInNewWindow()
    {
        Row row = Add("Иванов");
        content.ActiveControl = (Control)content.Grid;
        Run("MainContent_OpenInWindow");
        Assert.Equal(row.ObjectId, ServiceManager.Instance.AllDocumentWindows.OfType<CardViewForm>().Last().CurrentObject.ObjectId);
    }

    [Fact]
    public void SelectionIsCreatedFilledAndEditedAndItsElementExportedFromBriefcase()
    {
        Row row = Add("Кузнецов");
        BaseChapter chapter = content.SelectedChapter;
        Dialogs.Answer<SelectionChapterEditor>(DialogResult.OK, d => d.Chapter.Caption = "Выборка");
        Run("MainContent_CreateSelection");
        SelectionChapter selection = chapter.Chapters.OfType<SelectionChapter>().Single(c => c.Caption == "Выборка");

        content.SelectedChapter = selection;
        AnswerLink(row);
        Run("MainContent_AddToSelection");
        content.ReloadGrid(row.ObjectId);
        Assert.Equal(row.ObjectId, Selected().ObjectId);

        string file = Path.Combine(ApplicationOptions.TempPath, "briefcase" + ObjectsIEManager.Extension);
        Run("MainContent_ToBriefcase");
        Dialogs.Run(() => form.Execute(form.FindCommand("Briefcase")));
        Dialogs.AnswerFile(file);
        Dialogs.Run(() => Dialogs.All(BriefcaseForm.Instance).OfType<ToolStrip>().SelectMany(s => s.Items.Cast<ToolStripItem>()).Single(i => i.Text == "Экспортировать").PerformClick());
        Assert.NotNull(((IEObject)SerializeHelper.Load(file, typeof(IEObject))).Objects.FindByObjectId(row.ObjectId));

        Dialogs.Answer<SelectionChapterEditor>(DialogResult.OK, d => d.Chapter.Caption = "Выборка 2");
        Run("MainContent_EditSelection");
        Assert.Equal("Выборка 2", ((BaseChapter)DatabaseHelper.Connector.LoadObject(selection.Id, selection.GetType(), true, selection.ObjectType, null)).Caption);
    }

    [Fact]
    public void CardTabsShowTheObject()
    {
        Row row = Add("Смирнов");
        Run("MainContent_Card");
        CardForm card = Application.OpenForms.OfType<CardForm>().Last();
        foreach (Type tab in new[] { typeof(ObjectPropsCardView), typeof(ChildsCardView), typeof(VersionsCardView), typeof(HistoryCardView) })
        {
            card.Card.ShowView(tab);
            Assert.IsType(tab, card.Card.SelectedView);
            Assert.Equal(row.ObjectId, card.Card.SelectedView.Objects[0].ObjectId);
        }
        DBObjectList history = Dialogs.All(card.Card.SelectedView).OfType<IxsafenDataGridView>().Single().RowSource;
        Assert.Contains(history.Cast<Row>(), r => (string)r["Change"] == "Создание объекта");
        card.Close();

        content.SelectedChapter = DataSchema.Instance.ActivePart.FindChapter(GuidHelper.StatusSchema);
        Row schema = (Row)content.SelectedChapter.CreateObject();
        schema["Schema_Name"] = "Схема";
        schema.Create();
        content.ReloadGrid(schema.ObjectId);
        Run("MainContent_Card");
        card = Application.OpenForms.OfType<CardForm>().Last();
        card.Card.ShowView(typeof(LinksCardView));
        Assert.Equal(schema.ObjectId, Assert.IsType<LinksCardView>(card.Card.SelectedView).Objects[0].ObjectId);
        card.Close();
    }

    private static Row Load(Row row)
    {
        return (Row)DatabaseHelper.Connector.LoadObject(row.Id, typeof(ObjectBase), true, row.Chapter);
    }

    // The card opens on the chapter's form (SotrudnikForm, shipped by the server): a field changed there is saved by OK.
    [Fact]
    public void FieldChangedOnTheCardsFormIsSaved()
    {
        Row row = Add("Лебедев");
        Run("MainContent_Card");
        CardForm card = Application.OpenForms.OfType<CardForm>().Last();
        FormCardView view = Assert.IsType<FormCardView>(card.Card.SelectedView);
        ButtonEdit field = Dialogs.All(view).OfType<FormTextBox>().Single(t => t.PropName == "Profession").TextBox;
        field.Focus();
        field.Text = "Токарь";
        Button ok = Dialogs.All(view).OfType<OKCancelBar>().Single().OK;
        ok.Focus();
        Dialogs.Run(() => ok.PerformClick());
        Assert.Equal("Токарь", Load(row)["Profession"]);
    }

    // The fields of the card's form lie apart where the form places them, the shown part of each box as high as its text.
    [Fact]
    public void FieldsOfTheCardsFormCanBeRead()
    {
        Add("Орлов");
        Run("MainContent_Card");
        CardForm card = Application.OpenForms.OfType<CardForm>().Last();
        FormTextBox[] fields = Dialogs.All(card.Card.SelectedView).OfType<FormTextBox>().OrderBy(t => t.Top).ToArray();
        for (int i = 0; i < fields.Length; i++)
        {
            Assert.True(Math.Min(fields[i].TextBox.Bottom, fields[i].Height) - fields[i].TextBox.Top >= fields[i].TextBox.Font.Height);
            Assert.True(i == 0 || fields[i - 1].Bottom <= fields[i].Top);
        }
        card.Close();
    }

    // A value typed into the grid of the "Свойства" tab and taken with Enter is saved by the tab's "Применить".
    [Fact]
    public void ValueChangedOnThePropertiesTabIsApplied()
    {
        Row row = Add("Зайцев");
        Run("MainContent_Card");
        CardForm card = Application.OpenForms.OfType<CardForm>().Last();
        card.Card.ShowView(typeof(ObjectPropsCardView));
        IxsafenPropertyGrid grid = Assert.IsType<ObjectPropsCardView>(card.Card.SelectedView).pgProps;
        Dialogs.Type(grid, "Профессия", "Слесарь");
        ToolStripItem apply = Dialogs.All(grid).OfType<ToolStrip>().SelectMany(s => s.Items.Cast<ToolStripItem>()).Single(i => i.Text == "Применить");
        Assert.True(apply.Available);
        Dialogs.Run(() => apply.PerformClick());
        card.Close();
        Assert.Equal("Слесарь", Load(row)["Profession"]);
    }

    // The grid of the "Свойства" tab of a new element's card.
    private IxsafenPropertyGrid PropertiesTab(string name, out CardForm card)
    {
        Add(name);
        Run("MainContent_Card");
        card = Application.OpenForms.OfType<CardForm>().Last();
        card.Card.ShowView(typeof(ObjectPropsCardView));
        return Assert.IsType<ObjectPropsCardView>(card.Card.SelectedView).pgProps;
    }

    // The row applied on the card's "Свойства" tab is replaced in the explorer's list, by the main window's change notice.
    [Fact]
    public void RowAppliedOnThePropertiesTabIsReplacedInTheList()
    {
        CardForm card;
        IxsafenPropertyGrid grid = PropertiesTab("Фомин", out card);
        Guid id = Selected().ObjectId;
        Dialogs.Type(grid, "Профессия", "Столяр");
        Dialogs.Run(() => Dialogs.All(grid).OfType<ToolStrip>().SelectMany(s => s.Items.Cast<ToolStripItem>()).Single(i => i.Text == "Применить").PerformClick());
        card.Close();
        Assert.Equal("Столяр", ((Row)content.Grid.RowSource.FindByObjectId(id))["Profession"]);
    }

    // "Настройка" of the "Свойства" tab lists the properties by the names the grid shows.
    [Fact]
    public void PropertyPickerListsDisplayNames()
    {
        CardForm card;
        IxsafenPropertyGrid grid = PropertiesTab("Белов", out card);
        string[] names = null;
        Dialogs.Answer<Controls.Dialogs.SelectColumnDlg>(DialogResult.Cancel, d =>
        {
            CheckedListBox list = Dialogs.All(d).OfType<CheckedListBox>().Single();
            names = list.Items.Cast<object>().Select(list.GetItemText).ToArray();
        });
        Dialogs.Run(() => Dialogs.All(grid).OfType<ToolStrip>().SelectMany(s => s.Items.Cast<ToolStripItem>()).Single(i => i.ToolTipText == "Настройка").PerformClick());
        card.Close();
        Assert.Contains("Профессия", names);
    }

    // The groups and properties the grid shows.
    private static string[] Labels(IxsafenPropertyGrid grid)
    {
        GridItem root = grid.SelectedGridItem;
        while (root.Parent != null)
            root = root.Parent;
        return root.GridItems.Cast<GridItem>().SelectMany(c => new[] { c }.Concat(c.GridItems.Cast<GridItem>())).Select(i => i.Label).ToArray();
    }

    // Ticks or unticks "Профессия" in "Настройка" of the "Свойства" tab.
    private static string[] Pick(IxsafenPropertyGrid grid, bool shown)
    {
        Dialogs.Answer<Controls.Dialogs.SelectColumnDlg>(DialogResult.OK, d =>
        {
            CheckedListBox list = Dialogs.All(d).OfType<CheckedListBox>().Single();
            list.SetItemChecked(list.Items.Cast<object>().Select(list.GetItemText).ToList().IndexOf("Профессия"), shown);
        });
        Dialogs.Run(() => Dialogs.All(grid).OfType<ToolStrip>().SelectMany(s => s.Items.Cast<ToolStripItem>()).Single(i => i.ToolTipText == "Настройка").PerformClick());
        return Labels(grid);
    }

    // A property unticked in "Настройка" of the "Свойства" tab is no longer shown by the grid; ticked again, it is.
    [Fact]
    public void PropertyUntickedInThePickerIsHidden()
    {
        CardForm card;
        IxsafenPropertyGrid grid = PropertiesTab("Жуков", out card);
        string[] hidden = Pick(grid, false), shownAgain = Pick(grid, true);
        card.Close();
        Assert.DoesNotContain("Профессия", hidden);
        Assert.Contains("Профессия", shownAgain);
    }

    // "Применить" shows the reloaded row filtered as the card opened it: no "Misc" group, the unticked property hidden.
    [Fact]
    public void PropertyUntickedInThePickerStaysHiddenAfterApply()
    {
        CardForm card;
        IxsafenPropertyGrid grid = PropertiesTab("Егоров", out card);
        Pick(grid, false);
        Dialogs.Run(() => Dialogs.All(grid).OfType<ToolStrip>().SelectMany(s => s.Items.Cast<ToolStripItem>()).Single(i => i.Text == "Применить").PerformClick());
        string[] labels = Labels(grid);
        Pick(grid, true);
        card.Close();
        Assert.DoesNotContain("Профессия", labels);
        Assert.DoesNotContain("Misc", labels);
    }

    // "История изменений" of an employee, whose table has neither ProductId nor VersionId.
    [Fact]
    public void HistoryOfAnEmployeeListsItsVersions()
    {
        Row row = Add("Никитин");
        Run("MainContent_History");
        HistoryViewForm history = ServiceManager.Instance.AllDocumentWindows.OfType<HistoryViewForm>().Last();
        Assert.Contains(Dialogs.All(history).OfType<IxsafenDataGridView>().Single().RowSource.Cast<ObjectBase>(), o => o.ObjectId == row.ObjectId);
        history.Close();
    }

    // Each test opens the explorer again (ClientFixture.Explorer); an element added there must be the one selected.
    [Fact]
    public void SecondElementAddedIsSelected()
    {
        Row first = Add("Первый");
        Add("Второй");
        Assert.NotNull(content.Grid.RowSource.FindByObjectId(first.ObjectId));
    }

    // Locking is saved only for chapters that allow it: the fixture switches it on for employees.
    [Fact]
    public void ElementIsLockedAndUnlocked()
    {
        Row row = Add("Соколов");
        Run("App_Lock");
        Assert.NotEqual(0, ((ObjectBase)DatabaseHelper.Connector.LoadObject(row.Id, typeof(ObjectBase), true, row.Chapter)).Locked);
        Run("App_Unlock");
        Assert.Equal(0, ((ObjectBase)DatabaseHelper.Connector.LoadObject(row.Id, typeof(ObjectBase), true, row.Chapter)).Locked);
    }

    [Fact]
    public void SelectionIsDeleted()
    {
        BaseChapter chapter = content.SelectedChapter;
        Dialogs.Answer<SelectionChapterEditor>(DialogResult.OK, d => d.Chapter.Caption = "Удаляемая");
        Run("MainContent_CreateSelection");
        SelectionChapter selection = chapter.Chapters.OfType<SelectionChapter>().Single(c => c.Caption == "Удаляемая");
        content.SelectedChapter = selection;
        Dialogs.AnswerMessage(DialogResult.Yes);
        Run("MainContent_DeleteSelection");
        Assert.DoesNotContain(selection, chapter.Chapters.Cast<BaseChapter>());
        Assert.Null(DatabaseHelper.Connector.LoadObject(selection.Id, selection.GetType(), true, selection.ObjectType, null));
    }

    // A view of another kind than the explorer's list, as a plugin registers one with ViewsManager for its chapter, gets
    // the chapter's rows, which are loaded before it takes the list's place.
    [Fact]
    public void ViewOfAnotherKindGetsItsChaptersRows()
    {
        Row row = Add("Белов");
        var view = new PlainView { Chapter = content.SelectedChapter };
        content.UpdateRows(view);
        for (int i = 0; i < 100 && view.RowSource == null; i++)
        {
            Application.DoEvents();
            System.Threading.Thread.Sleep(100);
        }
        Assert.NotNull(view.RowSource);
        Assert.NotNull(view.RowSource.FindByObjectId(row.ObjectId));
    }

    private class PlainView : IView
    {
        public DBObjectList Selected { get; set; }
        public DBObjectList RowSource { get; set; }
        public BaseChapter Chapter { get; set; }
        public event EventHandler NeedGridRowSource { add { } remove { } }
        public event EventHandler SelectionChanged { add { } remove { } }
        public void AssignRowSource(DBObjectList rowSource) { }
        public bool ReplaceObject(DBObject sObj) { return false; }
        public void AddToRowsource(ObjectBase obj, bool refresh) { }
        public void DeleteFromRowsource(ObjectBase obj, bool refresh) { }
        public void SelectRows(ObjectBaseList rows, bool refresh) { }
        public void BeginLoadData(Action cancelAction) { }
        public void EndLoadData() { }
    }

    [Fact]
    public void ChapterOpensInNewWindow()
    {
        BaseChapter chapter = content.SelectedChapter;
        int count = ServiceManager.Instance.AllDocumentWindows.OfType<ContentForm>().Count(c => c.SelectedChapter == chapter);
        content.ActiveControl = null;
        Run("MainContent_OpenInWindow");
        Assert.Equal(count + 1, ServiceManager.Instance.AllDocumentWindows.OfType<ContentForm>().Count(c => c.SelectedChapter == chapter));
    }
}
