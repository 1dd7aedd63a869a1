using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Calculation;
using Calculation.Controls;
using Calculation.Database;
using QuadeDor;
using QuadeDor.Items;
using Reports.Plugin;
using Reports.Plugin.Server;
using Xunit;

/// <summary>
/// A link of a report's item to another report: set in the reference editor, followed by a click in the viewer.
/// </summary>
[Collection("reports")]
public class ReferenceTests
{
    private readonly ReportsFixture fixture;

    public ReferenceTests(ReportsFixture fixture)
    {
        this.fixture = fixture;
    }

    [Fact]
    public void ReferenceToAReportIsSetInItsEditorAndAClickInTheViewerOpensThatReport()
    {
        Part part = fixture.OpenPart();
        string script = System.IO.File.ReadAllText(Service.ApplicationOptions.PluginsPath + "ReportTemplate.txt");
        ReportTemplate linked = fixture.CreateTemplate("Справка", script);

        // the editor's tab of links to a report, and the report's name in its properties
        ReferenceBase reference = null;
        Dialogs.Answer<QuadeDor.Forms.BaseDialogForm>(DialogResult.OK, f =>
        {
            Dialogs.All(f).OfType<IxsafenNavigator>().Single().SelectedIndex = 2;
            var grid = Dialogs.All(f).OfType<PropertyGrid>().Single(g => g.SelectedObject is ReferenceToReport);
            ((ReferenceToReport)grid.SelectedObject).ReportName = linked.Name;
        });
        Dialogs.Run(() => reference = QuadeDor.TypeEditors.ReferenceEditor.EditFill((ReferenceBase)null));
        Assert.Equal(linked.Name, Assert.IsType<ReferenceToReport>(reference).ReportName);

        var link = new SimpleTextItem { Text = "см. справку", Bounds = new System.Drawing.RectangleF(20, 40, 100, 10), Reference = reference };
        ReportTemplate main = fixture.CreateTemplate("Основной", ComplectTests.TableScript, link, ComplectTests.Table());
        Row employee = (Row)part.FindChapter(Service.GuidHelper.Sotrudnik).CreateObject();
        employee.Create();
        var report = (BaseReport)API.GetReport(main.Name);
        report.MainObject = employee;
        var manager = (IReportManager)ServiceManager.Instance.GetService(typeof(IReportManager));
        Dialogs.Run(() => manager.CreateReport(report));
        PreviewControl preview = ServiceManager.Instance.AllDocumentWindows.OfType<Calculation.Controls.CommonControls.AppWindow>()
            .Select(w => w.Child).OfType<PreviewControl>().Last();
        Application.DoEvents();

        // a click on the linked text of the shown page
        var control = preview.ActiveDocumentControl;
        Click(control, report.DocumentItem.AllChilds.OfType<SimpleTextItem>().Single(t => t.Text == "см. справку"));

        Assert.Equal(linked.Name, control.Document.ReportName);
        Assert.True(control.CanGoPrev());
        control.PrevDocument();
        Assert.Same(report.DocumentItem, control.Document);
    }

    // a click on the item shown by the viewer, at the control's point of the item: its page's place and margins (as the
    // item's UI takes them off) added
    private static void Click(Control control, RectangleItem item)
    {
        var ui = (QuadeDor.UI.RectangleUI)item.ItemUI;
        System.Drawing.Rectangle bounds = ui.GetBounds();
        var origin = (MouseEventArgs)typeof(QuadeDor.UI.BaseUI).GetMethod("GetArgs", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(ui, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) });
        var click = new MouseEventArgs(MouseButtons.Left, 1, bounds.X + 2 - origin.X, bounds.Y + 2 - origin.Y, 0);
        Dialogs.Run(() => typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { click }));
    }

    [Fact]
    public void ClickOnAnItemLinkedToACardOpensTheObjectsCard()
    {
        Part part = fixture.OpenPart();
        Row employee = (Row)part.FindChapter(Service.GuidHelper.Sotrudnik).CreateObject();
        employee.Create();
        var document = new DocumentItem { Name = "Список" };
        var page = new PageItem();
        page.InitNew(true);
        document.AddItem(page);
        var link = new SimpleTextItem { Text = "Сотрудник", Bounds = new System.Drawing.RectangleF(20, 20, 100, 10), Reference = new ReferenceToCard { Object = employee } };
        page.AddItem(link);
        var form = new Form { Width = 900, Height = 700 };
        var preview = new PreviewControl { Dock = DockStyle.Fill };
        form.Controls.Add(preview);
        form.Show();
        preview.Document = document;
        Application.DoEvents();

        Calculation.Database.DBObject shown = null;
        Dialogs.Answer<Calculation.Controls.Dialogs.CardForm>(DialogResult.Cancel, f => shown = f.CurrentObject);
        Click(preview.ActiveDocumentControl, link);
        Assert.Equal(employee.ObjectId, ((ObjectBase)shown).ObjectId);
        form.Close();
    }

    [Fact]
    public void ItemsLinkedToASignatureOfTheReportsObjectShowItsSignersPositionAndName()
    {
        Part part = fixture.OpenPart();
        Row employee = (Row)part.FindChapter(Service.GuidHelper.Sotrudnik).CreateObject();
        employee.Create();
        // the signature field, the signer and the object signed in that field
        var graph = (SignGraphRow)part.FindChapter(Service.GuidHelper.SignGraphs).CreateObject();
        graph.Name = "Утверждено";
        graph.Create();
        Row signer = (Row)part.FindChapter(Service.GuidHelper.Users).CreateObject();
        signer["Job"] = "Директор";
        signer["SignCaption"] = "И. И. Иванов";
        signer.Create();
        SignHelper.Instance.CreateSign(employee, graph, signer);

        var reference = new ReferenceToSign { SignGraphName = "Утверждено", RTSignDataType = QuadeDor.Types.ReferenceToSignDataType.SignerPosition };
        var sign = new SimpleTextItem { Bounds = new System.Drawing.RectangleF(20, 40, 100, 10), Reference = reference };
        var name = new SimpleTextItem { Bounds = new System.Drawing.RectangleF(20, 50, 100, 10),
            Reference = new ReferenceToSign { SignGraphName = "Утверждено", RTSignDataType = QuadeDor.Types.ReferenceToSignDataType.SignerName } };
        ReportTemplate template = fixture.CreateTemplate("Утверждение", ComplectTests.TableScript, sign, name, ComplectTests.Table());
        var report = (BaseReport)API.GetReport(template.Name);
        report.MainObject = employee;
        var manager = (IReportManager)ServiceManager.Instance.GetService(typeof(IReportManager));
        Dialogs.Run(() => manager.CreateReport(report));

        var texts = report.DocumentItem.AllChilds.OfType<SimpleTextItem>().Where(t => t.Reference is ReferenceToSign).Select(t => t.Text);
        Assert.Equal(new[] { "Директор", "И. И. Иванов" }, texts);
    }
}
