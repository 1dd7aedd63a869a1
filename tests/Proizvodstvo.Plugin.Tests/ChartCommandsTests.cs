using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Calculation.Controls;
using Calculation.Controls.Dialogs;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Database;
using Calculation.Database.Service;
using Proizvodstvo.Plugin.Client.Shedule;
using DevExpress.XtraBars.Docking;
using GanttChart;
using Proizvodstvo.Plugin.Client;
using Xunit;

/// <summary>
/// The commands of the scheduler window (ShedullerGraphicForm) on a chart with a placed operation, run as the user runs
/// them: the mouse on the operation's bar, then the command.
/// </summary>
[Collection("production client")]
public class ChartCommandsTests : IDisposable
{
    private readonly ProductionClientFixture fixture;

    public ChartCommandsTests(ProductionClientFixture fixture)
    {
        this.fixture = fixture;
    }

    private Row order;

    // The main window is shown while the chart is used with the mouse (the Gantt chart lays its bars out when it paints);
    // the order goes, as the unlicensed server keeps ten at most.
    public void Dispose()
    {
        fixture.Form.Hide();
        order?.Delete();
    }

    // An active order whose batch operation (4 pieces, 30 minutes each; the item's operation is its ParentOper, as forming
    // the order leaves it) is placed on its work place from 10:00 to 12:00 on 2 March 2026: order, product, item, batch,
    // operation, norm, work place, the operation's time.
    private Row[] Placed(string nomer)
    {
        Row[] rows = SheduleTests.Order(nomer);
        order = rows[0];
        rows[4]["TSh"] = 30.0;
        rows[4]["Kolvo"] = 4;
        rows[4].Save();
        Row time = SheduleTests.Create("OperTime", rows[0], "Oper", rows[4], "RabMesto", rows[6], "Kolvo", 4,
            "TimeStart", new DateTime(2026, 3, 2, 10, 0, 0), "TimeEnd", new DateTime(2026, 3, 2, 12, 0, 0));
        SheduleTests.Link(rows[4], time);
        return rows.Concat(new[] { time }).ToArray();
    }

    // A new scheduler window on the orders as they are now.
    private ShedullerGraphicForm Open()
    {
        fixture.Form.Show();
        ShedullerGraphicForm chart = ChartTests.OpenChart(fixture, "POpenChart");
        ServiceManager.Instance.ActivateDocument(chart);
        Application.DoEvents();
        // the panels other windows docked at the bottom (an import's changes) are closed, as they leave the chart no height
        foreach (Control panel in fixture.Form.Controls.Cast<Control>().Where(c => c is DockPanel && c.Dock == DockStyle.Bottom).ToList())
            panel.Hide();
        Application.DoEvents();
        return chart;
    }

    // The bar of the operation's time on the chart, or null.
    private static Element Bar(ShedullerGraphicForm chart, Row time)
    {
        return ChartTests.Gantt(chart).GetAllElements().SingleOrDefault(e => e.Tag is POperTime && ((Row)((dynamic)e.Tag).Row).ObjectId == time.ObjectId);
    }

    private static Row RowOf(Element bar)
    {
        return (Row)((dynamic)bar.Tag).Row;
    }

    // The user scrolls to the bar of the operation's time, moves the mouse over it at the given share of its length and
    // clicks it.
    private static Element Click(ShedullerGraphicForm chart, Row time, double at)
    {
        GanttChartControl gantt = ChartTests.Gantt(chart);
        Element bar = Bar(chart, time);
        gantt.GoToDateTime(bar.Start);
        Paint(chart);
        var bounds = bar.UI.Bounds;
        var args = new MouseEventArgs(MouseButtons.None, 0, bounds.Left + (int)(bounds.Width * at), bounds.Top + bounds.Height / 2, 0);
        Mouse(gantt.GanttChartView, "OnMouseMove", args);
        args = new MouseEventArgs(MouseButtons.Left, 1, args.X, args.Y, 0);
        Mouse(gantt.GanttChartView, "OnMouseDown", args);
        Mouse(gantt.GanttChartView, "OnMouseUp", args);
        return bar;
    }

    private static void Paint(ShedullerGraphicForm chart)
    {
        chart.Refresh();
        for (int i = 0; i < 5; i++, System.Threading.Thread.Sleep(50))
            Application.DoEvents();
    }

    private static void Mouse(Control view, string handler, MouseEventArgs args)
    {
        view.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(view, new object[] { args });
    }

    private void Run(string command)
    {
        ChartTests.Run(fixture, command);
    }

    // The row as the database holds it now.
    private static Row Stored(Row row)
    {
        return (Row)Query.Create("SELECT * FROM " + row.ChapterElement.Type).LoadRows().Cast<ObjectBase>().Single(r => r.ObjectId == row.ObjectId);
    }

    // "Найти" lists the batches by their first operation; the one chosen in its window is selected on the chart.
    [Fact]
    public void FindSelectsTheChosenBatch()
    {
        fixture.OpenPart();
        Row[] rows = Placed("З-500");
        ShedullerGraphicForm chart = Open();

        Run("ShedullerFind");
        FindForm find = Application.OpenForms.OfType<FindForm>().Single();
        ListBox list = Dialogs.All(find).OfType<ListBox>().Single();
        list.SelectedItem = list.Items.Cast<ObjectBase>().Single(o => o.ObjectId == rows[4].ObjectId);
        Dialogs.All(find).OfType<Button>().Single().PerformClick();
        find.Close();

        Assert.Equal(rows[7].ObjectId, RowOf(Assert.Single(ChartTests.Gantt(chart).MainSelected)).ObjectId);
    }

    // "Фильтр" shows the orders checked in its dialog (here none); run again, it shows all.
    [Fact]
    public void FilterShowsTheCheckedOrdersUntilRunAgain()
    {
        fixture.OpenPart();
        Row time = Placed("З-510")[7];
        ShedullerGraphicForm chart = Open();

        Dialogs.Answer<FormDialog>(DialogResult.OK, d => Assert.Contains(time.ParentObjId, Dialogs.All(d).OfType<CheckedListBox>().Single().Items.Cast<ObjectBase>().Select(o => o.Id)));
        Run("ShedullerFilter");
        Assert.Null(Bar(chart, time));

        Run("ShedullerFilter");
        Assert.NotNull(Bar(chart, time));
    }

    // "Расчитано выделенное" and "Завершить выделенное" mark the time under the mouse (a completed one leaves the chart
    // until "Показывать завершенные"), "Сохранить" stores them, and the undo commands clear them.
    [Fact]
    public void StatusCommandsMarkTheClickedTimeAndSaveStoresThem()
    {
        fixture.OpenPart();
        Row time = Placed("З-520")[7];
        ShedullerGraphicForm chart = Open();

        Click(chart, time, 0.5);
        Run("ShedullerCalculatedSelected");
        Click(chart, time, 0.5);
        Run("ShedullerCompletedSelected");
        Assert.Null(Bar(chart, time));
        Run("Save");
        Row stored = Stored(time);
        Assert.Equal(true, stored["Completed"]);
        Assert.True(stored.FlagExist(ObjectFlags.ResultIsCurrent));

        Run("ShedullerShowCompleted");
        Click(chart, time, 0.5);
        Run("ShedullerDisCompletedSelected");
        Click(chart, time, 0.5);
        Run("ShedullerDisCalculatedSelected");
        Run("Save");
        stored = Stored(time);
        Assert.Equal(false, stored["Completed"]);
        Assert.False(stored.FlagExist(ObjectFlags.ResultIsCurrent));
    }

    // "Разбить операцию" at the mouse (11:00, two of the four pieces done): the pieces after it go to a new operation of
    // the batch, which the chart shows from the saved schedule.
    [Fact]
    public void SplitOperationAtTheMouse()
    {
        fixture.OpenPart();
        Row[] rows = Placed("З-530");
        ShedullerGraphicForm chart = Open();

        Click(chart, rows[7], 0.5);
        Dialogs.Answer<FormDialog>(DialogResult.OK);
        Run("ShedullerSplitOper");
        Run("Save");

        chart = Open();
        var bars = ChartTests.Gantt(chart).GetAllElements().Where(e => e.Tag is POperTime && ((dynamic)e.Tag).POper != null
            && ((Row)((dynamic)e.Tag).POper.Partia.Row).ObjectId == rows[3].ObjectId)
            .OrderBy(e => e.Start).ToList();
        Assert.Equal(new[] { new DateTime(2026, 3, 2, 10, 0, 0), new DateTime(2026, 3, 2, 11, 0, 0) }, bars.Select(e => e.Start));
        Assert.Equal(new DateTime(2026, 3, 2, 11, 0, 0), bars[0].End);
        Assert.NotEqual(((Row)((dynamic)bars[0].Tag).POper.Row).ObjectId, ((Row)((dynamic)bars[1].Tag).POper.Row).ObjectId);
    }

    // "Добавить простой" and "Добавить ремонт" put a time of that type, from the mouse to the end given in its dialog, on
    // the work place under the mouse; saved, the chart shows them again.
    [Fact]
    public void DowntimeAndRepairOnTheWorkPlaceUnderTheMouse()
    {
        fixture.OpenPart();
        Row[] rows = Placed("З-540");
        ShedullerGraphicForm chart = Open();

        foreach (var command in new[] { "ShedullerAddProstoi", "ShedullerAddRemont" })
        {
            Click(chart, rows[7], command == "ShedullerAddProstoi" ? 0.1 : 0.9);
            Dialogs.Answer<RowDialog>(DialogResult.OK, d => ((Row)d.CurrentRow)["TimeEnd"] = ((DateTime)((Row)d.CurrentRow)["TimeStart"]).AddHours(1));
            Run(command);
        }
        Run("Save");

        chart = Open();
        var types = ChartTests.Gantt(chart).GetAllElements().Where(e => e.Tag is POperTime && rows[6].ObjectId.Equals(e.Key) && RowOf(e)["Oper"] == null)
            .OrderBy(e => e.Start).Select(e => Convert.ToInt32(RowOf(e)["OperTimeType"]));
        Assert.Equal(new[] { (int)Enum_Enum_OperTimeType.Prostoi, (int)Enum_Enum_OperTimeType.Remont }, types);
    }

    // "Карточка" opens the card of the operation time clicked on the chart, and of the work place whose row header is clicked.
    [Fact]
    public void CardOfTheClickedTimeAndWorkPlace()
    {
        fixture.OpenPart();
        Row[] rows = Placed("З-560");
        ShedullerGraphicForm chart = Open();
        GanttChartControl gantt = ChartTests.Gantt(chart);
        Row shown = null;

        Click(chart, rows[7], 0.5);
        Dialogs.Answer<CardForm>(DialogResult.Cancel, c => shown = (Row)c.CurrentObject);
        Run("ShedullerCard");
        Assert.Equal(rows[7].ObjectId, shown.ObjectId);

        var bounds = gantt.Headers.Single(h => h.Tag is PRabMesto && rows[6].ProductId.Equals(h.Key)).UI.Bounds;
        var args = new MouseEventArgs(MouseButtons.Left, 1, bounds.Left + 5, bounds.Top + bounds.Height / 2, 0);
        Mouse(gantt.GanttChartView, "OnMouseDown", args);
        Mouse(gantt.GanttChartView, "OnMouseUp", args);
        Dialogs.Answer<CardForm>(DialogResult.Cancel, c => shown = (Row)c.CurrentObject);
        Run("ShedullerCard");
        Assert.Equal(rows[6].ObjectId, shown.ObjectId);
    }

    // "Перейти - К дате" of the chart's context menu scrolls the chart to the day chosen in its dialog (Sheduller.SelectDay).
    [Fact]
    public void GoDateScrollsToTheChosenDay()
    {
        fixture.OpenPart();
        Placed("З-550");
        ShedullerGraphicForm chart = Open();
        GanttChartControl gantt = ChartTests.Gantt(chart);

        Run("ShedullerGoNow");
        Dialogs.Answer<FormDialog>(DialogResult.OK, d => d.Row["Date"] = new DateTime(2026, 3, 2));
        ChartTests.Choose(ChartTests.RightClick(gantt.GanttChartView, new System.Drawing.Point(gantt.HeaderWidth + 50, 60), chart), "Перейти", "К дате");
        Paint(chart);

        Mouse(gantt.GanttChartView, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, gantt.HeaderWidth + 1, 40, 0));
        Assert.Equal(new DateTime(2026, 3, 2), gantt.TimeLinePoint.Date);
    }

    // "Показывать пустые рабочие места" shows the work places without times too, the orders reloaded (the placed time
    // stays on the chart).
    [Fact]
    public void ShowEmptyRabMestaShowsTheWorkPlacesWithoutTimes()
    {
        fixture.OpenPart();
        Row time = Placed("З-560")[7];
        Row empty = SheduleTests.Create("RabMesto", null, "Name", "Станок без работ З-560");
        ShedullerGraphicForm chart = Open();
        var headers = typeof(GanttChartView).GetProperty("VisibleHeaders", BindingFlags.NonPublic | BindingFlags.Instance);
        Func<bool> shown = () => ((List<Header>)headers.GetValue(ChartTests.Gantt(chart).GanttChartView)).Any(h => empty.ProductId.Equals(h.Key));
        Assert.False(shown());

        Run("ShedullerShowEmptyRabMesta");
        Assert.True(shown());
        Assert.NotNull(Bar(chart, time));
    }

    // "Перегрузить данные" takes off the chart the times deleted in the database since it was loaded (here by another
    // user: the deletion sends this client no message).
    [Fact]
    public void ReloadDataTakesOffTheTimesDeletedInTheDatabase()
    {
        fixture.OpenPart();
        Row time = Placed("З-570")[7];
        ShedullerGraphicForm chart = Open();

        DBMessagesService.Lock(true);
        try
        {
            time.Delete();
        }
        finally
        {
            DBMessagesService.Unlock();
        }
        Assert.NotNull(Bar(chart, time));
        Run("ShedullerReloadData");
        Assert.Null(Bar(chart, time));
    }
}
