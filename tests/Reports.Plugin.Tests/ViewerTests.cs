using System.IO;
using System.Linq;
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
}
