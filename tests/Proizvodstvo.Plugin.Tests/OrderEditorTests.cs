using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Calculation.Controls;
using Calculation.Database;
using Calculation.Forms;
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

    // "Редактировать" on an order in the explorer opens it in the order editor, titled by the order's caption, beside the
    // card of the order: a value changed in the card is saved by the main window's "Правка -> Сохранить" (which follows the
    // window entered) and the order read again holds it.
    [Fact]
    public void OrderEditorSavesTheChangedOrder()
    {
        Part part = fixture.OpenPart();
        Row zakaz = (Row)part.FindChapter("Zakaz").CreateObject();
        zakaz["Nomer"] = "Р-1";
        zakaz["Name"] = "Заказ 1";
        zakaz.Create();

        var content = (ContentForm)fixture.Form.GetApplication(typeof(ContentForm));
        content.SelectedChapter = part.FindChapter("Zakaz");
        content.ReloadGrid(zakaz.ObjectId);
        Dialogs.Run(() => content.Execute(fixture.Form.FindCommand("MainContent_Edit")));
        PEditorForm form = ServiceManager.Instance.AllDocumentWindows.OfType<PEditorForm>().Last();
        Assert.Equal("Редактор заказа: Заказ 1", form.Text);
        PropertyGrid grid = Dialogs.All(form).OfType<PropertyGrid>().Single(g => g.SelectedObject is Row);
        TypeDescriptor.GetProperties(grid.SelectedObject)["Nomer"].SetValue(grid.SelectedObject, "Р-2");

        Command save = fixture.Form.FindCommand("Save");
        fixture.Form.dockManager.ActivePanel = form.DockPanel;
        Assert.True(save.Enabled);
        Dialogs.Run(() => fixture.Form.Execute(save));
        form.Close();

        Row saved = part.FindChapter("Zakaz").ReloadRows(null).Cast<Row>().Single(r => r.ObjectId == zakaz.ObjectId);
        Assert.Equal("Р-2", saved["Nomer"]);
    }
}
