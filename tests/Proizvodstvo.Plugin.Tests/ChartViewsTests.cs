using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Calculation.Controls;
using Calculation.Controls.CommonControls;
using Calculation.Controls.Dialogs;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Controls.Forms;
using Calculation.Database;
using Proizvodstvo.Plugin.Client;
using Xunit;

/// <summary>
/// The views of the scheduler window (ShedullerGraphicForm) and the tables and dialogs it opens by name, in the running
/// client, on an order whose operation is placed on a work place.
/// </summary>
[Collection("production client")]
public class ChartViewsTests : IDisposable
{
    private readonly ProductionClientFixture fixture;

    public ChartViewsTests(ProductionClientFixture fixture)
    {
        this.fixture = fixture;
    }

    private readonly List<Row> orders = new List<Row>();

    // the orders go, as the unlicensed server keeps ten at most
    public void Dispose()
    {
        foreach (Row order in orders)
            order.Delete();
    }

    // An active order whose second batch has an operation placed on the work place (an operation time linked to it, as
    // the scheduler stores it; the loader places the times of operations made from a parent operation, here the order's
    // operation) and one that nothing places; the window opened on them: order, placed operation, its time, the other
    // operation, the window.
    private object[] PlacedOrder(string nomer)
    {
        fixture.OpenPart();
        Row[] rows = SheduleTests.Order(nomer);
        Row zakaz = rows[0], izdelie = rows[2], parent = rows[4], rabMesto = rows[6];
        orders.Add(zakaz);
        Row partia = SheduleTests.Create("IzdPartia", zakaz, "Izdelie", izdelie, "Kolvo", 2);
        SheduleTests.Link(izdelie, partia);
        Row[] opers = new[] { "Токарная", "Фрезерная" }.Select(name =>
        {
            Row oper = SheduleTests.Create("Oper", zakaz, "Name", name, "ParentOper", parent, "Zakaz", zakaz, "Izdelie", izdelie, "IzdPartia", partia, "Kolvo", 2, "UseOper", true);
            SheduleTests.Link(partia, oper);
            return oper;
        }).ToArray();
        Row time = SheduleTests.Create("OperTime", zakaz, "Oper", opers[0], "RabMesto", rabMesto, "Kolvo", 2,
            "TimeStart", new DateTime(2026, 3, 2, 8, 0, 0), "TimeEnd", new DateTime(2026, 3, 2, 12, 0, 0));
        SheduleTests.Link(opers[0], time);
        return new object[] { zakaz, opers[0], time, opers[1], ChartTests.OpenChart(fixture, "POpenChart") };
    }

    // The form a command adds as a document (in its application window).
    private T Document<T>(string command) where T : Control
    {
        var open = ServiceManager.Instance.AllDocumentWindows.ToList();
        ChartTests.Run(fixture, command);
        var window = ServiceManager.Instance.AllDocumentWindows.Except(open).OfType<AppWindow>().Single();
        return Assert.IsAssignableFrom<T>(window.Child);
    }

    // "Заказ" takes the order picked in SelectActiveZakazDlg (with "Диаграмма Ганта": the order's chart), and keeps the
    // view when none is picked.
    [Fact]
    public void OrderView()
    {
        object[] placed = PlacedOrder("З-500");
        Row zakaz = (Row)placed[0];
        var chart = (ShedullerGraphicForm)placed[4];

        Dialogs.Answer<FormDialog>(DialogResult.Cancel);
        ChartTests.Run(fixture, "ShedullerViewZakaz");
        Assert.Equal(Mode.Chart, chart.Mode);

        Dialogs.Answer<FormDialog>(DialogResult.OK, d =>
        {
            ListBox list = Dialogs.All(d).OfType<ListBox>().Single();
            list.SelectedIndex = list.Items.IndexOf(list.Items.Cast<ObjectBase>().Single(o => o.ObjectId == zakaz.ObjectId));
            d.Row["GantView"] = true;
        });
        ChartTests.Run(fixture, "ShedullerViewZakaz");
        Assert.Equal(Mode.Zakaz, chart.Mode);
        Assert.Equal(zakaz.ObjectId, ((Row)((dynamic)chart.ActiveZakaz).Row).ObjectId);
    }

    // The tables the window opens as documents show its data: the operations to set up, the materials, the load of the
    // work places, the orders' completion, the operations no time places; "Информация" shows the calculation's options.
    [Fact]
    public void TablesAndInfo()
    {
        object[] placed = PlacedOrder("З-600");
        Row zakaz = (Row)placed[0], oper = (Row)placed[1], other = (Row)placed[3];

        var options = Document<FormUserControl>("Sheduller.OperOptions");
        Assert.Contains(Dialogs.All(options).OfType<FormObjectGrid>().Single().RowSource.Cast<Row>(), r => r.ObjectId == oper.ObjectId);

        var workTime = Document<FormUserControl>("ShedullerWorkTime");
        DataTable load = (DataTable)Dialogs.All(workTime).OfType<DataGridView>().Single().DataSource;
        Assert.Equal(4.0, load.Rows.Cast<DataRow>().Single(r => (string)r[0] == "Станок З-600")[1]);

        var compliting = Document<FormUserControl>("ShedullerUchCompliting");
        DataTable orders = (DataTable)Dialogs.All(compliting).OfType<DataGridView>().Single().DataSource;
        Assert.Equal(1, orders.Rows.Cast<DataRow>().Single(r => (string)r[0] == "З-600")[1]);

        var notAffected = Document<FormUserControl>("ShedullerNotAffected");
        Assert.Contains(Dialogs.All(notAffected).OfType<FormObjectGrid>().Single().RowSource.Cast<Row>(), r => r.ObjectId == other.ObjectId);

        var materials = Document<FormUserControl>("Sheduller.Materials");
        Assert.Equal(0, ((DataTable)Dialogs.All(materials).OfType<DataGridView>().Single().DataSource).Rows.Count);

        // every option can be read: the box lies within its field, and its lines fit or it scrolls
        string info = null;
        bool readable = false;
        Dialogs.Answer<FormDialog>(DialogResult.OK, d =>
        {
            info = (string)d.Row["SO"];
            FormMultiTextBox field = Dialogs.All(d).OfType<FormMultiTextBox>().Single();
            TextBox box = Dialogs.All(field.TextBox).OfType<TextBox>().Single();
            readable = field.TextBox.Bottom <= field.Height && (box.Multiline && box.ScrollBars.HasFlag(ScrollBars.Vertical)
                || box.GetPositionFromCharIndex(box.TextLength - 1).Y + box.Font.Height <= box.ClientSize.Height);
        });
        ChartTests.Run(fixture, "ShedullerInfo");
        Assert.False(string.IsNullOrEmpty(info));
        Assert.True(readable);
    }

    // The tab of each table the window opens as a document shows its form's title.
    [Fact]
    public void TablesTabsShowTheirTitles()
    {
        PlacedOrder("З-650");
        foreach (string[] table in new[] { new[] { "Sheduller.OperOptions", "Настройка операций" }, new[] { "ShedullerNotAffected", "Не расчитанные операции" },
            new[] { "ShedullerWorkTime", "Загрузка оборудования" }, new[] { "ShedullerUchCompliting", "Выполняемость заказа" } })
        {
            var window = (AppWindow)Document<FormUserControl>(table[0]).Parent;
            Assert.Equal(table[1], ((TabPage)window.DockPanel.Parent).Text);
        }
    }

    // "Настройка операций" and "Список не расчитанных операций" show their operations in columns of the chapter's fields.
    [Fact]
    public void OperationTablesShowTheOperationsFields()
    {
        PlacedOrder("З-650");
        foreach (string command in new[] { "Sheduller.OperOptions", "ShedullerNotAffected" })
        {
            DataGridView shown = Dialogs.All(Document<FormUserControl>(command)).OfType<DataGridView>().Single();
            Assert.Equal("Номер операции", shown.Columns["NomerOper"].HeaderText);
            Assert.Contains(shown.Rows.Cast<DataGridViewRow>(), r => (string)r.Cells["Name"].FormattedValue == "Фрезерная");
        }
    }

    // "Табличный вид" shows a row per operation time in the grid of ShedullerTableView (a completed one, shown with
    // "Показывать завершенные", as "Выполнено"); its "Предварительный просмотр" prints that grid.
    [Fact]
    public void TableViewAndPreview()
    {
        Row time = (Row)PlacedOrder("З-700")[2];
        time["Completed"] = true;
        time.Save();
        var chart = ChartTests.OpenChart(fixture, "POpenChart");
        ChartTests.Run(fixture, "ShedullerShowCompleted");

        ChartTests.Run(fixture, "ShedullerViewTable");
        Assert.Equal(Mode.Table, chart.Mode);
        FormObjectGrid grid = Dialogs.All(chart).OfType<FormObjectGrid>().Single();
        Assert.True((bool)grid.RowSource.Cast<dynamic>().Single(r => ((Row)r.OperTime).ObjectId == time.ObjectId).Completed);

        var open = Application.OpenForms.Cast<Form>().ToList();
        ChartTests.Run(fixture, "Preview");
        var preview = Assert.IsType<DevExpress.XtraPrinting.Preview.PrintPreviewRibbonFormEx>(Application.OpenForms.Cast<Form>().Except(open).Single());
        Assert.Equal(1, preview.PrintingSystem.Document.PageCount);
        Dialogs.Run(() => preview.Close());
    }

    // A department's saved schedule of the placed order, holding its time (the time's Schedule).
    private static Row SavedSchedule(object[] placed)
    {
        Row schedule = SheduleTests.Create("Schedule", null, "Name", "Расписание", "Podrazd", SheduleTests.Create("Podrazd", null));
        SheduleTests.Create("Schedule_Row", schedule, "Zakaz", placed[0]);
        Row time = (Row)placed[2];
        time["Schedule"] = schedule;
        time.Save();
        return schedule;
    }

    // "Вид посменного расписания" on a saved schedule (a department's, of the order, the time's) opened with "Открыть
    // график" shows the time as a shift-task row (DocDayPlane_Row) in P.TableShedulleView's grid; "Сохранить" stores the
    // row with the schedule, and the schedule opens again on it.
    [Fact]
    public void DocPlanesViewShowsTheScheduleTimeAsShiftTaskRowAndSaveStoresIt()
    {
        object[] placed = PlacedOrder("З-800");
        Row oper = (Row)placed[1], time = (Row)placed[2];
        Row schedule = SavedSchedule(placed);
        var chart = ChartTests.OnCard(fixture, schedule, () => ChartTests.OpenChart(fixture, "POpenChart"));

        ChartTests.Run(fixture, "ShedullerViewDocPlanes");
        Assert.Equal(Mode.DocPlanes, chart.Mode);
        FormObjectGrid grid = Dialogs.All(chart).OfType<FormObjectGrid>().Single();
        Row row = grid.RowSource.Cast<Row>().Single();
        Assert.Equal(oper.ObjectId, ((IElementWithProperties)row).GetLinkValue("Oper"));
        Assert.Equal(time["TimeStart"], row["TimeStart"]);

        ChartTests.Run(fixture, "Save");
        Assert.Equal(oper.ObjectId, ((IElementWithProperties)StoredRow(schedule)).GetLinkValue("Oper"));
        Assert.Equal(time["TimeStart"], DocPlanesView(schedule).RowSource.Cast<Row>().Single()["TimeStart"]);
    }

    // "Вид посменного расписания" of the saved schedule, opened with "Открыть график": its grid.
    private FormObjectGrid DocPlanesView(Row schedule)
    {
        var chart = ChartTests.OnCard(fixture, schedule, () => ChartTests.OpenChart(fixture, "POpenChart"));
        ChartTests.Run(fixture, "ShedullerViewDocPlanes");
        return Dialogs.All(chart).OfType<FormObjectGrid>().Single();
    }

    private static Row StoredRow(Row schedule)
    {
        return (Row)Query.CreateNormal("SELECT * FROM DocDayPlane_Row WHERE DocumentId = ?", schedule.ObjectId).LoadRows().Single();
    }

    // In "Вид посменного расписания", "Добавить в сменное задание" puts the checked row, started now, into a new shift task
    // of its work place and schedule (stored), whose card "Открыть сменное задание" opens; "Исключить из сменного задания"
    // takes it out again, back to planning.
    [Fact]
    public void DocPlanesViewAddsTheRowToAShiftTaskAndRemovesIt()
    {
        object[] placed = PlacedOrder("З-810");
        Row time = (Row)placed[2];
        Row schedule = SavedSchedule(placed);
        FormObjectGrid grid = DocPlanesView(schedule);
        Dialogs.Run(() => grid.Checked = new DBObjectList(grid.RowSource.Cast<DBObject>().ToList()));

        ChartTests.Run(fixture, "PTableView.CreateDocDayPlanes");
        Row row = StoredRow(schedule);
        Assert.Equal(4, row["OperStatus"]);
        Assert.True((DateTime)row["TimeStart"] > (DateTime)time["TimeStart"]);
        var plan = (IElementWithProperties)Query.CreateNormal("SELECT * FROM DocDayPlane WHERE Id = ?", row.ParentObjId).LoadRows().Single();
        Assert.Equal(schedule.ObjectId, plan.GetLinkValue("Shedule"));
        Assert.Equal(((IElementWithProperties)time).GetLinkValue("RabMesto"), plan.GetLinkValue("RabMesto"));

        // "Выделение" > "Не выполненные в составе планов" checks the row, now in the task and not finished, in the grid
        // painted as the window shows it (the grid keeps the checks in the row tags its painting makes, with the check
        // cells it reads)
        Dialogs.Run(() =>
        {
            using (var bitmap = new System.Drawing.Bitmap(grid.Tree.Width, grid.Tree.Height))
            using (var graphics = System.Drawing.Graphics.FromImage(bitmap))
                typeof(Control).GetMethod("OnPaint", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid.Tree, new object[] { new PaintEventArgs(graphics, grid.Tree.ClientRectangle) });
            var view = grid.Tree.ColumnView;
            for (int i = 0; i < view.DataRowCount; i++)
                view.GetRowCellValue(i, view.Columns["_Check"]);
        });
        ChartTests.Run(fixture, "PTableView.Check.NotFinished");
        Assert.Equal(row.ObjectId, grid.Checked.Cast<DBObject>().Single().ObjectId);

        // "Открыть сменное задание" opens the task's card
        var open = ServiceManager.Instance.AllDocumentWindows.ToList();
        ChartTests.Run(fixture, "PTableView.OpenPlane");
        var card = Assert.IsType<CardViewForm>(ServiceManager.Instance.AllDocumentWindows.Except(open).Single());
        Assert.Equal(((Row)plan).ObjectId, card.Card.CurrentObj.ObjectId);
        Dialogs.Run(() => card.Close());

        ChartTests.Run(fixture, "PTableView.RemoveFromPlane");
        row = StoredRow(schedule);
        Assert.Equal(1, row["OperStatus"]);
        Assert.Equal(0, row.ParentObjId);
    }

    // The view's rows selected that it may change.
    private static void SelectEditable(FormObjectGrid grid)
    {
        Dialogs.Run(() => grid.Selected = new DBObjectList(grid.RowSource.Cast<Row>().Where(r => !r.ReadOnly).ToList<DBObject>()));
    }

    // The view's editable rows selected, and the row other (a work place, a material) chosen in the dialog that follows.
    private static void SelectEditableAndChoose(FormObjectGrid grid, Row other)
    {
        SelectEditable(grid);
        Dialogs.Answer<SelectionDialog>(DialogResult.OK, d =>
        {
            ListBox list = Dialogs.All(d).OfType<ListBox>().Single();
            list.SelectedItem = list.Items.Cast<ObjectBase>().Single(o => o.ObjectId == other.ObjectId);
        });
    }

    // "Заменить раб. место" moves the selected row to the work place chosen among those of its section; it ends after
    // its norms (the time's piece time for its pieces) on that place's calendar; stored.
    [Fact]
    public void DocPlanesViewMovesTheRowToAnotherWorkPlace()
    {
        object[] placed = PlacedOrder("З-830");
        ((Row)placed[2])["TSh"] = 30.0;
        Row schedule = SavedSchedule(placed);
        Row other = SheduleTests.Create("RabMesto", null, "Name", "Станок З-830/2", "Active", true, "CanPlan", true, "WorkCoef", 1.0, "Calendar", CalculationTests.Shift());
        FormObjectGrid grid = DocPlanesView(schedule);
        SelectEditableAndChoose(grid, other);
        ChartTests.Run(fixture, "PTableView.ReplaceRabMesto");
        Row row = StoredRow(schedule);
        Assert.Equal(other.ObjectId, ((IElementWithProperties)row).GetLinkValue("RabMesto"));
        Assert.Equal(new DateTime(2026, 3, 2, 9, 0, 0), row["TimeEnd"]);
    }

    // "Заменить раб. место в ТП" moves the selected row and its operation's calculated norm (one of its norms) to the work
    // place chosen among those of its group; both stored.
    [Fact]
    public void DocPlanesViewMovesTheOperationToAnotherWorkPlace()
    {
        object[] placed = PlacedOrder("З-835");
        Row oper = (Row)placed[1];
        Row norma = SheduleTests.Create("RabMestoNorma", (Row)placed[0], "RabMesto", ((dynamic)placed[2]).RabMesto, "TSh", 30.0);
        SheduleTests.Link(oper, norma);
        oper["RabMestoNormaCalculated"] = norma;
        oper.Save();
        Row schedule = SavedSchedule(placed);
        Row other = SheduleTests.Create("RabMesto", null, "Name", "Станок З-835/2", "Active", true, "CanPlan", true, "WorkCoef", 1.0, "Calendar", CalculationTests.Shift());
        FormObjectGrid grid = DocPlanesView(schedule);
        SelectEditableAndChoose(grid, other);
        ChartTests.Run(fixture, "PTableView.ReplaceRabMestoInOper");
        Assert.Equal(other.ObjectId, ((IElementWithProperties)StoredRow(schedule)).GetLinkValue("RabMesto"));
        var stored = (IElementWithProperties)Query.CreateNormal("SELECT * FROM RabMestoNorma WHERE Id = ?", norma.Id).LoadRows().Single();
        Assert.Equal(other.ObjectId, stored.GetLinkValue("RabMesto"));
    }

    // "Отсутствует материал" marks the selected row's operation in the schedule (its row of the schedule) as waiting for
    // its material: commented and started after everything else; "Материал появился" takes the mark back. Stored.
    [Fact]
    public void DocPlanesViewMarksTheMissingMaterial()
    {
        object[] placed = PlacedOrder("З-837");
        Row schedule = SavedSchedule(placed);
        Row operRow = SheduleTests.Create("Schedule_Row", schedule, "Oper", placed[1]);
        FormObjectGrid grid = DocPlanesView(schedule);
        SelectEditable(grid);
        Func<Row> stored = () => (Row)Query.CreateNormal("SELECT * FROM Schedule_Row WHERE Id = ?", operRow.Id).LoadRows().Single();

        ChartTests.Run(fixture, "PTableView.NotHaveMaterial");
        Assert.Equal("Нет материала", stored()["Comment"]);
        Assert.Equal(Service.IxsafenDateTime.MaxTime.AddYears(-20), stored()["StartAfter"]);
        Assert.Equal("Нет материала", Query.CreateNormal("SELECT * FROM Oper WHERE Id = ?", ((Row)placed[1]).Id).LoadRows().Cast<Row>().Single()["Comment"]);

        ChartTests.Run(fixture, "PTableView.HaveMaterial");
        Assert.Equal("", stored()["Comment"] ?? "");
        Assert.False(stored()["StartAfter"] is DateTime after && after.Year > 1950);
    }

    // "Заменить материал" gives the selected row's batch the material chosen in its chapter in place of the row's (the
    // batch's), in its quantity; the batch is stored and the row shows the new material.
    [Fact]
    public void DocPlanesViewReplacesTheMaterialOfTheRowsBatch()
    {
        object[] placed = PlacedOrder("З-838");
        Row partia = (Row)((Row)placed[1])["IzdPartia"];
        Row material = SheduleTests.Create("AllPocup", null), other = SheduleTests.Create("AllPocup", null);
        Link link = partia.AddLink(material);
        link["Kolvo"] = 3.0;
        DatabaseHelper.Connector.SaveLink(link);
        FormObjectGrid grid = DocPlanesView(SavedSchedule(placed));
        Assert.Equal(material.ObjectId, ((IElementWithProperties)grid.RowSource.First).GetLinkValue("Material"));
        SelectEditableAndChoose(grid, other);
        ChartTests.Run(fixture, "PTableView.ReplaceMaterial");
        Assert.Equal(other.ObjectId, ((IElementWithProperties)grid.RowSource.First).GetLinkValue("Material"));
        Row stored = (Row)Query.CreateNormal("SELECT * FROM IzdPartia WHERE ObjectId = ?", partia.ObjectId).LoadRows().First;
        Link replaced = (Link)Assert.Single(stored.OwnLinks.FindChapterLinks("AllPocup"));
        Assert.Equal(other.ObjectId, replaced.ChildRowId);
        Assert.Equal(3.0, replaced["Kolvo"]);
    }

    // A time of the order's other operation on the same work place, 12:00 to 16:00, in the schedule, with the values
    // given (name, value).
    private static void SecondTime(object[] placed, Row schedule, params object[] values)
    {
        Row time = SheduleTests.Create("OperTime", (Row)placed[0], new object[] { "Oper", placed[3], "RabMesto", ((dynamic)placed[2]).RabMesto,
            "Kolvo", 2, "TimeStart", new DateTime(2026, 3, 2, 12, 0, 0), "TimeEnd", new DateTime(2026, 3, 2, 16, 0, 0), "Schedule", schedule }
            .Concat(values).ToArray());
        SheduleTests.Link((Row)placed[3], time);
    }

    // "Распределить время выполнения" shares the span of the selected rows of a work place (first start to last end) among
    // them after their norms for the pieces made: 30 and 60 min a piece, two pieces each, over 8:00 to 16:00.
    [Fact]
    public void DocPlanesViewSplitsTheTimeAfterTheNorms()
    {
        object[] placed = PlacedOrder("З-840");
        Row first = (Row)placed[2];
        first["TSh"] = 30.0;
        Row schedule = SavedSchedule(placed);
        SecondTime(placed, schedule, "TSh", 60.0);
        FormObjectGrid grid = DocPlanesView(schedule);
        List<Row> rows = grid.RowSource.Cast<Row>().Where(r => !r.ReadOnly).OrderBy(r => (DateTime)r["TimeStart"]).ToList();
        rows.ForEach(r => r["KolvoCreated"] = 2);
        Dialogs.Run(() => grid.Selected = new DBObjectList(rows.ToList<DBObject>()));

        ChartTests.Run(fixture, "PTableView.SplitTime");
        Assert.Equal(new DateTime(2026, 3, 2, 10, 40, 0), rows[0]["TimeEnd"]);
        Assert.Equal(new DateTime(2026, 3, 2, 10, 40, 0), rows[1]["TimeStart"]);
        Assert.Equal(new DateTime(2026, 3, 2, 16, 0, 0), rows[1]["TimeEnd"]);
    }

    // Rows dragged with Shift (Move) and dropped on a row of the view stand before it on its work place: the second
    // time's row dropped on the first's goes first. (The drag loop itself, with its keys, is run by the window system
    // and is not driven here: the drop is raised as it ends.)
    [Fact]
    public void DocPlanesViewPutsTheDroppedRowBeforeTheRowDroppedOn()
    {
        object[] placed = PlacedOrder("З-845");
        Row first = (Row)placed[2];
        Row schedule = SavedSchedule(placed);
        SecondTime(placed, schedule);
        FormObjectGrid grid = DocPlanesView(schedule);
        List<Row> rows = grid.RowSource.Cast<Row>().Where(r => !r.ReadOnly).OrderBy(r => (int)r["SortIndex"]).ToList();
        Assert.Equal(first["TimeStart"], rows[0]["TimeStart"]);

        Drop(grid, rows[0], DragDropEffects.Move, rows[1]);
        Assert.True((int)rows[1]["SortIndex"] < (int)rows[0]["SortIndex"]);

        // with Control (Copy) a copy of the row, on the work place dropped on, joins the schedule's rows before it
        Drop(grid, rows[0], DragDropEffects.Copy, rows[1]);
        Guid oper = ((IElementWithProperties)rows[1]).GetLinkValue("Oper");
        Row copy = ((IEnumerable<DBObject>)((dynamic)grid.Parent).SD.PSchedule.DocPlaneRows).Cast<Row>()
            .Single(r => r != rows[1] && ((IElementWithProperties)r).GetLinkValue("Oper") == oper);
        Assert.True((int)copy["SortIndex"] < (int)rows[0]["SortIndex"]);
    }

    // rows dropped on the row target of the view's grid, dragged with the keys of effect (Shift: Move, Control: Copy)
    private static void Drop(FormObjectGrid grid, Row target, DragDropEffects effect, params Row[] rows)
    {
        Dialogs.Run(() =>
        {
            var view = grid.Tree.ColumnView;
            DataGridView shown = Dialogs.All(grid.Tree).OfType<DataGridView>().Single();
            var cell = shown.GetCellDisplayRectangle(shown.Columns["Oper"].Index,
                Enumerable.Range(0, view.DataRowCount).Single(i => view.GetRow(i) == target), false);
            var at = grid.Tree.PointToScreen(new System.Drawing.Point(cell.X + 1, cell.Y + 1));
            var data = new DataObject(new ObjectBaseList(rows));
            typeof(Control).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid.Tree,
                new object[] { new DragEventArgs(data, 0, at.X, at.Y, effect, effect) });
        });
    }

    // The pieces made, entered in the row's cell of the view's grid, finish the row: put into a new shift task of its work
    // place (stored), it is completed with the time a piece of its span on the work place's calendar (8:00 to 12:00, one
    // of two pieces: 240 min). Applied then ("Применен"), its next row, of the piece not made, joins the task after it.
    [Fact]
    public void DocPlanesViewFinishesTheRowWhosePiecesAreEntered()
    {
        FormObjectGrid grid = DocPlanesView(SavedSchedule(PlacedOrder("З-860")));
        Row schedule = (Row)grid.RowSource.Cast<dynamic>().Single().Document;
        EnterKolvoCreated(grid, "1");

        Row row = StoredRow(schedule);
        Assert.Equal(1, row["KolvoCreated"]);
        Assert.True((bool)row["Completed"]);
        Assert.Equal(240.0, row["TSh"]);
        Assert.Single(Query.CreateNormal("SELECT * FROM DocDayPlane WHERE Id = ?", row.ParentObjId).LoadRows());

        Dialogs.Run(() => Dialogs.All(grid.Tree).OfType<DataGridView>().Single().Rows[0].Cells["ItemApplied"].Value = true);
        Row next = grid.Selected.Cast<Row>().Single();
        Assert.Equal(1, next["Kolvo"]);
        Assert.Equal(row.ParentObjId, next.ParentObjId);
    }

    // The pieces made entered in the row that "Сохранить" stored before, and saved, are shown when the view opens again:
    // that row, finished, the time's only one (its shift task checked in).
    [Fact]
    public void DocPlanesViewShowsTheEnteredPiecesWhenOpenedAgain()
    {
        Row schedule = SavedSchedule(PlacedOrder("З-870"));
        DocPlanesView(schedule);
        ChartTests.Run(fixture, "Save");
        EnterKolvoCreated(DocPlanesView(schedule), "2");
        ChartTests.Run(fixture, "Save");

        Row row = DocPlanesView(schedule).RowSource.Cast<Row>().Single();
        Assert.Equal(2, row["KolvoCreated"]);
        Assert.True((bool)row["Completed"]);
        Row stored = StoredRow(schedule);
        Assert.Equal(stored.ObjectId, row.ObjectId);
        Assert.True(stored.ParentObjId > 0);
    }

    // The pieces made typed into the first row's cell "Изготовлено" of the view's grid, in the editor the cell opens.
    private static void EnterKolvoCreated(FormObjectGrid grid, string kolvo)
    {
        Dialogs.Run(() =>
        {
            DataGridView shown = Dialogs.All(grid.Tree).OfType<DataGridView>().Single();
            shown.CurrentCell = shown.Rows[0].Cells["KolvoCreated"];
            grid.Tree.ColumnView.ShowEditor();
            grid.Tree.ColumnView.ActiveEditor.EditValue = kolvo;
            grid.Tree.ColumnView.PostEditor();
        });
    }

    // A row spanning whole days on a work place whose shift is entered on one row, as the calendar's editor stores it
    // (8:00 to the break at 17:00; shifts 2 and 3 used, without times): a whole day counts the shift's 9 h, so 21 Dec
    // 8:00 to 23 Dec 10:00 is 20 h, 600 min a piece of two.
    [Fact]
    public void DocPlanesViewFinishesTheRowOverWholeDaysWithTheirShiftsHours()
    {
        Row row = FinishedOnOneRowShift("З-865", new DateTime(2026, 12, 21, 8, 0, 0), new DateTime(2026, 12, 23, 10, 0, 0), "2");

        Assert.Equal(600.0, row["TSh"]);
    }

    // A row finished on a work place whose calendar has its shift entered on one row is stored in the shift of its
    // end: 10:00 in the first shift, 18:40 after its end in none (3).
    [Theory]
    [InlineData(10, 0, 0)]
    [InlineData(18, 40, 3)]
    public void DocPlanesViewStoresTheShiftOfTheFinishedRowsEnd(int hour, int minute, int smena)
    {
        Row row = FinishedOnOneRowShift("З-866", new DateTime(2026, 3, 2, 8, 0, 0), new DateTime(2026, 3, 2, hour, minute, 0), "1");

        Assert.Equal(smena, row["Smena"]);
    }

    // The placed order's time, from start to end on its work place, whose calendar has its shift entered on one row (8:00
    // to the break at 17:00, the second row empty, as the calendar's editor stores it), finished in "Вид посменного
    // расписания" of its saved schedule with the pieces made: the row stored.
    private Row FinishedOnOneRowShift(string order, DateTime start, DateTime end, string kolvo)
    {
        object[] placed = PlacedOrder(order);
        Row time = (Row)placed[2], rabMesto = (Row)((dynamic)time).RabMesto;
        rabMesto["Calendar"] = CalculationTests.Shift(new WorkPeriod(TimeSpan.FromHours(8), TimeSpan.Zero, TimeSpan.FromHours(17), TimeSpan.Zero));
        rabMesto.Save();
        time["TimeStart"] = start;
        time["TimeEnd"] = end;
        Row schedule = SavedSchedule(placed);
        EnterKolvoCreated(DocPlanesView(schedule), kolvo);
        return StoredRow(schedule);
    }

    // "Готовность заказов" of the view opens the completion of the schedule's orders: its order's time, completed.
    [Fact]
    public void DocPlanesViewShowsTheOrdersCompletion()
    {
        object[] placed = PlacedOrder("З-850");
        ((Row)placed[2])["Completed"] = true;
        DocPlanesView(SavedSchedule(placed));

        var compliting = Document<FormUserControl>("PTableView.ZakazCompliting");
        DataTable orders = (DataTable)Dialogs.All(compliting).OfType<DataGridView>().Single().DataSource;
        Assert.Equal(1, orders.Rows.Cast<DataRow>().Single(r => (string)r[0] == "З-850")[2]);
    }
}
