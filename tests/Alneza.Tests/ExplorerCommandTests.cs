using System.Linq;
using System.Windows.Forms;
using Calculation;
using Calculation.Controls.Dialogs;
using Calculation.Database;
using Xunit;

/// <summary>
/// The content explorer's commands on elements and on the part's data: replacement, documents, resaving, scripts, export.
/// </summary>
public class ExplorerCommandTests : ExplorerTestBase
{
    public ExplorerCommandTests(ClientFixture fixture)
        : base(fixture)
    {
    }

    [Fact]
    public void ElementIsReplacedAndItsReplacementShown()
    {
        Row other = Add("Замена");
        Row row = Add("Заменяемый");
        AnswerLink(other);
        Run("MainContent_Replace");
        Assert.Equal(other.ProductId, ((ObjectBase)DatabaseHelper.Connector.LoadObject(row.Id, typeof(ObjectBase), true, row.Chapter)).ReplacedId);

        Run("MainContent_ReplaceView");
        Assert.Equal(other.ObjectId, Application.OpenForms.OfType<CardForm>().Last().CurrentObject.ObjectId);
        Application.OpenForms.OfType<CardForm>().Last().Close();
    }
}
