using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using OfficeOpenXml;
using QuadeDor;
using QuadeDor.Items;
using Xunit;

/// <summary>
/// The report viewer: a document shown in the preview, exported to a spreadsheet.
/// </summary>
[Collection("reports")]
public class ViewerTests
{
    private readonly ReportsFixture fixture;

    public ViewerTests(ReportsFixture fixture)
    {
        this.fixture = fixture;
    }

    [Fact]
    public void PreviewExportsItsDocumentToXlsxWithThePageTexts()
    {
        var document = new DocumentItem { Name = "Паспорт" };
        var page = new PageItem();
        page.InitNew(true);
        document.AddItem(page);
        page.AddItem(new SimpleTextItem { Text = "Паспорт изделия", Bounds = new System.Drawing.RectangleF(20, 20, 100, 10) });
        var preview = new PreviewControl();
        preview.Document = document;
        Assert.Same(document, preview.ActiveDocument);

        string file = Path.Combine(Path.GetTempPath(), "reports-viewer-" + System.Guid.NewGuid().ToString("N") + ".xlsx");
        preview.ActiveDocument.Export(new ExportSettings { FileName = file }, ExportFormat.Xls);

        using (var package = new ExcelPackage(new FileInfo(file)))
        {
            ExcelWorksheet sheet = package.Workbook.Worksheets.First();
            Assert.Contains(sheet.Cells[sheet.Dimension.Address].Select(c => c.Text), t => t == "Паспорт изделия");
        }
    }

    [Fact]
    public void XlsxExportKeepsTheLastPagesOrientationAndTheFontSize()
    {
        var document = new DocumentItem { Name = "Накладная" };
        var landscape = new PageItem();
        landscape.InitNew(true);
        landscape.Landscape = true;
        document.AddItem(landscape);
        var portrait = new PageItem();
        portrait.InitNew(true);
        document.AddItem(portrait);
        portrait.AddItem(new SimpleTextItem { Text = "Итого", Font = new System.Drawing.Font("Arial", 10.5f), Bounds = new System.Drawing.RectangleF(20, 20, 100, 10) });

        string file = Path.Combine(Path.GetTempPath(), "reports-viewer-" + System.Guid.NewGuid().ToString("N") + ".xlsx");
        document.Export(new ExportSettings { FileName = file }, ExportFormat.Xls);

        using (var package = new ExcelPackage(new FileInfo(file)))
        {
            ExcelWorksheet sheet = package.Workbook.Worksheets.First();
            Assert.Equal(eOrientation.Portrait, sheet.PrinterSettings.Orientation);
            ExcelRangeBase cell = sheet.Cells[sheet.Dimension.Address].First(c => c.Text == "Итого");
            Assert.Equal(10.5f, cell.Style.Font.Size);
        }
    }

    [Fact]
    public void DrepFileOfADocumentWithATemplateKeepsTheTextItemsOwnLine()
    {
        var template = new DocumentItem { Name = "Шаблон" };
        var templatePage = new PageItem();
        templatePage.InitNew(true);
        template.AddItem(templatePage);
        var templateText = new SimpleTextItem { Text = "Итого", Bounds = new System.Drawing.RectangleF(20, 20, 100, 10) };
        templatePage.AddItem(templateText);
        var document = new DocumentItem { Name = "Акт", Template = template };
        var page = new PageItem();
        page.InitNew(true);
        document.AddItem(page);
        page.AddItem(new SimpleTextItem { TemplateId = templateText.Id, Text = "Итого", HorzLine = new BorderLine { Width = 2 }, Bounds = new System.Drawing.RectangleF(20, 20, 100, 10) });

        string file = Path.Combine(Path.GetTempPath(), "reports-viewer-" + System.Guid.NewGuid().ToString("N") + ".drep");
        global::Service.SerializeHelper.Save(file, typeof(RootItem), new RootItem(document));
        var loaded = (DocumentItem)((RootItem)global::Service.SerializeHelper.Load(file, typeof(RootItem))).Item;

        Assert.Equal(2, loaded.AllChilds.OfType<SimpleTextItem>().Single(t => t.TemplateId == templateText.Id).HorzLine.Width);
    }

    [Fact]
    public void PdfContentStreamEndsWithItsChecksumMostSignificantByteFirst()
    {
        byte[] content = System.Text.Encoding.ASCII.GetBytes("BT /F1 12 Tf 72 720 Td (Hello) Tj ET");
        MethodInfo deflate = typeof(QuadeDor.Export.CFct).GetMethod("SsDeflate", BindingFlags.NonPublic | BindingFlags.Instance, null,
            new[] { typeof(byte[]), typeof(int), typeof(int).MakeByRefType(), typeof(bool) }, null);
        var stream = (byte[])deflate.Invoke(new QuadeDor.Export.ImPdfGenerator(), new object[] { content, content.Length, 0, true });

        uint a = 1, b = 0;
        foreach (byte c in content) { a = (a + c) % 65521; b = (b + a) % 65521; }
        Assert.Equal(new[] { (byte)(b >> 8), (byte)b, (byte)(a >> 8), (byte)a }, stream.Skip(stream.Length - 4));
    }

    [Fact]
    public void PreviewZoomsFindsATextCopiesItAndSavesAndOpensTheDrepFile()
    {
        var document = new DocumentItem { Name = "Акт" };
        var page = new PageItem();
        page.InitNew(true);
        document.AddItem(page);
        page.AddItem(new SimpleTextItem { Text = "Акт приёмки", Bounds = new System.Drawing.RectangleF(20, 20, 100, 10) });
        var found = new SimpleTextItem { Text = "Итого: 5 изделий", Bounds = new System.Drawing.RectangleF(20, 40, 100, 10) };
        page.AddItem(found);
        var form = new Form { Width = 900, Height = 700 };
        var preview = new PreviewControl { Dock = DockStyle.Fill };
        form.Controls.Add(preview);
        form.Show();
        preview.Document = document;
        Application.DoEvents();

        // the zoom track bar of the status bar moved
        PropertyInfo converter = typeof(DocumentItem).GetProperty("Converter", BindingFlags.NonPublic | BindingFlags.Instance);
        float zoom = ((Converter)converter.GetValue(preview.ActiveDocument)).Zoom;
        TrackBar bar = Dialogs.All(preview).OfType<ToolStrip>().SelectMany(t => t.Items.OfType<ToolStripControlHost>())
            .Select(h => h.Control).OfType<TrackBar>().First();
        bar.Value = bar.Value + 3;
        Assert.True(((Converter)converter.GetValue(preview.ActiveDocument)).Zoom > zoom);

        // the main window's Find and Copy, handed on to the viewer: the find window selects the item holding the text, and Copy puts its text on the clipboard
        preview.Execute(fixture.Form.FindCommand("Find"));
        var find = Application.OpenForms.OfType<Reports.Plugin.QuadeDor.Viewer.FindForm>().Single();
        find.FindWhat = "итого";
        Assert.True(find.FindNext());
        Assert.Same(found, preview.ActiveDocumentControl.Selected[0]);
        find.Close();
        preview.Execute(fixture.Form.FindCommand("Copy"));
        Assert.Equal("Итого: 5 изделий", Clipboard.GetText());

        // saved as a .drep file and opened again by the viewer's own commands
        var commands = (Calculation.Controls.CommandHelper)typeof(PreviewControl).GetField("ch", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(preview);
        string file = Path.Combine(Path.GetTempPath(), "reports-viewer-" + System.Guid.NewGuid().ToString("N") + ".drep");
        Dialogs.AnswerFile(file);
        Dialogs.Run(() => preview.Execute(commands.FindCommand("Save")));
        Dialogs.AnswerFile(file);
        Dialogs.Run(() => preview.Execute(commands.FindCommand("Open")));
        Assert.NotSame(document, preview.Document);
        Assert.Contains(preview.Document.AllChilds.OfType<SimpleTextItem>(), t => t.Text == "Итого: 5 изделий");
        form.Close();
    }
}
