using Calculation.Controls;
using Calculation.Database;
using Calculation.HelperClasses;
using Reports.Plugin.Server;
using Xunit;

/// <summary>
/// Find and replace in the metadata reaches the scripts of the report templates through the plugin's service.
/// </summary>
[Collection("reports")]
public class FindInMetadataTests
{
    private readonly ReportsFixture fixture;

    public FindInMetadataTests(ReportsFixture fixture)
    {
        this.fixture = fixture;
    }

    [Fact]
    public void ReplaceAllInMetadataChangesAndSavesTheTemplateScript()
    {
        Part part = fixture.OpenPart();
        ReportTemplate template = (ReportTemplate)part.FindChapter("ReportsTemplates").CreateObject();
        template.DocName = "Ведомость.drep";
        template.ReportOptions.Script = "// ВедомостьСтарая";
        template.Create();

        // as the find window of the metadata (Найти в формах) runs it
        var manager = new IxsafenFindReplaceManager(new FindInMetadataHelper()) { FindWhat = "ВедомостьСтарая", ReplaceWith = "ВедомостьНовая", MatchCase = true };
        Dialogs.Run(() => manager.ReplaceAll());

        var saved = (ReportTemplate)part.FindChapter("ReportsTemplates").LoadObject(template.ObjectId);
        Assert.Equal("// ВедомостьНовая", saved.ReportOptions.Script);
    }

    [Fact]
    public void ReplaceAllOfAWholeWordLeavesLongerWordsAlone()
    {
        Part part = fixture.OpenPart();
        ReportTemplate template = (ReportTemplate)part.FindChapter("ReportsTemplates").CreateObject();
        template.DocName = "Остатки.drep";
        template.ReportOptions.Script = "var Остатки = ОстаткиСклада;";
        template.Create();

        var manager = new IxsafenFindReplaceManager(new FindInMetadataHelper()) { FindWhat = "Остатки", ReplaceWith = "Итоги", MatchCase = true, MatchWholeWord = true };
        Dialogs.Run(() => manager.ReplaceAll());

        var saved = (ReportTemplate)part.FindChapter("ReportsTemplates").LoadObject(template.ObjectId);
        Assert.Equal("var Итоги = ОстаткиСклада;", saved.ReportOptions.Script);
    }
}
