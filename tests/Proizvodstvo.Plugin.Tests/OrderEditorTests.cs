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
            PEditorForm form = OpenEditor(part, zakaz);
            Assert.Equal("Редактор заказа: Заказ 1", form.Text);
            PropertyGrid grid = Dialogs.All(form).OfType<PropertyGrid>().Single(g => g.SelectedObject is Row);
            TypeDescriptor.GetProperties(grid.SelectedObject)["Nomer"].SetValue(grid.SelectedObject, "Р-2");

            made = ((Row)MadeInComposition(Dialogs.All(form).OfType<Card>().Single(), "Izdelie").ChildRow).ObjectId;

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

    // "Свойства объекта" on a product just made in the editor's "Состав" opens the card of that new row itself, before
    // saving: an item made in the card's own "Состав" is saved with the order by the editor's "Сохранить".
    [Fact]
    public void CardOfARowMadeInTheEditorOpensBeforeSaving()
    {
        Part part = fixture.OpenPart();
        Row zakaz = SheduleTests.Create("Zakaz", null, "Nomer", "Р-3", "Name", "Заказ 3");

        fixture.Form.Show();
        try
        {
            PEditorForm form = OpenEditor(part, zakaz);
            Card card = Dialogs.All(form).OfType<Card>().Single();
            Row product = (Row)MadeInComposition(card, "Izdelie").ChildRow;
            var view = (LinksCardView)card.SelectedView;
            Dialogs.Run(() => view.Execute(view.Manager.FindCommand("LinkOpenCard")));
            CardForm productCard = Application.OpenForms.OfType<CardForm>().Last();
            Assert.Same(product, productCard.CurrentObject);
            Link item = MadeInComposition(productCard.Card, "Izdelie");
            productCard.Close();

            Dialogs.Run(() => fixture.Form.Execute(fixture.Form.FindCommand("Save")));
            form.Close();

            Row saved = (Row)Query.CreateNormal("SELECT * FROM Izdelie WHERE ObjectId = ?", product.ObjectId).LoadRows().First;
            Assert.Equal(item.ChildRowId, ((Link)Assert.Single(saved.OwnLinks.FindChapterLinks("Izdelie"))).ChildRowId);
        }
        finally
        {
            fixture.Form.Hide();
            // the order goes, as the unlicensed server keeps ten at most
            zakaz.Delete();
        }
    }

    // The order opened by "Редактировать" of the explorer's "Заказы" in the order editor, its window entered.
    private PEditorForm OpenEditor(Part part, Row zakaz)
    {
        var content = (ContentForm)fixture.Form.GetApplication(typeof(ContentForm));
        content.SelectedChapter = part.FindChapter("Zakaz");
        content.ReloadGrid(zakaz.ObjectId);
        Dialogs.Run(() => content.Execute(fixture.Form.FindCommand("MainContent_Edit")));
        PEditorForm form = ServiceManager.Instance.AllDocumentWindows.OfType<PEditorForm>().Last();
        fixture.Form.dockManager.ActivePanel = form.DockPanel;
        return form;
    }

    // The link that "Создать связь" makes under the chapter's template in the "Состав" tab of the card, left selected.
    private static Link MadeInComposition(Card card, string chapter)
    {
        card.ShowView(typeof(LinksCardView));
        var view = (LinksCardView)card.SelectedView;
        LinkGridTree tree = Dialogs.All(view).OfType<LinkGridTree>().Single();
        tree.FocusedNode = tree.Nodes.Cast<TreeListNode>().Single(n => (tree.GetDataRecordByNode(n) as LinkTemplate)?.ChildChapter.Type == chapter);
        Row made = null;
        Dialogs.Answer<RowDialog>(DialogResult.OK, d => made = (Row)d.CurrentRow);
        Dialogs.Run(() => view.Execute(view.Manager.FindCommand("Links_New")));
        tree.SelectedLink = ((Row)view.Objects[0]).OwnLinks.FindChapterLinks(chapter).Cast<Link>().Single(l => l.ChildRow == made);
        return tree.SelectedLink;
    }
}
