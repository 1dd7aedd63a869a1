using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using QuadeDor;
using QuadeDor.Designer;
using QuadeDor.Forms;
using QuadeDor.Items;
using Xunit;

/// <summary>
/// Items placed on a page by the designer's tools (the tool chosen, a frame dragged on the sheet) and edited by its commands.
/// </summary>
[Collection("reports")]
public class DesignerItemsTests
{
    private readonly ReportsFixture fixture;

    public DesignerItemsTests(ReportsFixture fixture)
    {
        this.fixture = fixture;
    }

    private static object Field(object o, string name)
    {
        return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    private static void Mouse(SheetItemControl sheet, string what, int x, int y)
    {
        typeof(Control).GetMethod("OnMouse" + what, BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(sheet, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
    }

    // the tool of the item's kind chosen in the designer's bar, and a frame dragged on the page
    private static BaseItem Place<T>(DesignerForm designer, int x, int y) where T : BaseItem
    {
        SheetItemControl sheet = designer.ActiveSheetItemControl;
        sheet.Selected = new BaseItemsList(new BaseItem[] { designer.ActivePage });
        var bar = (DevExpress.XtraBars.Bar)Field(designer, "barItems");
        bar.ItemLinks.Cast<DevExpress.XtraBars.BarItemLink>().Single(l => (System.Type)l.Item.Tag == typeof(T)).Item.PerformClick();
        Mouse(sheet, "Down", x, y);
        Mouse(sheet, "Move", x + 150, y + 60);
        Mouse(sheet, "Up", x + 150, y + 60);
        return Assert.Single(sheet.Selected);
    }

    [Fact]
    public void ToolsPlaceTextTableImageAndBarcodeAndCommandsFillBorderFontAlignMoveScaleCopyAndPasteThem()
    {
        var form = new Form { Width = 1000, Height = 800 };
        var designer = new DesignerForm { Dock = DockStyle.Fill };
        form.Controls.Add(designer);
        form.Show();
        designer.Document = new DocumentItem();
        var commands = (Calculation.Controls.CommandHelper)Field(designer, "ch");
        designer.Execute(commands.FindCommand("NewPage"));
        Application.DoEvents();

        var text = Assert.IsType<SimpleTextItem>(Place<SimpleTextItem>(designer, 60, 60));
        var table = Assert.IsType<TableItem>(Place<TableItem>(designer, 60, 160));
        Assert.IsType<ImageItem>(Place<ImageItem>(designer, 60, 260));
        Assert.IsType<BarCodeItem>(Place<BarCodeItem>(designer, 60, 360));
        Assert.Equal(new BaseItem[] { text, table }, designer.ActivePage.Items.Cast<BaseItem>().Skip(1).Take(2));
        Assert.True(text.Bounds.Width > 0 && text.Bounds.Height > 0);
        designer.ActiveSheetItemControl.DrawToBitmap(new System.Drawing.Bitmap(800, 800), new System.Drawing.Rectangle(0, 0, 800, 800));

        // a row and a column added to the table
        designer.ActiveSheetItemControl.Selected = new BaseItemsList(new BaseItem[] { table });
        designer.Execute(commands.FindCommand("AddRow"));
        Assert.Equal(2, table.Items.Count);
        designer.ActiveSheetItemControl.Selected = new BaseItemsList(new BaseItem[] { table.GetCell(0, 0) });
        designer.Execute(commands.FindCommand("AddColumn"));
        Assert.Equal(2, table.Columns.Count);

        // fill and border of the text
        designer.ActiveSheetItemControl.Selected = new BaseItemsList(new BaseItem[] { text });
        Dialogs.Answer<FillEditorForm>(DialogResult.OK, f => Dialogs.All(f).OfType<ComboBox>().Single().SelectedIndex = 1);
        Dialogs.Run(() => designer.Execute(commands.FindCommand("Fill")));
        Assert.IsType<HatchFill>(text.Fill);
        Dialogs.Answer<BorderEditorForm>(DialogResult.OK, f => Dialogs.All(f).OfType<NumericUpDown>().Single().Value = 2);
        Dialogs.Run(() => designer.Execute(commands.FindCommand("Border")));
        Assert.Equal(2f, text.Border.TopLine.Width);

        // bold chosen among the styles of the font dialog (Mono's own window, a list of styles)
        Dialogs.Answer<Form>(DialogResult.OK, f =>
        {
            ListBox styles = Dialogs.All(f).OfType<ListBox>().Single(l => l.Items.Contains("Bold"));
            styles.SelectedItem = "Bold";
            ((Button)f.AcceptButton).PerformClick();
        });
        Dialogs.Run(() => designer.Execute(commands.FindCommand("Font")));
        Assert.True(text.Font.Bold);

        // aligned to the top right by the align drop-down of the format bar
        var align = (DevExpress.XtraBars.PopupControlContainer)((DevExpress.XtraBars.BarButtonItem)Field(designer, "itemAlignText")).DropDownControl;
        align.ShowPopup(Cursor.Position);
        Dialogs.All(align.Controls[0]).OfType<Button>().Single(b => (string)b.Tag == "NE").PerformClick();
        Assert.Equal(HorzAlign.Right, text.HorzAlign);
        Assert.Equal(VertAlign.Top, text.VertAlign);

        // moved by the move dialog, and the table scaled to twice its width by the scale dialog
        float left = text.Bounds.X;
        Dialogs.Answer<MoveForm>(DialogResult.OK, f => f.Offset = new System.Drawing.PointF(5, 0));
        Dialogs.Run(() => designer.Execute(commands.FindCommand("Move")));
        Assert.Equal(left + 5, text.Bounds.X, 3);
        designer.ActiveSheetItemControl.Selected = new BaseItemsList(new BaseItem[] { table });
        System.Drawing.SizeF size = table.Bounds.Size;
        Dialogs.Answer<ScaleForm>(DialogResult.OK, f => f.ScaleSize = new System.Drawing.SizeF(size.Width * 2, size.Height));
        Dialogs.Run(() => designer.Execute(commands.FindCommand("Scale")));
        Assert.Equal(size.Width * 2, table.Bounds.Width, 0);
        designer.ActiveSheetItemControl.Selected = new BaseItemsList(new BaseItem[] { text });

        // copied and pasted onto the page by the main window's Copy and Paste (the sheet has the focus)
        designer.ActiveControl = designer.ActiveSheetItemControl;
        designer.Execute(fixture.Form.FindCommand("Copy"));
        designer.ActiveSheetItemControl.Selected = new BaseItemsList(new BaseItem[] { designer.ActivePage });
        designer.Execute(fixture.Form.FindCommand("Paste"));
        Assert.Equal(2, designer.ActivePage.Items.OfType<SimpleTextItem>().Count(t => t.Fill is HatchFill));

        // pasted again right after a delete, which leaves nothing selected: onto the page
        designer.ActiveSheetItemControl.Selected = new BaseItemsList(new BaseItem[] { text });
        designer.Execute(fixture.Form.FindCommand("Delete"));
        designer.Execute(fixture.Form.FindCommand("Paste"));
        Assert.Equal(2, designer.ActivePage.Items.OfType<SimpleTextItem>().Count(t => t.Fill is HatchFill));
        form.Close();
    }

    [Fact]
    public void AllColumnsPickedFromATextInsteadOfATableLeaveTheTableAsItWas()
    {
        var form = new Form { Width = 1000, Height = 800 };
        var designer = new DesignerForm { Dock = DockStyle.Fill };
        form.Controls.Add(designer);
        form.Show();
        designer.Document = new DocumentItem();
        var commands = (Calculation.Controls.CommandHelper)Field(designer, "ch");
        designer.Execute(commands.FindCommand("NewPage"));
        Application.DoEvents();
        Place<SimpleTextItem>(designer, 60, 60);
        var table = Assert.IsType<TableItem>(Place<TableItem>(designer, 60, 260));

        // the text ticked in the dialog's tree of the document
        designer.ActiveSheetItemControl.Selected = new BaseItemsList(new BaseItem[] { table });
        Dialogs.Answer<SelectItemsForm>(DialogResult.OK, f => Dialogs.All(f).OfType<TreeView>().Single().Nodes[0].Nodes[0].Nodes
            .Cast<TreeNode>().Last(n => n.Tag is SimpleTextItem).Checked = true);
        Dialogs.Run(() => designer.Execute(commands.FindCommand("Table_SelectAllColumns")));
        Assert.Single(table.Columns);
        form.Close();
    }

    [Fact]
    public void ColumnsAreAddedToTwoTablesWithACellSelectedInEach()
    {
        var form = new Form { Width = 1000, Height = 800 };
        var designer = new DesignerForm { Dock = DockStyle.Fill };
        form.Controls.Add(designer);
        form.Show();
        designer.Document = new DocumentItem();
        var commands = (Calculation.Controls.CommandHelper)Field(designer, "ch");
        designer.Execute(commands.FindCommand("NewPage"));
        Application.DoEvents();
        var first = Assert.IsType<TableItem>(Place<TableItem>(designer, 60, 60));
        var second = Assert.IsType<TableItem>(Place<TableItem>(designer, 60, 260));

        designer.ActiveSheetItemControl.Selected = new BaseItemsList(new BaseItem[] { first.GetCell(0, 0), second.GetCell(0, 0) });
        designer.Execute(commands.FindCommand("AddColumn"));
        Assert.Equal(2, first.Columns.Count);
        Assert.Equal(2, second.Columns.Count);
        form.Close();
    }

    [Fact]
    public void FindParentFindsTheParentOfAnItem()
    {
        var table = new TableItem();
        var row = new TableRowItem();
        var cell = new TableCellItem();
        table.AddItem(row);
        row.AddItem(cell);
        MethodInfo find = typeof(BaseItem).GetMethod("FindParent", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(BaseItem) }, null);
        Assert.Same(row, find.Invoke(cell, new object[] { row }));
        Assert.Same(table, find.Invoke(cell, new object[] { table }));
    }

    [Fact]
    public void BottomDockedItemsStackUpwardFromTheBottomOfTheirParent()
    {
        var parent = new RectangleItem { Bounds = new System.Drawing.RectangleF(0, 0, 100, 100) };
        var first = new RectangleItem { Bounds = new System.Drawing.RectangleF(0, 0, 100, 10), Dock = DockStyle.Bottom };
        var second = new RectangleItem { Bounds = new System.Drawing.RectangleF(0, 0, 100, 20), Dock = DockStyle.Bottom };
        parent.AddItem(first);
        parent.AddItem(second);
        parent.UpdateLayout();
        Assert.Equal(90f, first.Top);
        Assert.Equal(70f, second.Top);
    }

    // the property grid's side of an editor's call: it hands the editor its window service
    private class GridEditorService : System.IServiceProvider, System.Windows.Forms.Design.IWindowsFormsEditorService
    {
        public object GetService(System.Type type) { return type == typeof(System.Windows.Forms.Design.IWindowsFormsEditorService) ? this : null; }
        public void CloseDropDown() { }
        public void DropDownControl(Control control) { }
        public DialogResult ShowDialog(Form dialog) { return dialog.ShowDialog(); }
    }

    [Fact]
    public void ImageOfAnImageItemIsLoadedFromTheFilePickedInItsEditor()
    {
        string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "reports-image-" + System.Guid.NewGuid().ToString("N") + ".png");
        new System.Drawing.Bitmap(12, 7).Save(file, System.Drawing.Imaging.ImageFormat.Png);
        var item = new ImageItem();
        item.InitNew(true);
        object image = null;
        Dialogs.AnswerFile(file);
        Dialogs.Run(() => image = new ReportImageEditor().EditValue(null, new GridEditorService(), item.DrawableImage));
        item.DrawableImage = (System.Drawing.Image)image;
        Assert.Equal(new System.Drawing.Size(12, 7), item.DrawableImage.Size);
    }

    [Fact]
    public void CopyOfAnItemAddedToALoadedLayoutGetsAnIdOfItsOwn()
    {
        var layout = new DocumentItem();
        var page = new PageItem();
        page.InitNew(true);
        layout.AddItem(page);
        page.AddItem(new SimpleTextItem { Text = "a", Bounds = new System.Drawing.RectangleF(20, 20, 100, 10) });
        var stream = new Service.IxsafenStream();
        layout.Save(stream);

        DocumentItem loaded = DocumentItem.Load(stream);
        BaseItem text = loaded.AllChilds.OfType<SimpleTextItem>().Single(t => t.Text == "a");
        text.Parent.AddItem(text.Clone());
        var ids = loaded.AllChilds.Cast<BaseItem>().Select(i => i.Id).Concat(new[] { loaded.Id }).ToList();
        Assert.Equal(ids.Count, ids.Distinct().Count());
    }
}
