using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Calculation.Controls;
using Calculation.Controls.CardViews;
using Calculation.Controls.Dialogs;
using Calculation.Database;
using Calculation.Forms;
using DevExpress.XtraTreeList.Nodes;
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
    // card of the order: a value changed in the card, and an item made with "Создать связь" on "Изделия" in its "Состав",
    // are saved by the main window's "Правка -> Сохранить" (which follows the window entered): the order read again holds
    // the value and its link to the item.
    [Fact]
    public void OrderEditorSavesTheChangedOrder()
    {
        Part part = fixture.OpenPart();
        Row zakaz = (Row)part.FindChapter("Zakaz").CreateObject();
        zakaz["Nomer"] = "Р-1";
        zakaz["Name"] = "Заказ 1";
        zakaz.Create();

        Guid made = Guid.Empty;
        fixture.Form.Show();
        try
        {
            var content = (ContentForm)fixture.Form.GetApplication(typeof(ContentForm));
            content.SelectedChapter = part.FindChapter("Zakaz");
            content.ReloadGrid(zakaz.ObjectId);
            Dialogs.Run(() => content.Execute(fixture.Form.FindCommand("MainContent_Edit")));
            PEditorForm form = ServiceManager.Instance.AllDocumentWindows.OfType<PEditorForm>().Last();
            Assert.Equal("Редактор заказа: Заказ 1", form.Text);
            fixture.Form.dockManager.ActivePanel = form.DockPanel;
            PropertyGrid grid = Dialogs.All(form).OfType<PropertyGrid>().Single(g => g.SelectedObject is Row);
            TypeDescriptor.GetProperties(grid.SelectedObject)["Nomer"].SetValue(grid.SelectedObject, "Р-2");

            Card card = Dialogs.All(form).OfType<Card>().Single();
            card.ShowView(typeof(LinksCardView));
            var view = (LinksCardView)card.SelectedView;
            LinkGridTree tree = Dialogs.All(view).OfType<LinkGridTree>().Single();
            tree.FocusedNode = tree.Nodes.Cast<TreeListNode>().Single(n => (tree.GetDataRecordByNode(n) as LinkTemplate)?.ChildChapter.Type == "Izdelie");
            Dialogs.Answer<RowDialog>(DialogResult.OK, d => made = ((Row)d.CurrentRow).ObjectId);
            Dialogs.Run(() => view.Execute(view.Manager.FindCommand("Links_New")));

            Command save = fixture.Form.FindCommand("Save");
            Assert.True(save.Enabled);
            Dialogs.Run(() => fixture.Form.Execute(save));
            form.Close();
        }
        finally
        {
            fixture.Form.Hide();
        }

        Row saved = part.FindChapter("Zakaz").ReloadRows(null).Cast<Row>().Single(r => r.ObjectId == zakaz.ObjectId);
        Assert.Equal("Р-2", saved["Nomer"]);
        Assert.Equal(made, ((Link)Assert.Single(saved.OwnLinks.FindChapterLinks("Izdelie"))).ChildRowId);
        Assert.NotNull(Query.CreateNormal("SELECT * FROM Izdelie WHERE ObjectId = ?", made).LoadRows().First);
    }
}
