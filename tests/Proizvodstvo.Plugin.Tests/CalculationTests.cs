using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Calculation.Controls;
using Calculation.Database;
using Proizvodstvo.Plugin.Client;
using Xunit;

/// <summary>
/// The schedule calculation (PShedule) and recalculation (PReShedule) of the production client plugin, run from their
/// commands in the running client.
/// </summary>
[Collection("production client")]
public class CalculationTests
{
    private static readonly DateTime Monday = new DateTime(2026, 3, 2);
    private readonly ProductionClientFixture fixture;

    public CalculationTests(ProductionClientFixture fixture)
    {
        this.fixture = fixture;
    }

    // A work calendar of one shift, 8:00-17:00 every day (or of the shift given).
    internal static Row Shift(WorkPeriod shift = null)
    {
        Row row = (Row)DataSchema.Instance.ActivePart.FindChapter(Service.GuidHelper.WorkCalendar).CreateObject();
        row["Name"] = "Одна смена";
        row.Create();
        WorkCalendar calendar = WorkCalendar.LoadWorkCalendar(row, false);
        calendar.DefaultItem.SetPeriod(shift ?? new WorkPeriod(TimeSpan.FromHours(8), TimeSpan.FromHours(17)), WorkPeriodType.Smena1);
        calendar.SaveWorkCalendar(row);
        return row;
    }

    // A calendar the user holds taken for change, read again by its ObjectId (as "Открыть календарь" of a work place reads
    // it), is the user's own copy, so a day made under it is accepted and kept by the check-in.
    [Fact]
    public void HeldCalendarReadByItsObjectIdIsTheUsersCopy()
    {
        fixture.OpenPart();
        BaseChapter chapter = DataSchema.Instance.ActivePart.FindChapter(Service.GuidHelper.WorkCalendar);
        Row row = (Row)chapter.CreateObject();
        row["Name"] = "Календарь участка";
        row.Create();
        Assert.True(row.CheckOut());
        Row held = (Row)DatabaseHelper.Connector.LoadObject(row.ObjectId, typeof(ObjectBase), true, chapter);
        Assert.Equal(row.Id, held.Id);
        Row day = (Row)DataSchema.Instance.ActivePart.FindChapter("CalendarItems").CreateObject();
        day.ParentObject = held;
        day.Create();
        Assert.True(row.CheckIn(true));
        Assert.Single(Query.CreateNormal("SELECT * FROM CalendarItems WHERE ParentObjId = ?", row.Id).LoadRows());
    }

    // A calendar with a day is taken for change again and checked in, three times over: its day, of a chapter edited in
    // the base, is copied with it.
    [Fact]
    public void CalendarWithDaysIsTakenForChangeAgain()
    {
        fixture.OpenPart();
        Row row = (Row)DataSchema.Instance.ActivePart.FindChapter(Service.GuidHelper.WorkCalendar).CreateObject();
        row["Name"] = "Календарь цеха";
        row.Create();
        Assert.True(row.CheckOut());
        Row day = (Row)DataSchema.Instance.ActivePart.FindChapter("CalendarItems").CreateObject();
        day.ParentObject = row;
        day.Create();
        Assert.True(row.CheckIn(true));
        for (int i = 0; i < 3; i++)
        {
            Assert.True(row.CheckOut());
            Assert.True(row.CheckIn(true));
        }
        Assert.Single(Query.CreateNormal("SELECT * FROM CalendarItems WHERE ParentObjId = ?", row.Id).LoadRows());
    }

    // A calendar the chart has read by its work place, then taken for change and edited in its editor ("Редактировать"):
    // the day ticked "Выходной" is saved under the copy taken and kept by the check-in.
    [Fact]
    public void CalendarReadByTheChartIsEditedWithItsDays()
    {
        fixture.OpenPart();
        Row row = Shift();
        // read first by the chart, as in a client started after the calendar was made
        WorkCalendar.ClearCache();
        WorkCalendar.LoadObjectWorkCalendar(SheduleTests.Create("RabMesto", null, "Name", "Станок К-1", "Calendar", row));
        Assert.True(row.CheckOut());
        Calculation.Editors.EditorHelper.Instance.GetEditor(row.GetType(), row).Edit(row);
        WorkCalendarEditorForm editor = ServiceManager.Instance.AllDocumentWindows.OfType<WorkCalendarEditorForm>().Last();
        Dialogs.All(editor).OfType<DevExpress.XtraEditors.CheckEdit>().Single(c => c.Name == "cbHoliday").Checked = true;
        editor.Save();
        editor.Close();
        Assert.True(row.CheckIn(true));
        Assert.Single(Query.CreateNormal("SELECT * FROM CalendarItems WHERE ParentObjId = ?", row.Id).LoadRows());
    }

    // A calendar taken for change twice in a session, as "Взять на изменение" does: the day ticked "Выходной" the first
    // time is checked in; the second time it is unticked, saved and the change undone, so the stored day stays.
    [Fact]
    public void CalendarTakenForChangeAgainIsEditedOnItsCopies()
    {
        fixture.OpenPart();
        Row row = Shift();
        for (int i = 0; i < 2; i++)
        {
            Row copy = EditHoliday(row, i == 0, out _);
            Assert.NotNull(i == 0 ? DatabaseHelper.Connector.CheckIn(copy, true) : DatabaseHelper.Connector.UndoCheckOut(copy));
        }
        Assert.Single(Query.CreateNormal("SELECT * FROM CalendarItems WHERE ParentObjId = ? AND Holiday = 1", row.Id).LoadRows());
    }

    // A day ticked "Выходной" on a calendar taken for change goes with "Отменить изменения": the editor of the next
    // check-out shows it a work day and "Сдать изменения" stores no day.
    [Fact]
    public void DayAddedToACalendarTakenForChangeGoesWithTheUndo()
    {
        fixture.OpenPart();
        Row row = Shift();
        for (int i = 0; i < 2; i++)
        {
            Row copy = EditHoliday(row, i == 0, out bool shown);
            Assert.False(shown);
            Assert.NotNull(i == 0 ? DatabaseHelper.Connector.UndoCheckOut(copy) : DatabaseHelper.Connector.CheckIn(copy, true));
        }
        Assert.Empty(Query.CreateNormal("SELECT * FROM CalendarItems WHERE ParentObjId = ?", row.Id).LoadRows());
    }

    // "Просмотр" (F3) of the explorer's "Календари" on a calendar not taken for change opens its editor read-only.
    [Fact]
    public void CalendarViewedOpensItsEditorReadOnly()
    {
        Part part = fixture.OpenPart();
        Row row = Shift();
        var content = (Calculation.Forms.ContentForm)fixture.Form.GetApplication(typeof(Calculation.Forms.ContentForm));
        content.SelectedChapter = part.FindChapter(Service.GuidHelper.WorkCalendar);
        content.ReloadGrid(row.ObjectId);
        var open = ServiceManager.Instance.AllDocumentWindows.OfType<WorkCalendarEditorForm>().ToList();
        Dialogs.Run(() => content.Execute(fixture.Form.FindCommand("MainContent_View")));
        WorkCalendarEditorForm editor = ServiceManager.Instance.AllDocumentWindows.OfType<WorkCalendarEditorForm>().Single(f => !open.Contains(f));
        Assert.False(Dialogs.All(editor).OfType<DevExpress.XtraEditors.CheckEdit>().Single(c => c.Name == "cbHoliday").Enabled);
        editor.Close();
    }

    // The calendar taken for change, as "Взять на изменение" does, and the day's "Выходной" set in the copy's editor
    // ("Редактировать") and saved; shown tells whether the editor showed the day a day off.
    private static Row EditHoliday(Row row, bool holiday, out bool shown)
    {
        Row copy = (Row)DatabaseHelper.Connector.CheckOut(row);
        Calculation.Editors.EditorHelper.Instance.GetEditor(copy.GetType(), copy).Edit(copy);
        WorkCalendarEditorForm editor = ServiceManager.Instance.AllDocumentWindows.OfType<WorkCalendarEditorForm>().Last();
        DevExpress.XtraEditors.CheckEdit check = Dialogs.All(editor).OfType<DevExpress.XtraEditors.CheckEdit>().Single(c => c.Name == "cbHoliday");
        shown = check.Checked;
        check.Checked = holiday;
        editor.Save();
        editor.Close();
        return copy;
    }

    // The command with its dialogs answered; the scheduler window it opens.
    private ShedullerGraphicForm Run(string command)
    {
        var open = ServiceManager.Instance.AllDocumentWindows.OfType<ShedullerGraphicForm>().ToList();
        ShedullerGraphicForm chart = null;
        Dialogs.Run(() =>
        {
            fixture.Form.Execute(fixture.Form.FindCommand(command));
            for (int i = 0; i < 600 && chart == null; i++, Thread.Sleep(100))
            {
                Application.DoEvents();
                chart = ServiceManager.Instance.AllDocumentWindows.OfType<ShedullerGraphicForm>().FirstOrDefault(f => !open.Contains(f));
            }
        });
        return chart;
    }

    // The times the calculation gave the operation.
    private static List<dynamic> Times(ShedulerData data, Row oper)
    {
        var result = new List<dynamic>();
        foreach (dynamic z in data.Zakazs)
            foreach (dynamic izd in z.Izdelia)
                foreach (dynamic p in izd.Partias)
                    foreach (dynamic o in p.Opers)
                        if (((Row)o.Row).ObjectId == oper.ObjectId)
                            result.AddRange(o.OperTimes);
        return result;
    }

    // "Расчет расписания" (offered while no scheduler window is the active document) from the start date of its master
    // dialog.
    private ShedullerGraphicForm Shedule(DateTime start, Row schedule = null, bool recalculateIssued = false)
    {
        foreach (ShedullerGraphicForm open in ServiceManager.Instance.AllDocumentWindows.OfType<ShedullerGraphicForm>().ToList())
            ChartTests.Close(open);
        Func<ShedullerGraphicForm> shedule = () =>
        {
            Dialogs.Answer<SheduleMasterDialog>(DialogResult.OK, d =>
            {
                d.Options.StartDate = start;
                d.Options.RecalculateCalculated = recalculateIssued;
            });
            return Run("PShedule");
        };
        return schedule == null ? shedule() : ChartTests.OnCard(fixture, schedule, shedule);
    }

    // The window opens as the active document with the operation placed on the work place of its norm, in the shift of
    // the work place's calendar (two pieces of 30 minutes).
    [Fact]
    public void SheduleShowsTheOrdersOperationOnItsWorkPlace()
    {
        fixture.OpenPart();
        Row[] rows = SheduleTests.Order("З-300");

        ShedullerGraphicForm chart = Shedule(Monday);

        Assert.NotNull(chart);
        Assert.Same(chart, ServiceManager.Instance.ActiveDocumentWindow);
        dynamic time = Assert.Single(Times(ProizvodstvoHandler.Instance.GetActiveData(true), rows[4]));
        Assert.Equal(rows[6].ObjectId, (Guid)time.RabMestoGuid);
        Assert.Equal(Monday.AddHours(8), (DateTime)time.TimeStart);
        Assert.Equal(Monday.AddHours(9), (DateTime)time.TimeEnd);
        Assert.Equal(2, (int)time.Kolvo);
    }

    // An order З-<number> whose item (kolvo pieces) has operations 10 and 20 on two work places of the shift, formed by
    // "Сформировать заказы" and scheduled: the times of the copies of its two operations, which the check reads.
    private void SheduleTwoOperations(string number, int kolvo, string station, Row calendar, Action<List<List<dynamic>>> check)
    {
        Part part = fixture.OpenPart();
        Row zakaz = SheduleTests.Create("Zakaz", null, "Nomer", "З-" + number, "Name", "Новый заказ", "Active", true);
        Row product = SheduleTests.Create("Product", zakaz, "Name", "Рама");
        Row izdelie = SheduleTests.Create("Izdelie", zakaz, "Code", "И-" + number, "Kolvo", kolvo);
        SheduleTests.Link(zakaz, product);
        SheduleTests.Link(product, izdelie);
        Row type = SheduleTests.Create("OperType", null, "Name", "Mech", "Type", 1);
        var techs = new List<Row>();
        foreach (string nomer in new[] { "10", "20" })
        {
            Row rabMesto = SheduleTests.Create("RabMesto", null, "Name", station + nomer, "Active", true, "CanPlan", true, "WorkCoef", 1.0, "Calendar", calendar);
            Row tech = SheduleTests.Create("Oper", zakaz, "Name", "Операция " + nomer, "NomerOper", nomer, "Izdelie", izdelie, "UseOper", true, "OperType", type);
            SheduleTests.Link(izdelie, tech);
            SheduleTests.Link(tech, SheduleTests.Create("RabMestoNorma", zakaz, "RabMesto", rabMesto, "TSh", 30.0, "UseNorma", true));
            techs.Add(tech);
        }
        Assert.NotNull(fixture.FormOrder(part, zakaz));

        try
        {
            Assert.NotNull(Shedule(Monday));

            ShedulerData data = ProizvodstvoHandler.Instance.GetActiveData(true);
            check(techs.Select(t => Times(data, (Row)Query.CreateNormal("SELECT * FROM Oper WHERE ParentOper = ?", t.ObjectId).LoadRows().First)).ToList());
        }
        finally
        {
            zakaz.Delete();
        }
    }

    // A new order (the Приоритет a new row gets) formed by "Сформировать заказы": the copies of its item's operations 10 and
    // 20 on two work places are placed, the second after the first's pieces.
    [Fact]
    public void SheduleOfANewFormedOrderPlacesTheSecondOperationAfterTheFirst()
    {
        SheduleTwoOperations("340", 2, "Станок ", Shift(), times =>
        {
            Assert.NotEmpty(times[0]);
            Assert.True(times[1].Min(t => (DateTime)t.TimeStart) >= times[0].Max(t => (DateTime)t.TimeEnd));
        });
    }

    // The same with four pieces on work places of a one-hour shift: the first operation's pieces are made on two days (two
    // times of two pieces), and the second is placed after the last of them.
    [Fact]
    public void SheduleOfAFirstOperationOverTwoDaysPlacesTheSecondAfterAllItsPieces()
    {
        SheduleTwoOperations("342", 4, "Станок 342-", Shift(new WorkPeriod(TimeSpan.FromHours(8), TimeSpan.FromHours(9))), times =>
        {
            Assert.Equal(2, times[0].Count);
            Assert.NotEmpty(times[1]);
            Assert.True(times[1].Min(t => (DateTime)t.TimeStart) >= times[0].Max(t => (DateTime)t.TimeEnd));
        });
    }

    // An order whose item no product of it names has no main item: its schedule closes it though its operation is not
    // made yet, the part not using the store (coefficient UseSklad), through the script of the order chapter (CloseZakaz).
    [Fact]
    public void SheduleClosesAnOrderWithoutMainItemWhenTheStoreIsNotUsed()
    {
        fixture.OpenPart();
        Row[] rows = SheduleTests.Order("З-305", false);

        Assert.NotNull(Shedule(Monday));

        Row zakaz = (Row)Query.CreateNormal("SELECT * FROM Zakaz WHERE ObjectId = ?", rows[0].ObjectId).LoadRows().First;
        Assert.False((bool)zakaz["Active"]);
        Assert.Equal(3, zakaz["ZakazStatus"]);
    }

    // "Сохранить" on the calculated window stores the operation's time (made as a temporary row) with its link, and
    // "Открыть график" shows it again.
    [Fact]
    public void SaveOfTheCalculatedWindowKeepsTheTimesForOpenChart()
    {
        fixture.OpenPart();
        Row[] rows = SheduleTests.Order("З-315");
        try
        {
            Shedule(Monday);
            ChartTests.Run(fixture, "Save");

            ChartTests.OpenChart(fixture, "POpenChart");
            dynamic time = Assert.Single(Times(ProizvodstvoHandler.Instance.GetActiveData(true), rows[4]));
            Assert.Equal(Monday.AddHours(8), (DateTime)time.TimeStart);
            Assert.Single(Query.CreateNormal("SELECT * FROM OperTime WHERE ObjectId = ?", ((Row)time.Row).ObjectId).LoadRows());
        }
        finally
        {
            rows[0].Delete();
        }
    }

    // The explorer entered before "Расчет расписания", the main window's "Правка -> Сохранить" saves the calculated window
    // its document shows (its tab loses "*"); the window closed, "Расчет расписания" is offered again.
    [Fact]
    public void SaveOfTheMainMenuReachesTheCalculatedWindowAndItsCloseOffersTheCalculationAgain()
    {
        fixture.OpenPart();
        Row[] rows = SheduleTests.Order("З-345");
        try
        {
            fixture.Form.dockManager.ActivePanel = fixture.Form.GetApplication(typeof(Calculation.Forms.ContentForm)).DockPanel;
            ShedullerGraphicForm chart = Shedule(Monday);
            Command save = fixture.Form.FindCommand("Save");
            Assert.True(save.Enabled);
            Dialogs.Run(() => fixture.Form.Execute(save));
            Assert.False(chart.DockPanel.Parent.Text.EndsWith("*"), chart.DockPanel.Parent.Text);

            Dialogs.Run(() => chart.Close());
            Assert.True(fixture.Form.FindCommand("PShedule").Visible);
        }
        finally
        {
            rows[0].Delete();
        }
    }

    // "Сохранить" of the calculated window rebuilds the order's item on the save's change notices, and "Пересчитать" after
    // it keeps the order, its operation not made, active: the item rebuilt stays the order's main item.
    [Fact]
    public void RecalculateAfterSaveKeepsTheOrderWhoseWorkIsNotDoneActive()
    {
        fixture.OpenPart();
        Row[] rows = SheduleTests.Order("З-365");
        try
        {
            Shedule(Monday);
            ChartTests.Run(fixture, "Save");
            ChartTests.Run(fixture, "Sheduller.Recalculate");

            Row zakaz = (Row)Query.CreateNormal("SELECT * FROM Zakaz WHERE ObjectId = ?", rows[0].ObjectId).LoadRows().First;
            Assert.True((bool)zakaz["Active"]);
        }
        finally
        {
            rows[0].Delete();
        }
    }

    // "Начать после" of the operation typed in its cell of the window's "Настройка операций" (its editor, Enter) is stored,
    // and the next "Расчет расписания" places the operation from it.
    [Fact]
    public void StartAfterEditedInTheOperationsTableIsStoredAndTakenByTheNextCalculation()
    {
        fixture.OpenPart();
        Row[] rows = SheduleTests.Order("З-350");
        try
        {
            Shedule(Monday);
            var open = ServiceManager.Instance.AllDocumentWindows.ToList();
            ChartTests.Run(fixture, "Sheduller.OperOptions");
            var opers = Dialogs.All(ServiceManager.Instance.AllDocumentWindows.Except(open).Single()).OfType<Calculation.Controls.FormsDesigner.Controls.FormObjectGrid>().Single();
            DataGridView grid = Dialogs.All(opers).OfType<DataGridView>().Single();
            Application.DoEvents();
            grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().Single(r => ((Row)opers.Tree.CurrentView.GetRow(r.Index)).ObjectId == rows[4].ObjectId).Cells["StartAfter"];
            opers.Tree.CurrentView.ShowEditor();
            TextBox box = Dialogs.All(grid).OfType<TextBox>().Single();
            box.Text = "03.03.2026, 00:00";
            Dialogs.Press(box, Keys.Enter);

            Assert.Equal(Monday.AddDays(1), ((Row)Query.CreateNormal("SELECT * FROM Oper WHERE ObjectId = ?", rows[4].ObjectId).LoadRows().First)["StartAfter"]);
            Shedule(Monday);
            dynamic time = Assert.Single(Times(ProizvodstvoHandler.Instance.GetActiveData(true), rows[4]));
            Assert.Equal(Monday.AddDays(1).AddHours(8), (DateTime)time.TimeStart);
        }
        finally
        {
            rows[0].Delete();
        }
    }

    // An order to end at 8:30, before its operation's piece ends (9:00): "Расчет расписания" shows "Заказ ... не закончен в
    // срок" in the events window of the main window and the loaders' time (API.PrintOutput) in its output.
    [Fact]
    public void LateOrderIsShownInTheEventsWindowAndTheLoadersTimeInTheOutput()
    {
        fixture.OpenPart();
        Row[] rows = SheduleTests.Order("З-355");
        try
        {
            rows[0]["EndBefore"] = Monday.AddHours(8.5);
            rows[0].Save();
            Shedule(Monday);
            var shown = Dialogs.All(fixture.Form).ToList();
            Assert.Contains(shown.OfType<ListBox>().SelectMany(l => l.Items.Cast<object>()), i => i.ToString().EndsWith(": Заказ Заказ на расчет не закончен в срок"));
            Assert.Contains(shown.OfType<TextBox>(), t => System.Text.RegularExpressions.Regex.IsMatch(t.Text, @"^\d\d:\d\d:\d\d\.\d+ (True|False)\r?$", System.Text.RegularExpressions.RegexOptions.Multiline));
        }
        finally
        {
            rows[0].Delete();
        }
    }

    // A shift entered on its first row, as the calendar's editor stores it (8:00 to the break at 17:00, the second row
    // empty): from 12:00 of the start day, the operation is placed in that day's shift; from 18:00, after the shift's
    // end, on the next morning.
    [Theory]
    [InlineData(12, 12)]
    [InlineData(18, 32)]
    public void ShiftEnteredOnItsFirstRowIsUsedFromTheStartTimeToItsEnd(int startHour, int placedHour)
    {
        fixture.OpenPart();
        Row[] rows = SheduleTests.Order("З-360");
        try
        {
            rows[6]["Calendar"] = Shift(new WorkPeriod(TimeSpan.FromHours(8), TimeSpan.Zero, TimeSpan.FromHours(17), TimeSpan.Zero));
            rows[6].Save();
            Shedule(Monday.AddHours(startHour));
            dynamic time = Assert.Single(Times(ProizvodstvoHandler.Instance.GetActiveData(true), rows[4]));
            Assert.Equal(Monday.AddHours(placedHour), (DateTime)time.TimeStart);
            Assert.Equal(Monday.AddHours(placedHour + 1), (DateTime)time.TimeEnd);
        }
        finally
        {
            rows[0].Delete();
        }
    }

    // "Перерасчет расписания" on the open window places the operation again from the new start date of the master dialog,
    // in the window that replaces it.
    [Fact]
    public void ReSheduleOfTheOpenWindowPlacesTheOperationAgain()
    {
        fixture.OpenPart();
        Row[] rows = SheduleTests.Order("З-310");
        ShedullerGraphicForm first = Shedule(Monday);
        Dialogs.Answer<SheduleMasterDialog>(DialogResult.OK, d => d.Options.StartDate = Monday.AddDays(1));

        ShedullerGraphicForm chart = Run("PReShedule");

        Assert.NotNull(chart);
        Assert.DoesNotContain(first, ServiceManager.Instance.AllDocumentWindows);
        dynamic time = Assert.Single(Times(ProizvodstvoHandler.Instance.GetActiveData(true), rows[4]));
        Assert.Equal(rows[6].ObjectId, (Guid)time.RabMestoGuid);
        Assert.Equal(Monday.AddDays(1).AddHours(8), (DateTime)time.TimeStart);
    }

    // "Расчет расписания" on a saved schedule (its card the active window) places the operations of the orders of its
    // rows, in the window of the schedule.
    [Fact]
    public void SheduleOfASavedSchedulePlacesTheOperationsOfItsOrders()
    {
        fixture.OpenPart();
        Row[] rows = SheduleTests.Order("З-320");
        Row schedule = SheduleTests.Create("Schedule", null, "Name", "Расписание З-320");
        SheduleTests.Create("Schedule_Row", schedule, "Zakaz", rows[0]);

        try
        {
            ShedullerGraphicForm chart = Shedule(Monday, schedule);

            Assert.NotNull(chart);
            ShedulerData data = ProizvodstvoHandler.Instance.GetActiveData(true);
            Assert.Equal(schedule.ObjectId, ((Row)((dynamic)data.PSchedule).Row).ObjectId);
            dynamic time = Assert.Single(Times(data, rows[4]));
            Assert.Equal(rows[6].ObjectId, (Guid)time.RabMestoGuid);
            Assert.Equal(Monday.AddHours(8), (DateTime)time.TimeStart);
        }
        finally
        {
            // the order goes, as the unlicensed server keeps ten at most
            rows[0].Delete();
        }
    }

    // "Расчет расписания" on a saved schedule whose row names an item of the order (no batch, no operation) opens the
    // window of the schedule.
    [Fact]
    public void SheduleOfASavedScheduleWithARowOfAnItemOpensItsWindow()
    {
        fixture.OpenPart();
        Row[] rows = SheduleTests.Order("З-325");
        Row schedule = SheduleTests.Create("Schedule", null, "Name", "Расписание З-325");
        SheduleTests.Create("Schedule_Row", schedule, "Zakaz", rows[0], "Izdelie", rows[2]);

        try
        {
            Assert.NotNull(Shedule(Monday, schedule));
            Assert.Equal(schedule.ObjectId, ((Row)((dynamic)ProizvodstvoHandler.Instance.GetActiveData(true).PSchedule).Row).ObjectId);
        }
        finally
        {
            rows[0].Delete();
        }
    }

    // "Расчет расписания" of a department's saved schedule with "Пересчитывать выданное": the row of its shift task under
    // way (OperStatus 2) whose shift has ended is finished without pieces at the shift's end, and the task's next row
    // (OrderIndex) takes the pieces from the start date; both applied (ItemApplied).
    [Fact]
    public void SheduleRecalculatingIssuedFinishesTheRowUnderWayAndIssuesTheRest()
    {
        fixture.OpenPart();
        Row[] rows = SheduleTests.Order("З-330");
        Row schedule = SheduleTests.Create("Schedule", null, "Name", "Расписание З-330", "Podrazd", SheduleTests.Create("Podrazd", null));
        SheduleTests.Create("Schedule_Row", schedule, "Zakaz", rows[0]);
        Row task = (Row)DataSchema.Instance.ActivePart.FindChapter("DocDayPlane").CreateObject();
        task["Shedule"] = schedule;
        task["RabMesto"] = rows[6];
        task.Create(true);
        Row row = SheduleTests.Create("DocDayPlane_Row", task, "Oper", rows[4], "RabMesto", rows[6], "Kolvo", 2, "OperStatus", 2,
            "Smena", 0, "TimeStart", Monday.AddHours(8), "TimeEnd", Monday.AddHours(12));
        row.Document = schedule;
        row.Save(true);

        try
        {
            Shedule(Monday.AddDays(7), schedule, true);

            ObjectBaseList planned = ((dynamic)ProizvodstvoHandler.Instance.GetActiveData(true).PSchedule).DocPlaneRows;
            Row done = planned.Cast<Row>().Single(r => r.ObjectId == row.ObjectId);
            Assert.Equal(3, done["OperStatus"]);
            Assert.True((bool)done["Completed"]);
            Assert.Equal(Monday.AddHours(17), done["TimeEnd"]);
            Row next = planned.Cast<Row>().Single(r => Convert.ToInt32(r["OrderIndex"]) == 1);
            Assert.Equal(2, next["Kolvo"]);
            Assert.Equal(Monday.AddDays(7), next["TimeStart"]);
            Assert.True((bool)next["ItemApplied"] && (bool)done["ItemApplied"]);
        }
        finally
        {
            rows[0].Delete();
        }
    }

    // A department's saved schedule counting an order: the batch's count goes to the second copy of the item's operation,
    // on a work place of the department, though the first copy, without a calculated norm, lies outside it.
    [Fact]
    public void DepartmentScheduleCountsTheOperationInsideTheDepartment()
    {
        fixture.OpenPart();
        Row[] rows = SheduleTests.Order("З-350");
        Row podrazd = SheduleTests.Create("Podrazd", null);
        Row rabMesto = SheduleTests.Create("RabMesto", null, "Name", "Станок З-350 2", "Uchastok", SheduleTests.Create("Uchastok", null, "Podrazd", podrazd));
        Row norma = SheduleTests.Create("RabMestoNorma", rows[0], "RabMesto", rabMesto, "TSh", 30.0, "UseNorma", true);
        Row oper = SheduleTests.Create("Oper", rows[0], "Name", "Токарная", "Zakaz", rows[0], "Izdelie", rows[2], "IzdPartia", rows[3], "Kolvo", 2,
            "UseOper", true, "ParentOper", rows[4]["ParentOper"], "RabMestoNormaCalculated", norma);
        SheduleTests.Link(rows[3], oper);
        SheduleTests.Link(oper, norma);
        Row schedule = SheduleTests.Create("Schedule", null, "Name", "Расписание З-350", "Podrazd", podrazd);
        SheduleTests.Create("Schedule_Row", schedule, "Zakaz", rows[0]);
        try
        {
            Assert.NotNull(Shedule(Monday, schedule));
            Assert.Equal(2, ((dynamic)ProizvodstvoHandler.Instance.GetActiveData(true).PSchedule).GetCount1(oper));
        }
        finally
        {
            rows[0].Delete();
        }
    }

    // A saved schedule opened again on its row (as "Открыть график" opens the one selected), its first window closed,
    // loads the order of its row again.
    [Fact]
    public void SavedScheduleOpensAgainOnTheOrderOfItsRow()
    {
        fixture.OpenPart();
        Row[] rows = SheduleTests.Order("З-340");
        Row schedule = SheduleTests.Create("Schedule", null, "Name", "Расписание З-340", "Podrazd", SheduleTests.Create("Podrazd", null));
        SheduleTests.Create("Schedule_Row", schedule, "Zakaz", rows[0]);
        try
        {
            for (int i = 0; i < 2; i++)
            {
                var open = ServiceManager.Instance.AllDocumentWindows.OfType<ShedullerGraphicForm>().ToList();
                Dialogs.Run(() => ((dynamic)schedule).Open());
                var chart = ServiceManager.Instance.AllDocumentWindows.OfType<ShedullerGraphicForm>().Single(f => !open.Contains(f));
                Assert.Equal(rows[0].ObjectId, ((Row)((dynamic)Assert.Single(ChartTests.Data(chart).Zakazs)).Row).ObjectId);
                ChartTests.Close(chart);
            }
        }
        finally
        {
            rows[0].Delete();
        }
    }
}
