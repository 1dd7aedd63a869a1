using System.Linq;
using System.Windows.Forms;
using Calculation;
using Calculation.Controls;
using Calculation.Controls.Dialogs;
using Calculation.Database;
using Calculation.Forms;
using QuadeDor;
using Reports.Plugin.Server;
using Xunit;

/// <summary>
/// The plugin's command "Создать отчет..." run on the row selected in the content explorer.
/// </summary>
[Collection("reports")]
public class CreateReportCommandTests
{
    private readonly ReportsFixture fixture;

    public CreateReportCommandTests(ReportsFixture fixture)
    {
        this.fixture = fixture;
    }

    [Fact]
    public void ReportOfTheTemplateChosenIsCreatedForTheSelectedRowPreviewedAndSaved()
    {
        Part part = fixture.OpenPart();
        ReportTemplate template = fixture.CreateTemplate("Карточка сотрудника", ComplectTests.TableScript, ComplectTests.Table());
        ContentForm content = fixture.Explorer();
        Row employee = (Row)part.FindChapter(Service.GuidHelper.Sotrudnik).CreateObject();
        employee.Create();
        // the row selected in the explorer, the explorer's tab the active document
        content.ReloadGrid(employee.ObjectId);
        ServiceManager.Instance.ActivateDocument(content);
        Command command = fixture.Form.FindCommand("ReportPlugin.CreateReport");
        fixture.Form.UpdateStatus();
        Assert.True(command.Enabled);

        int saved = part.FindChapter("Report").ReloadRows(null).Count;
        Dialogs.Answer<SelectionDialog>(DialogResult.OK, d =>
        {
            ListBox list = Dialogs.All(d).OfType<ListBox>().Single();
            list.SelectedItem = list.Items.Cast<ObjectBase>().Single(o => o.ObjectId == template.ObjectId);
        });
        Dialogs.Run(() => fixture.Form.Execute(command));

        PreviewControl preview = ServiceManager.Instance.AllDocumentWindows.OfType<Calculation.Controls.CommonControls.AppWindow>()
            .Select(w => w.Child).OfType<PreviewControl>().LastOrDefault();
        Assert.Equal(template.Name, preview?.Document.ReportName);
        Assert.Equal(saved + 1, part.FindChapter("Report").ReloadRows(null).Count);
    }
}
