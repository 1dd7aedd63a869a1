using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Database;
using GanttChart;
using Proizvodstvo.Plugin.Client;
using Xunit;

/// <summary>
/// The shift tasks the scheduler window (POpenChart, ShedullerGraphicForm) makes of the operations placed on its chart: of a
/// work place (DocDayPlane), of a section (UchastokDocDayPlane) and of a department (PodrazdDocDayPlane).
/// </summary>
[Collection("production client")]
public class DayPlanTests : IDisposable
{
    private static readonly DateTime Day = new DateTime(2026, 3, 3);
    private readonly ProductionClientFixture fixture;

    public DayPlanTests(ProductionClientFixture fixture)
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

    // An order whose operation is placed on its work place on Day at 10:00 (an OperTime row under the order, linked to the
    // operation), the work place in a section of a department: operation, work place, section, department.
    private Row[] Placed(string nomer)
    {
        Row[] rows = SheduleTests.Order(nomer);
        orders.Add(rows[0]);
        Row podrazd = SheduleTests.Create("Podrazd", null);
        Row uchastok = SheduleTests.Create("Uchastok", null, "Podrazd", podrazd);
        Row rabMesto = rows[6];
        rabMesto["Uchastok"] = uchastok;
        rabMesto.Save(false);
        Row time = SheduleTests.Create("OperTime", rows[0], "Oper", rows[4], "RabMesto", rabMesto, "TimeStart", Day.AddHours(10), "TimeEnd", Day.AddHours(11), "Kolvo", 2);
        SheduleTests.Link(rows[4], time);
        return new[] { rows[4], rabMesto, uchastok, podrazd };
    }

    // On a chart opened anew, the headers whose tags are the rows are selected (as clicks on them do) and the command run;
    // its dialog is given Day, and its message closed.
    private void RunOnHeader(string command, params Row[] rows)
    {
        ShedullerGraphicForm chart = ChartTests.OpenChart(fixture, "POpenChart");
        GanttChartControl gantt = ChartTests.Gantt(chart);
        // the window is not on the screen here: its view lays the chart out as its painting does, before and after the click
        var view = (GanttChartView)typeof(GanttChartControl).GetField("ganttChartView", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(gantt);
        var paint = new PaintEventArgs(Graphics.FromImage(new Bitmap(1, 1)), new Rectangle(0, 0, 2000, 2000));
        view.Refresh();
        view.BuildChart(paint);
        foreach (Row row in rows)
            gantt.Headers.Single(h => ((h.Tag as DBWrapper)?.Row ?? h.Tag as Row)?.ObjectId == row.ObjectId).UI.Selected = true;
        view.BuildChart(paint);
        Dialogs.Answer<FormDialog>(DialogResult.OK, d =>
        {
            d.Row["Start"] = Day;
            d.Row["End"] = Day;
        });
        Dialogs.AnswerMessage(DialogResult.OK);
        ChartTests.Run(fixture, command);
    }

    // The rows of the one document of the chapter whose link is the row (of its rows chapter): it holds the placed operation
    // at its time.
    private static Row HasTheOperation(string chapter, string link, Row row, Row oper)
    {
        Row doc = (Row)Assert.Single(Query.CreateNormal("SELECT * FROM " + chapter + " WHERE " + link + " = ?", row.ObjectId).LoadRows());
        Row item = (Row)Assert.Single(Query.CreateNormal("SELECT * FROM " + doc.ChapterElement.OptimizationOptions.LoadedChapters + " WHERE ParentObjId = ?", doc.Id).LoadRows());
        Assert.Equal(oper.ObjectId, ((IElementWithProperties)item).GetLinkValue("Oper"));
        Assert.Equal(Day.AddHours(10), (DateTime)item["TimeStart"]);
        return item;
    }

    // "Сформировать сменное задание" on a work place.
    [Fact]
    public void ShiftTaskOfAWorkPlace()
    {
        fixture.OpenPart();
        Row[] rows = Placed("З-300");
        RunOnHeader("ShedullerAddPlanes", rows[1]);
        HasTheOperation("DocDayPlane", "RabMesto", rows[1], rows[0]);
    }

    // With the plugin's option CreateDocDayPlane on, "Сформировать сменное задание" on a work place of a section that asks
    // for it (its CreateDocDayPlane) makes the task of the section, without the work place.
    [Fact]
    public void ShiftTaskOfASectionByTheOption()
    {
        fixture.OpenPart();
        Row[] rows = Placed("З-350");
        rows[2]["CreateDocDayPlane"] = true;
        rows[2].Save(false);
        ProizvodstvoPlugin.Instance.Options.CreateDocDayPlane = true;
        try
        {
            RunOnHeader("ShedullerAddPlanes", rows[1]);
        }
        finally
        {
            ProizvodstvoPlugin.Instance.Options.CreateDocDayPlane = false;
        }
        HasTheOperation("DocDayPlane", "Podrazd", rows[2], rows[0]);
        Assert.Empty(Query.CreateNormal("SELECT * FROM DocDayPlane WHERE RabMesto = ?", rows[1].ObjectId).LoadRows());
    }

    // With the option on, "Сформировать сменное задание" on two work places of a section that asks for it and on one of a
    // section that does not makes one task of the section and one of the work place, in one group.
    [Fact]
    public void ShiftTasksOfASectionAndAWorkPlaceByTheOption()
    {
        fixture.OpenPart();
        Row[] first = Placed("З-360"), second = Placed("З-370"), third = Placed("З-380");
        first[2]["CreateDocDayPlane"] = true;
        first[2].Save(false);
        second[1]["Uchastok"] = first[2];
        second[1].Save(false);
        ProizvodstvoPlugin.Instance.Options.CreateDocDayPlane = true;
        try
        {
            RunOnHeader("ShedullerAddPlanes", first[1], second[1], third[1]);
        }
        finally
        {
            ProizvodstvoPlugin.Instance.Options.CreateDocDayPlane = false;
        }
        Row doc = (Row)Assert.Single(Query.CreateNormal("SELECT * FROM DocDayPlane WHERE Podrazd = ?", first[2].ObjectId).LoadRows());
        Assert.Equal(2, Query.CreateNormal("SELECT * FROM DocDayPlane_Row WHERE ParentObjId = ?", doc.Id).LoadRows().Count);
        HasTheOperation("DocDayPlane", "RabMesto", third[1], third[0]);
        Row group = (Row)Assert.Single(Query.CreateNormal("SELECT * FROM DocDayPlaneGroup WHERE ObjectId = ?", doc.GetLinkValue("DocDayPlaneGroup")).LoadRows());
        Assert.Equal(2, Query.CreateNormal("SELECT * FROM DocDayPlane WHERE DocDayPlaneGroup = ?", group.ObjectId).LoadRows().Count);
        // the group goes, as ShiftTasksOfTwoWorkPlacesInAGroup counts the groups
        group.Delete();
    }

    // "Сформировать задание участка" on a section.
    [Fact]
    public void TaskOfASection()
    {
        fixture.OpenPart();
        Row[] rows = Placed("З-310");
        RunOnHeader("ShedullerAddUchastokDocDayPlane", rows[2]);
        HasTheOperation("UchastokDocDayPlane", "Uchastok", rows[2], rows[0]);
    }

    // "Сформировать сменное задание", then "Сформировать задание участка" whose task gets the shift task's Id: the shift
    // task keeps its row.
    [Fact]
    public void TaskOfASectionKeepsTheRowsOfTheShiftTaskOfItsId()
    {
        fixture.OpenPart();
        Row[] rows = Placed("З-390");
        // the Ids the two chapters give next are made one
        Func<string, int> next = table => DatabaseHelper.Connector.NewId(table, ObjectType.Normal);
        int a = next("CH_2_DocDayPlane"), b = next("CH_2_UchastokDocDayPlane");
        while (a < b) a = next("CH_2_DocDayPlane");
        while (b < a) b = next("CH_2_UchastokDocDayPlane");
        RunOnHeader("ShedullerAddPlanes", rows[1]);
        Row item = HasTheOperation("DocDayPlane", "RabMesto", rows[1], rows[0]);
        RunOnHeader("ShedullerAddUchastokDocDayPlane", rows[2]);
        Assert.Equal(item.ParentObjId, HasTheOperation("UchastokDocDayPlane", "Uchastok", rows[2], rows[0]).ParentObjId);
        Assert.Equal(item.ObjectId, HasTheOperation("DocDayPlane", "RabMesto", rows[1], rows[0]).ObjectId);
    }

    // "Сформировать план работы подразделения" on a department.
    [Fact]
    public void WorkPlanOfADepartment()
    {
        fixture.OpenPart();
        Row[] rows = Placed("З-320");
        RunOnHeader("ShedullerAddPodrazdPlanes", rows[3]);
        HasTheOperation("PodrazdDocDayPlane", "Podrazd", rows[3], rows[0]);
    }

    // "Новое сменное задание при добавлении" turns the plugin's option over and keeps it.
    [Fact]
    public void NewTaskOnAddingIsAnOption()
    {
        fixture.OpenPart();
        ChartTests.OpenChart(fixture, null);
        bool before = ProizvodstvoPlugin.Instance.Options.CreateNewDocPlane;
        ChartTests.Run(fixture, "ShedullerNewDocPlane");
        Assert.Equal(!before, ProizvodstvoPlugin.Instance.Options.CreateNewDocPlane);
    }

    // "Сформировать сменное задание" on two work places makes a task of each in one group.
    [Fact]
    public void ShiftTasksOfTwoWorkPlacesInAGroup()
    {
        fixture.OpenPart();
        Row[] first = Placed("З-330"), second = Placed("З-340");
        RunOnHeader("ShedullerAddPlanes", first[1], second[1]);
        HasTheOperation("DocDayPlane", "RabMesto", first[1], first[0]);
        HasTheOperation("DocDayPlane", "RabMesto", second[1], second[0]);
        Row group = (Row)Assert.Single(Query.CreateNormal("SELECT * FROM DocDayPlaneGroup").LoadRows());
        Assert.Equal(2, Query.CreateNormal("SELECT * FROM DocDayPlane WHERE DocDayPlaneGroup = ?", group.ObjectId).LoadRows().Count);
    }
}
