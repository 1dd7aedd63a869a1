using System;
using System.Linq;
using System.Reflection;
using System.Threading;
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
/// The batches of a formed order, the timesheet reopened, the journal of visits (VisitorTabel) and the dynamic work place
/// dropped on a zone of a diagram, in the running client.
/// </summary>
[Collection("production client")]
public class BatchesTimesheetTests
{
    private readonly ProductionClientFixture fixture;

    public BatchesTimesheetTests(ProductionClientFixture fixture)
    {
        this.fixture = fixture;
    }

    private static LinkList LinksOf(Part part, string chapter, Row row, string childChapter)
    {
        Row loaded = (Row)Query.CreateNormal("SELECT * FROM " + chapter + " WHERE ObjectId = ?", row.ObjectId).LoadRows().First;
        return loaded.OwnLinks.FindChapterLinks(childChapter);
    }

    // "Сформировать заказы": the item of the order gets its batch under the order, saved with the links item -> batch ->
    // operation that the schedule's loader reads, the operation a copy of the item's own for the batch's quantity. The
    // order's Id is also a system row's (a form's, taken for change), which the server's check of a new row's parent
    // must not read in place of the order.
    [Fact]
    public void FormedOrderKeepsItsBatchesWithTheirLinks()
    {
        Part part = fixture.OpenPart();
        Row zakaz = SheduleTests.Create("Zakaz", null, "Nomer", "П-1", "Name", "Заказ с партиями");
        while ((DatabaseHelper.Connector.LoadObject(zakaz.Id, typeof(ObjectBase), false, null) as ObjectBase)?.EditMode != EditMode.DontEdit)
        {
            zakaz.Delete();
            zakaz = SheduleTests.Create("Zakaz", null, "Nomer", "П-1", "Name", "Заказ с партиями");
        }
        Row izdelie = (Row)part.FindChapter("Izdelie").CreateObject();
        izdelie.ParentObjId = zakaz.Id;
        izdelie["Kolvo"] = 3;
        izdelie.Create();
        SheduleTests.Link(zakaz, izdelie);
        Row tech = SheduleTests.Create("Oper", zakaz, "Name", "Токарная", "Izdelie", izdelie,
            "OperType", SheduleTests.Create("OperType", null, "Name", "Токарная", "Type", 1));
        SheduleTests.Link(izdelie, tech);

        Row formed = fixture.FormOrder(part, zakaz);
        Assert.NotNull(formed);

        Row partia = Assert.Single(Query.CreateNormal("SELECT * FROM IzdPartia WHERE Izdelie = ?", izdelie.ObjectId).LoadRows().Cast<Row>());
        Assert.Equal(3, (int)((dynamic)partia).Kolvo);
        Assert.Equal(zakaz.Id, partia.ParentObjId);
        Assert.Equal(partia.ObjectId, ((Link)Assert.Single(LinksOf(part, "Izdelie", izdelie, "IzdPartia"))).ChildRowId);
        Guid copyId = ((Link)Assert.Single(LinksOf(part, "IzdPartia", partia, "Oper"))).ChildRowId;
        Row copy = (Row)Query.CreateNormal("SELECT * FROM Oper WHERE ObjectId = ?", copyId).LoadRows().First;
        Assert.Equal(tech.ObjectId, copy.GetLinkValue("ParentOper"));
        Assert.Equal(partia.ObjectId, copy.GetLinkValue("IzdPartia"));
        Assert.Equal(3, copy["Kolvo"]);
    }

    private WorkerTabelForm OpenTabel()
    {
        fixture.Form.Execute(fixture.Form.FindCommand("PTabel"));
        return (WorkerTabelForm)fixture.Form.FindCommand("WorkerTabel.Save").Manager;
    }

    private static TreeListNode Node(TreeListNodes nodes, Row row)
    {
        foreach (TreeListNode node in nodes)
        {
            if (((Row)node.TreeList.GetDataRecordByNode(node)).ObjectId == row.ObjectId)
                return node;
            TreeListNode found = Node(node.Nodes, row);
            if (found != null)
                return found;
        }
        return null;
    }

    private static Row FocusCell(WorkerTabelTree tree, Row rabMesto, DateTime day)
    {
        tree.FocusedNode = Node(tree.Nodes, rabMesto);
        tree.FocusedColumn = tree.Columns["Day_" + day.Day + ".O"];
        return (Row)tree.CurrentCellValue;
    }

    // The user's right click on the focused cell: the timesheet's context menu.
    private static ContextMenuStrip ContextMenu(WorkerTabelForm tabel)
    {
        TreeView view = Dialogs.All(tabel.Tree).OfType<TreeView>().Single();
        view.SelectedNode.EnsureVisible();
        int left = tabel.Tree.GetVisibleColumns().TakeWhile(c => c != tabel.Tree.FocusedColumn).Sum(c => c.Width);
        System.Drawing.Rectangle node = view.SelectedNode.Bounds;
        return ChartTests.RightClick(view, new System.Drawing.Point(left + 5, node.Y + node.Height / 2), tabel);
    }

    // A shift recorded and saved through the timesheet's context menu is shown when the timesheet is opened again (its
    // entries' work places are other instances than the sheet's).
    [Fact]
    public void SavedShiftIsShownWhenTheTimesheetIsReopened()
    {
        Part part = fixture.OpenPart();
        Row rabMesto = SheduleTests.Create("RabMesto", null, "InvNomer", "T-2");
        Row worker = SheduleTests.Create("Worker", null, "Name", "Петров");
        DateTime day;
        fixture.Form.Show();
        try
        {
            WorkerTabelForm tabel = OpenTabel();
            FocusCell(tabel.Tree, rabMesto, DateTime.Today);
            Dialogs.Answer<SelectChildRowsDialog>(DialogResult.OK, d =>
            {
                ListBox list = Dialogs.All(d).OfType<ListBox>().Single();
                list.SelectedItem = list.Items.Cast<ObjectBase>().Single(o => o.ObjectId == worker.ObjectId);
            });
            ChartTests.Choose(ContextMenu(tabel), "Рабочий смены 2");
            // the day of the cell the right click focused
            day = ((dynamic)tabel.Tree.CurrentCellValue).Date;
            ChartTests.Choose(ContextMenu(tabel), "Сохранить табель");
        }
        finally
        {
            fixture.Form.Hide();
        }

        dynamic cell = FocusCell(OpenTabel().Tree, rabMesto, day);
        Assert.Equal(worker.ObjectId, ((Row)cell.Smena2Worker).ObjectId);
    }

    // "Табель рабочего времени" of the main menu shows the timesheet in front of the documents, its day cells drawn as
    // the tree draws them (a band for each shift).
    [Fact]
    public void TimesheetShowsInFrontWithItsDaysDrawn()
    {
        Part part = fixture.OpenPart();
        Row rabMesto = SheduleTests.Create("RabMesto", null, "InvNomer", "T-6");
        fixture.Form.Show();
        try
        {
            fixture.Form.FindCommand("PTabel").GetMenuButton().PerformClick();
            WorkerTabelForm tabel = (WorkerTabelForm)fixture.Form.FindCommand("WorkerTabel.Save").Manager;
            Application.DoEvents();
            System.Drawing.Rectangle panel = tabel.DockPanel.Bounds;
            Assert.Same(tabel.DockPanel, fixture.Form.GetChildAtPoint(new System.Drawing.Point(panel.X + panel.Width / 2, panel.Y + panel.Height / 2)));

            // the month's first day as the tree draws it: the bands of its three shifts
            FocusCell(tabel.Tree, rabMesto, DateTime.Today.AddDays(1 - DateTime.Today.Day));
            TreeView view = Dialogs.All(tabel.Tree).OfType<TreeView>().Single();
            int left = tabel.Tree.GetVisibleColumns().TakeWhile(c => c != tabel.Tree.FocusedColumn).Sum(c => c.Width);
            int width = tabel.Tree.FocusedColumn.Width;
            using (var drawn = new System.Drawing.Bitmap(left + width, 60))
            using (var graphics = System.Drawing.Graphics.FromImage(drawn))
            {
                typeof(TreeView).GetMethod("OnDrawNode", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(view, new object[] { new DrawTreeNodeEventArgs(graphics, view.SelectedNode, new System.Drawing.Rectangle(0, 0, left + width, 60), TreeNodeStates.Default) });
                // the line between the bands of shifts 1 and 2
                Assert.All(Enumerable.Range(1, 5), i => Assert.Equal(System.Drawing.Color.Black.ToArgb(), drawn.GetPixel(left + width * i / 6, 20).ToArgb()));
            }
        }
        finally
        {
            fixture.Form.Hide();
        }
    }

    // A work place of a section is shown under its section, by the section's name, the section under its department,
    // by the department's name.
    [Fact]
    public void WorkPlaceOfASectionIsShownUnderItsDepartment()
    {
        Part part = fixture.OpenPart();
        Row podrazd = SheduleTests.Create("Podrazd", null, "Name", "D1");
        Row uchastok = SheduleTests.Create("Uchastok", null, "Name", "Механический участок", "Podrazd", podrazd);
        Row rabMesto = SheduleTests.Create("RabMesto", null, "InvNomer", "T-3", "Uchastok", uchastok);

        WorkerTabelTree tree = OpenTabel().Tree;

        TreeListNode node = Node(tree.Nodes, rabMesto);
        Assert.NotNull(node);
        Assert.Equal(uchastok.ObjectId, ((Row)tree.GetDataRecordByNode(node.ParentNode)).ObjectId);
        Assert.Equal("Механический участок", ((Row)tree.GetDataRecordByNode(node.ParentNode)).Caption);
        Assert.Equal(podrazd.ObjectId, ((Row)tree.GetDataRecordByNode(node.ParentNode.ParentNode)).ObjectId);
        Assert.Equal("D1", ((Row)tree.GetDataRecordByNode(node.ParentNode.ParentNode)).Caption);
    }

    // "Журнал посещений" opens the database form VisitorTabel with the entries of the timesheet.
    [Fact]
    public void VisitorTabelShowsTheTimesheetEntries()
    {
        Part part = fixture.OpenPart();
        Row rabMesto = SheduleTests.Create("RabMesto", null, "InvNomer", "T-4");
        Row entry = SheduleTests.Create("TabelRow", null, "RabMesto", rabMesto, "Date", DateTime.Today, "Smena", 0);

        fixture.Form.Execute(fixture.Form.FindCommand("PVisitorTabel"));

        FormUserControl form = FormUserControl.FindFormUserControls("VisitorTabel").Last();
        FormObjectGrid grid = Dialogs.All(form).OfType<FormObjectGrid>().Single();
        Assert.Contains(grid.RowSource.Cast<DBObject>(), r => r.ObjectId == entry.ObjectId);
        Assert.Equal("Рабочее место", Dialogs.All(grid.Tree).OfType<DataGridView>().Single().Columns["RabMesto"].HeaderText);
    }

    // A dynamic work place dragged onto a zone of a diagram in view mode records its zone in the timesheet, for today
    // and the current shift.
    [Fact]
    public void DynamicWorkPlaceDroppedOnAZoneIsRecordedInTheTimesheet()
    {
        Part part = fixture.OpenPart();
        Row rabMesto = SheduleTests.Create("RabMesto", null, "InvNomer", "T-5");
        Row rabZone = SheduleTests.Create("RabZone", null, "Name", "Зона сборки");
        var diagram = new FormDiagram();
        var zone = new RabZoneDiagramItem(200, 0, 200, 200) { RabZone = rabZone };
        var item = new DynamicRabMestoDiagramItem(10, 10, 50, 50) { RabMesto = rabMesto };
        diagram.Document.AddElement(zone);
        diagram.Document.AddElement(item);

        Designer designer = diagram.Controls.OfType<Designer>().Single();
        foreach (var step in new[] { Tuple.Create("OnMouseDown", 30), Tuple.Create("OnMouseMove", 250), Tuple.Create("OnMouseUp", 250) })
            typeof(Control).GetMethod(step.Item1, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(designer, new object[] { new MouseEventArgs(MouseButtons.Left, 1, step.Item2, 30, 0) });

        dynamic recorded = Assert.Single(Query.CreateNormal("SELECT * FROM TabelRow WHERE RabMesto = ?", rabMesto.ObjectId).LoadRows().Cast<Row>());
        Assert.Equal(rabZone.ObjectId, ((Row)recorded.RabZone).ObjectId);
        Assert.Equal(DateTime.Today, (DateTime)recorded.Date);
    }
}
