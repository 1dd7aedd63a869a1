using System.Linq;
using System.Windows.Forms;
using Calculation;
using Calculation.Controls;
using Calculation.Database;
using QuadeDor;
using QuadeDor.Items;
using Reports.Plugin.Server;
using Service;
using Xunit;

/// <summary>
/// A complect: the report of one template made for each of several objects, joined into one document.
/// </summary>
[Collection("reports")]
public class ComplectTests
{
    private readonly ReportsFixture fixture;

    public ComplectTests(ReportsFixture fixture)
    {
        this.fixture = fixture;
    }

    // a data table the script fills: the generator copies a template page for each table of the report
    public const string TableScript = "using Reports.Plugin; public class Report : BaseReport { public override void Execute() { " +
        "var t = Table.Create(\"Строки\", \"Имя\"); t.AddRow(new object[] { \"строка\" }); AddTable(t); CreateReport(); } }";

    public static TableItem Table()
    {
        var table = new TableItem { IsDataTable = true, TableName = "Строки", Bounds = new System.Drawing.RectangleF(20, 60, 100, 10) };
        table.InitNew(true);
        return table;
    }

    [Fact]
    public void ComplectOfTwoObjectsIsBuiltPreviewedAndSaved()
    {
        Part part = fixture.OpenPart();
        ReportTemplate template = fixture.CreateTemplate("Комплект", TableScript, Table());

        var objects = new ObjectBaseList();
        for (int i = 0; i < 2; i++)
        {
            Row employee = (Row)part.FindChapter(GuidHelper.Sotrudnik).CreateObject();
            employee.Create();
            objects.Add(employee);
        }
        Document complect = null;
        // as the plugin's command does for several selected objects
        Dialogs.Run(() => complect = API.CreateComplect("Комплект", null, objects, new[] { template.Name }));

        var item = (DocumentItem)Assert.IsAssignableFrom<ReportDocument>(complect).ReportItem;
        Assert.True(item.IsComplect);
        Assert.Equal(2, item.GetDocuments().Count);
        PreviewControl preview = ServiceManager.Instance.AllDocumentWindows.OfType<Calculation.Controls.CommonControls.AppWindow>()
            .Select(w => w.Child).OfType<PreviewControl>().LastOrDefault();
        Assert.Same(item, preview?.Document);

        // the complect's documents and pages chosen for saving, as the viewer's PDF button asks for them
        var settings = new ExportSettings();
        string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "reports-complect.pdf");
        Dialogs.Answer<SaveComplectDialog>(DialogResult.OK, f =>
        {
            Dialogs.All(f).OfType<RadioButton>().Single(r => r.Name == "rbAll").Checked = true;
            Dialogs.All(f).Single(c => c.Name == "tbFileName").Text = file;
        });
        Dialogs.Run(() => new SaveComplectDialog(item, item.GetDocuments()[0], settings).ShowDialog());
        Assert.Equal(file, settings.FileName);
        Assert.Equal(item.GetDocuments(), settings.SelectedDocuments);
        Assert.Equal(item.GetAllPages().Count, settings.SelectedPages.Count);

        DatabaseHelper.Connector.CreateRow(complect, false);
        var saved = (Document)part.FindChapter("Report").LoadObject(complect.ObjectId);
        var stream = new IxsafenStream();
        saved.CopyToStream(stream);
        Assert.Equal(2, DocumentItem.Load(stream).GetDocuments().Count);
    }
}
