using System.Linq;
using Calculation;
using Calculation.Controls;
using Calculation.Database;
using Calculation.Editors;
using Reports.Plugin.Server;
using Xunit;

/// <summary>
/// The reports plugins in the running client: loading, registration and the chapters of an open part.
/// </summary>
[Collection("reports")]
public class PluginTests
{
    private readonly ReportsFixture fixture;

    public PluginTests(ReportsFixture fixture)
    {
        this.fixture = fixture;
    }

    [Fact]
    public void PluginLoadsRegistersAndCreatesItsChaptersInAnOpenPart()
    {
        Assert.Contains(MainForm.Plugins, p => p is Reports.Plugins.ReportsPlugin);
        Assert.NotNull(fixture.Form.FindCommand("ReportPlugin"));
        Assert.NotNull(ServiceManager.Instance.GetService(typeof(Calculation.Database.IReportManager)));
        Assert.NotNull(ServiceManager.Instance.GetService(typeof(IReportBuilder)));
        Assert.Equal(typeof(ReportTemplate), DataTypes.GetType(9101));

        Part part = fixture.OpenPart();

        Assert.IsType<ReportsChapter>(part.FindChapter("Report"));
        Assert.IsType<ReportTemplateChapter>(part.FindChapter("ReportsTemplates"));
    }
}
