using System.IO;
using System.Linq;
using Calculation;
using Calculation.Controls;
using Calculation.Database;
using Calculation.Editors;
using QuadeDor;
using QuadeDor.Items;
using Reports.Plugin;
using Reports.Plugin.Server;
using Service;
using Xunit;

/// <summary>
/// A report template from creation to a generated report: layout and script saved into the template, built, run for
/// an object; the report document is created and previewed.
/// </summary>
[Collection("reports")]
public class TemplateTests
{
    private readonly ReportsFixture fixture;

    public TemplateTests(ReportsFixture fixture)
    {
        this.fixture = fixture;
    }

    [Fact]
    public void TemplateIsBuiltAndRunForAnObjectIntoAPreviewedReportDocument()
    {
        Part part = fixture.OpenPart();
        ReportTemplate template = (ReportTemplate)part.FindChapter("ReportsTemplates").CreateObject();
        template.DocName = "Паспорт.drep";

        // the layout and the script as the template's editor saves them: a new page (it has its number) with a title,
        // and the new-template script
        var layout = new DocumentItem();
        var page = new PageItem();
        page.InitNew(true);
        layout.AddItem(page);
        var title = new SimpleTextItem { Text = "Паспорт", Bounds = new System.Drawing.RectangleF(20, 20, 100, 10) };
        page.AddItem(title);
        var stream = new IxsafenStream();
        layout.Save(stream);
        template.CopyFromStream(stream);
        template.ReportOptions.Script = File.ReadAllText(ApplicationOptions.PluginsPath + "ReportTemplate.txt");
        template.ReportOptions.References.Add("%PluginsPath%Reports.Plugin.Client.dll");
        template.Create();

        string errors;
        System.Type type = template.CreateReportType(out errors);
        Assert.True(errors == string.Empty, errors);
        Assert.NotNull(type);

        Row employee = (Row)part.FindChapter(GuidHelper.Sotrudnik).CreateObject();
        employee.Create();
        var manager = (IReportManager)ServiceManager.Instance.GetService(typeof(IReportManager));
        var report = (BaseReport)System.Activator.CreateInstance(type);
        report.Template = template;
        report.MainObject = employee;
        Dialogs.Run(() => manager.CreateReport(report));

        Assert.IsAssignableFrom<ReportDocument>(report.Document);
        Assert.NotNull(report.DocumentItem);
        Assert.Equal(template.Name, report.DocumentItem.ReportName);
        // previewed in a document window of the main window
        PreviewControl preview = ServiceManager.Instance.AllDocumentWindows.OfType<Calculation.Controls.CommonControls.AppWindow>()
            .Select(w => w.Child).OfType<PreviewControl>().LastOrDefault();
        Assert.NotNull(preview);
        Assert.Same(report.DocumentItem, preview.Document);
    }

    [Fact]
    public void ExistingTemplateIsChangedAndSaved()
    {
        Part part = fixture.OpenPart();
        ReportTemplate template = Assert.IsAssignableFrom<ReportTemplate>(part.FindChapter("ReportsTemplates").CreateObject());
        template.DocName = "Акт.drep";
        template.Create();

        template.ReportOptions.Script = "// changed";
        // as the template editor saves it (ReportEditorForm.SaveReport)
        DatabaseHelper.Connector.SaveRow(template);

        var saved = Assert.IsAssignableFrom<ReportTemplate>(part.FindChapter("ReportsTemplates").LoadObject(template.ObjectId));
        Assert.Equal("// changed", saved.ReportOptions.Script);
    }
    [Fact]
    public void StoredTemplateIsResavedAndCompiled()
    {
        Part part = fixture.OpenPart();
        ReportTemplate template = (ReportTemplate)part.FindChapter("ReportsTemplates").CreateObject();
        template.DocName = "Накладная.drep";
        template.ReportOptions.Script = File.ReadAllText(ApplicationOptions.PluginsPath + "ReportTemplate.txt");
        template.ReportOptions.References.Add("%PluginsPath%Reports.Plugin.Client.dll");
        template.Create();

        var stored = (ReportTemplate)part.FindChapter("ReportsTemplates").LoadObject(template.ObjectId);
        var manager = (IReportManager)ServiceManager.Instance.GetService(typeof(IReportManager));
        bool resaved = false;
        Dialogs.Run(() => resaved = manager.ResaveReport(stored));
        Assert.True(resaved);
        string errors;
        manager.CompileReport((ObjectBase)part.FindChapter("ReportsTemplates").LoadObject(template.ObjectId), out errors);
        Assert.True(errors == string.Empty, errors);
    }

    [Fact]
    public void TableLongerThanAPageMadeOnceGoesOnToMorePages()
    {
        Part part = fixture.OpenPart();
        ReportTemplate template = (ReportTemplate)part.FindChapter("ReportsTemplates").CreateObject();
        template.Name = "Ведомость";
        template.DocName = "Ведомость.drep";
        // the only page of the layout, made once, holding the data table
        var layout = new DocumentItem();
        var page = new PageItem { Count = 1 };
        page.InitNew(true);
        layout.AddItem(page);
        TableItem table = ComplectTests.Table();
        ((TableRowItem)table.Items[0]).Variant = true;
        page.AddItem(table);
        var stream = new IxsafenStream();
        layout.Save(stream);
        template.CopyFromStream(stream);
        template.ReportOptions.Script = ComplectTests.TableScript.Replace("t.AddRow(", "for (int i = 0; i < 200; i++) t.AddRow(");
        template.ReportOptions.References.Add("%PluginsPath%Reports.Plugin.Client.dll");
        template.Create();

        Row employee = (Row)part.FindChapter(GuidHelper.Sotrudnik).CreateObject();
        employee.Create();
        var report = (BaseReport)API.GetReport(template.Name);
        report.MainObject = employee;
        var manager = (IReportManager)ServiceManager.Instance.GetService(typeof(IReportManager));
        Dialogs.Run(() => manager.CreateReport(report));

        Assert.True(report.DocumentItem.Items.Count > 1);
    }
}
