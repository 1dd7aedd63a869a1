using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Calculation.Controls;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Database;
using GanttChart;
using System.Reflection;
using Proizvodstvo.Plugin.Client;
using Xunit;

/// <summary>
/// The scheduler window (POpenChart, ShedullerGraphicForm) of the production client plugin in the running client, and
/// its commands.
/// </summary>
[Collection("production client")]
public class ChartTests
{
    private readonly ProductionClientFixture fixture;

    public ChartTests(ProductionClientFixture fixture)
    {
        this.fixture = fixture;
    }

    // The window opens when its loading task ends (on the main thread); without a command, an open one is taken. The
    // command's dialogs are expected by answer.
    internal static ShedullerGraphicForm OpenChart(ProductionClientFixture fixture, string command, Action answer = null)
    {
        var open = ServiceManager.Instance.AllDocumentWindows.OfType<ShedullerGraphicForm>().ToList();
        if (command == null && open.Count > 0)
            return open[0];
        // One scheduler window at a time: with several open, the window's commands ask which one to act on.
        foreach (ShedullerGraphicForm old in open)
            Close(old);
        open.Clear();
        answer?.Invoke();
        ShedullerGraphicForm chart = null;
        Dialogs.Run(() =>
        {
            fixture.Form.Execute(fixture.Form.FindCommand(command ?? "POpenChart"));
            for (int i = 0; i < 600 && chart == null; i++, Thread.Sleep(100))
            {
                Application.DoEvents();
                chart = ServiceManager.Instance.AllDocumentWindows.OfType<ShedullerGraphicForm>().FirstOrDefault(f => !open.Contains(f));
            }
        });
        Assert.NotNull(chart);
        return chart;
    }

    // The window closed; a calculated window not saved asks whether to save it: "Нет".
    internal static void Close(ShedullerGraphicForm chart)
    {
        if ((bool)typeof(ShedullerGraphicForm).GetProperty("Modified", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(chart))
            Dialogs.AnswerMessage(DialogResult.No);
        Dialogs.Run(() => chart.Close());
    }

    internal static void Run(ProductionClientFixture fixture, string command)
    {
        Dialogs.Run(() => fixture.Form.Execute(fixture.Form.FindCommand(command)));
    }

    // The user's right click on the control: the window's context menu it opens, as shown.
    internal static ContextMenuStrip RightClick(Control control, System.Drawing.Point at, IxsafenToolWindow window)
    {
        var args = new MouseEventArgs(MouseButtons.Right, 1, at.X, at.Y, 0);
        foreach (string handler in new[] { "OnMouseDown", "OnMouseUp" })
            typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { args });
        var menu = (ContextMenuStrip)typeof(DevExpress.XtraBars.PopupMenu).GetField("strip", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window.PopupMenu);
        Assert.True(menu != null && menu.Visible, "no context menu");
        return menu;
    }

    // The item of the menu clicked, the sub-menus on its path opened.
    internal static void Choose(ContextMenuStrip menu, params string[] path)
    {
        ToolStripItemCollection items = menu.Items;
        for (int i = 0; i < path.Length - 1; i++)
        {
            var sub = items.OfType<ToolStripMenuItem>().Single(m => m.Text == path[i]);
            sub.ShowDropDown();
            items = sub.DropDownItems;
        }
        Dialogs.Run(() => items.OfType<ToolStripMenuItem>().Single(m => m.Text == path[path.Length - 1]).PerformClick());
    }

    internal static GanttChartControl Gantt(ShedullerGraphicForm chart)
    {
        return (GanttChartControl)typeof(ShedullerGraphicForm).GetField("ganttChartControl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(chart);
    }

    // The command run with the row's card as the active window (as the client's "Открыть" makes it); the card closes after.
    internal static T OnCard<T>(ProductionClientFixture fixture, Row row, Func<T> command)
    {
        var card = new Calculation.Controls.Forms.CardViewForm(fixture.Form) { CurrentObject = row };
        Dialogs.Run(() => Calculation.Database.API.AddDocument(card));
        try
        {
            return command();
        }
        finally
        {
            Dialogs.Run(() => card.Close());
        }
    }

    internal static ShedulerData Data(ShedullerGraphicForm chart)
    {
        return (ShedulerData)typeof(ShedullerGraphicForm).GetProperty("sd", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(chart);
    }

    // "Открыть график" opens the window on the chart; its chart view and "Установить как текущее время" act on it.
    [Fact]
    public void OpenChartAndItsCommands()
    {
        fixture.OpenPart();
        ShedullerGraphicForm chart = OpenChart(fixture, null);
        Assert.NotNull(ProizvodstvoHandler.Instance.GetActiveData());
        Assert.Equal(Mode.Chart, chart.Mode);
        GanttChartControl gantt = Gantt(chart);

        Run(fixture, "ShedullerViewChart");
        Assert.Equal(Mode.Chart, chart.Mode);
        gantt.TimeLinePoint = new DateTime(2026, 3, 2, 10, 0, 0);
        Run(fixture, "ShedullerSetCurrentTime");
        Assert.Equal(new DateTime(2026, 3, 2, 10, 0, 0), gantt.CurrentTime);
    }

    // "Открыть историю" opens the window on the period chosen in its dialog, up to the end of its last day.
    [Fact]
    public void OpenHistoryForTheChosenPeriod()
    {
        fixture.OpenPart();
        ShedullerGraphicForm chart = OpenChart(fixture, "POpenCustomChart", () => Dialogs.Answer<FormDialog>(DialogResult.OK, d =>
        {
            d.Row["DateFrom"] = new DateTime(2026, 3, 1);
            d.Row["DateTo"] = new DateTime(2026, 3, 5);
        }));
        var data = Data(chart);
        Assert.Equal(new DateTime(2026, 3, 1), data.From);
        Assert.Equal(new DateTime(2026, 3, 6), data.To);
    }

    // A day picked in the calendar of the first date field's drop-down, as a user clicks it, fills the field and closes the
    // drop-down, and the dialog goes on: its OK, clicked next, opens the chart from that day.
    [Fact]
    public void OpenHistoryFromADayPickedInTheCalendar()
    {
        fixture.OpenPart();
        DateTime day = DateTime.MinValue;
        ShedullerGraphicForm chart = OpenChart(fixture, "POpenCustomChart", () => Dialogs.Answer<FormDialog>(DialogResult.None, d =>
        {
            var from = Dialogs.All(d).OfType<DevExpress.XtraEditors.DateEdit>().First();
            Dialogs.All(from).OfType<Button>().Single().PerformClick();
            var dropDown = (ToolStripDropDown)typeof(DevExpress.XtraEditors.PopupBaseEdit).GetField("dropDown", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(from);
            var calendar = (MonthCalendar)((ToolStripControlHost)dropDown.Items[0]).Control;
            // The calendar whole in the drop-down: all seven days of the week can be clicked.
            Assert.Equal(calendar.Size, dropDown.Items[0].Size);
            day = from.DateTime.Date.AddDays(1 - from.DateTime.Day);
            Dialogs.Click(calendar, Enumerable.Range(0, calendar.Width * calendar.Height).Select(i => new System.Drawing.Point(i % calendar.Width, i / calendar.Width))
                .First(p => calendar.HitTest(p).HitArea == MonthCalendar.HitArea.Date && calendar.HitTest(p).Time == day));
            Dialogs.Click((Button)d.AcceptButton, new System.Drawing.Point(5, 5));
        }));
        Assert.Equal(day, Data(chart).From);
    }

    // "Открыть историю" opens on dates (today by its script, or a period typed in an earlier opening) and, opened again,
    // shows the period typed in its date fields.
    [Fact]
    public void OpenHistoryShowsThePeriodTypedBefore()
    {
        fixture.OpenPart();
        Func<FormDialog, DevExpress.XtraEditors.DateEdit[]> dates = d => Dialogs.All(d).OfType<DevExpress.XtraEditors.DateEdit>().ToArray();
        object[] first = null, second = null;
        Dialogs.Answer<FormDialog>(DialogResult.Cancel, d =>
        {
            first = dates(d).Select(e => e.EditValue).ToArray();
            dates(d)[0].EditValue = new DateTime(2026, 4, 1);
            dates(d)[1].EditValue = new DateTime(2026, 4, 3);
        });
        Run(fixture, "POpenCustomChart");
        Dialogs.Answer<FormDialog>(DialogResult.Cancel, d => second = dates(d).Select(e => e.EditValue).ToArray());
        Run(fixture, "POpenCustomChart");
        Assert.All(first, v => Assert.IsType<DateTime>(v));
        Assert.Equal(new object[] { new DateTime(2026, 4, 1), new DateTime(2026, 4, 3) }, second);
    }

    // "К дате" keeps its day under its own name: the period of "Открыть историю" typed before is shown again.
    [Fact]
    public void OpenHistoryKeepsItsPeriodAfterGoToDate()
    {
        fixture.OpenPart();
        Dialogs.Answer<FormDialog>(DialogResult.Cancel, d =>
        {
            d.Row["DateFrom"] = new DateTime(2026, 5, 5);
            d.Row["DateTo"] = new DateTime(2026, 5, 8);
        });
        Run(fixture, "POpenCustomChart");
        OpenChart(fixture, null);
        Dialogs.Answer<FormDialog>(DialogResult.Cancel, d => d.Row["Date"] = new DateTime(2026, 5, 23));
        Run(fixture, "ShedullerGoDate");
        object[] period = null;
        Dialogs.Answer<FormDialog>(DialogResult.Cancel, d => period = new[] { d.Row["DateFrom"], d.Row["DateTo"] });
        Run(fixture, "POpenCustomChart");
        Assert.Equal(new object[] { new DateTime(2026, 5, 5), new DateTime(2026, 5, 8) }, period);
    }
}
