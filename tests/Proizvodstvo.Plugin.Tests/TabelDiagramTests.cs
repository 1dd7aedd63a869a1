using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Alneza.DiagramNet;
using Calculation.Controls.Dialogs;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Database;
using DevExpress.XtraTreeList.Nodes;
using Proizvodstvo.Plugin.Client.Diagram;
using Proizvodstvo.Plugin.Client.WorkerTabel;
using Xunit;

/// <summary>
/// The timesheet (PTabel) and the shop-floor diagram items of the production client plugin in the running client.
/// </summary>
[Collection("production client")]
public class TabelDiagramTests
{
    private readonly ProductionClientFixture fixture;

    public TabelDiagramTests(ProductionClientFixture fixture)
    {
        this.fixture = fixture;
    }

    private static Row Create(Part part, string chapter, string property, string value)
    {
        Row row = (Row)part.FindChapter(chapter).CreateObject();
        row[property] = value;
        row.Create();
        return row;
    }

    private WorkerTabelForm OpenTabel()
    {
        fixture.Form.Execute(fixture.Form.FindCommand("PTabel"));
        // the window that opened last manages its commands
        return (WorkerTabelForm)fixture.Form.FindCommand("WorkerTabel.Save").Manager;
    }

    // The day cell of a work place, focused as a click on it focuses it.
    private static Row FocusCell(WorkerTabelTree tree, Row rabMesto, DateTime day)
    {
        tree.FocusedNode = tree.Nodes.Cast<TreeListNode>().Single(n => ((Row)tree.GetDataRecordByNode(n)).ObjectId == rabMesto.ObjectId);
        tree.FocusedColumn = tree.Columns["Day_" + day.Day + ".O"];
        return (Row)tree.CurrentCellValue;
    }

    [Fact]
    public void TimesheetOpensAndRecordsAShift()
    {
        Part part = fixture.OpenPart();
        Row rabMesto = Create(part, "RabMesto", "InvNomer", "T-1");
        Row worker = Create(part, "Worker", "Name", "Сидоров");
        DateTime day = DateTime.Today;

        WorkerTabelForm tabel = OpenTabel();
        Assert.Null(((dynamic)FocusCell(tabel.Tree, rabMesto, day)).Smena1Worker);
        Dialogs.Answer<SelectChildRowsDialog>(DialogResult.OK, d =>
        {
            ListBox list = Dialogs.All(d).OfType<ListBox>().Single();
            list.SelectedItem = list.Items.Cast<ObjectBase>().Single(o => o.ObjectId == worker.ObjectId);
        });
        Dialogs.Run(() => fixture.Form.Execute(fixture.Form.FindCommand("WorkerTabel.Smena1")));
        Dialogs.Run(() => fixture.Form.Execute(fixture.Form.FindCommand("WorkerTabel.Save")));

        // the entry of the shift: the work place, the day, the first shift, the worker
        dynamic entry = Assert.Single(Query.CreateNormal("SELECT * FROM TabelRow WHERE RabMesto = ?", rabMesto.ObjectId).LoadRows().Cast<Row>());
        Assert.Equal(worker.ObjectId, ((Row)entry.Worker).ObjectId);
        Assert.Equal(day, (DateTime)entry.Date);
        Assert.Equal(0, (int)entry.Smena);
    }

    // The day row's entries (WorkerTabel.Rows, objects in memory) are not saved: the server adds no column for them.
    [Fact]
    public void TimesheetDayRowEntriesAreNotSaved()
    {
        Part part = fixture.OpenPart();
        Assert.False(((ChapterElement)part.FindChapter("WorkerTabel")).Properties["Rows"].Saveble);
    }

    // A click of the element's tool button, then one on the diagram, as the user places it.
    private static BaseElement Place(DiagramEditor editor, string caption, int x, int y)
    {
        editor.Controls.OfType<ToolStrip>().Single().Items.Cast<ToolStripItem>().Single(b => b.Text == caption).PerformClick();
        foreach (string name in new[] { "OnMouseDown", "OnMouseUp" })
            typeof(Control).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(editor.Designer, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
        return editor.Designer.Document.Elements.Cast<BaseElement>().Last();
    }

    [Fact]
    public void DiagramItemsArePlacedAndSavedOnADiagram()
    {
        Part part = fixture.OpenPart();
        Row rabMesto = Create(part, "RabMesto", "InvNomer", "D-7");
        Row sklad = Create(part, "Sklad", "Name", "Склад заготовок");
        var diagram = new FormDiagram();
        Dialogs.Answer<DiagramEditor>(DialogResult.OK, editor =>
        {
            ((RabMestoDiagramItem)Place(editor, "Рабочее место", 20, 30)).RabMesto = rabMesto;
            ((SkladItem)Place(editor, "Место хранения", 200, 40)).Sklad = sklad;
        });
        Dialogs.Run(() => diagram.Edit());

        var reopened = new FormDiagram { DiagramBody = diagram.DiagramBody };
        var item = (RabMestoDiagramItem)reopened.Document.Elements[0];
        Assert.Equal(new PointF(20, 30), item.Location);
        Assert.Equal(rabMesto.ObjectId, item.RabMesto.ObjectId);
        Assert.Equal("D-7", item.Label.Text);
        var store = (SkladItem)reopened.Document.Elements[1];
        Assert.Equal(new PointF(200, 40), store.Location);
        Assert.Equal(sklad.ObjectId, store.Sklad.ObjectId);
    }

    // A dynamic work place moved to a place between pixels is saved with its default place, and the diagram opens again.
    [Fact]
    public void DynamicWorkPlaceAtAFractionalPlaceIsOpenedAgain()
    {
        fixture.OpenPart();
        var diagram = new FormDiagram();
        diagram.Document.AddElement(new DynamicRabMestoDiagramItem(10, 10, 50, 50) { DefaultLocation = new PointF(10.5f, 20.25f) });

        var reopened = new FormDiagram { DiagramBody = diagram.DiagramBody };
        Assert.Equal(new PointF(10.5f, 20.25f), ((DynamicRabMestoDiagramItem)reopened.Document.Elements[0]).DefaultLocation);
    }

    // The work place picker confirmed with no row clears the item's link, and the diagram is saved without it.
    [Fact]
    public void ClearedWorkPlaceLinkIsNotSaved()
    {
        Part part = fixture.OpenPart();
        Row rabMesto = Create(part, "RabMesto", "InvNomer", "D-8");
        var diagram = new FormDiagram();
        var item = new RabMestoDiagramItem(20, 30, 100, 100) { RabMesto = rabMesto };
        diagram.Document.AddElement(item);
        item.RabMesto = null;

        var reopened = new FormDiagram { DiagramBody = diagram.DiagramBody };
        Assert.Null(((RabMestoDiagramItem)reopened.Document.Elements[0]).RabMesto);
    }
}
