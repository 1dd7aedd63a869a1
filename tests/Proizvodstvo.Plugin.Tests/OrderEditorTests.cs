using System.Linq;
using Calculation.Database;
using Calculation.Editors;
using Proizvodstvo.Plugin.Editor;
using Xunit;

/// <summary>
/// The order editor (PRowEditor, PEditorForm) of the production client plugin in the running client, and the part's
/// coefficient its tree reads.
/// </summary>
[Collection("production client")]
public class OrderEditorTests
{
    private readonly ProductionClientFixture fixture;

    public OrderEditorTests(ProductionClientFixture fixture)
    {
        this.fixture = fixture;
    }

    // The coefficient the server plugin ships is loaded from the database with its name.
    [Fact]
    public void PartCoefficientIsFoundByName()
    {
        Part part = fixture.OpenPart();

        Assert.NotNull(part.Coefficients.FindByName("OneProductForAllIzdelia"));
        Assert.Equal(false, part.Coefficients["OneProductForAllIzdelia"]);
    }

    // "Изменить" on an order opens it in the order editor; a changed value is written by PEditor_Save.
    [Fact]
    public void OrderEditorSavesTheChangedOrder()
    {
        Part part = fixture.OpenPart();
        Row zakaz = (Row)part.FindChapter("Zakaz").CreateObject();
        zakaz["Nomer"] = "Р-1";
        zakaz.Create();

        EditorBase editor = EditorHelper.Instance.GetEditor(zakaz.GetType(), zakaz);
        Assert.IsType<PRowEditor>(editor);
        Dialogs.Run(() => editor.Edit(zakaz));
        // the window that opened last manages its commands
        PEditorForm form = (PEditorForm)fixture.Form.FindCommand("PEditor_Save").Manager;
        form.Row["Nomer"] = "Р-2";
        Dialogs.Run(() => fixture.Form.Execute(fixture.Form.FindCommand("PEditor_Save")));

        Row saved = part.FindChapter("Zakaz").ReloadRows(null).Cast<Row>().Single(r => r.ObjectId == zakaz.ObjectId);
        Assert.Equal("Р-2", saved["Nomer"]);
    }
}
