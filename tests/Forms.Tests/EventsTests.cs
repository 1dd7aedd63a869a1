using System.Text;
using Calculation.Controls;
using Calculation.Database;
using Calculation.Editors;
using Service;
using Xunit;

[Collection("forms")]
public class EventsTests
{
    private readonly FormsFixture fixture;

    public EventsTests(FormsFixture fixture)
    {
        this.fixture = fixture;
    }

    [Fact]
    public void UpdateEventsWritesTheChapterHandlerStubsIntoTheStoredFormFromTheTemplate()
    {
        ChapterElement orders = fixture.Orders();
        fixture.StoreForm(GuidHelper.Forms, "Test.Events", FormRuntimeTests.Design, null);
        orders.BeforeSave = "ZakazBeforeSave";

        FormEditor.UpdateEvents("Test.Events", orders, false);

        DataForm stored = FormManager.Instance.GetDataFormByName("Test.Events", true);
        string script = Encoding.Unicode.GetString(stored.ScriptBody);
        Assert.Contains("public void ZakazBeforeSave(ObjectBase row)", script);
        Assert.Contains("class", script);
        Assert.Equal(0, stored.UserId);
    }
}
