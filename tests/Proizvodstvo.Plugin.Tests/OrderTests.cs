using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Database;
using Xunit;

/// <summary>
/// Orders in the running client: formed by "Сформировать заказы" (PCreateZakazs, its dialog ConfigureZakazForm and the
/// background task PrTask).
/// </summary>
[Collection("production client")]
public class OrderTests
{
    private readonly ProductionClientFixture fixture;

    public OrderTests(ProductionClientFixture fixture)
    {
        this.fixture = fixture;
    }

    private static Row Zakaz(Part part, string name)
    {
        Row zakaz = (Row)part.FindChapter("Zakaz").CreateObject();
        zakaz["Nomer"] = name;
        zakaz["Name"] = name;
        zakaz.Create();
        return zakaz;
    }

    // The order checked in the dialog is formed on the background task and saved; the task records it in the journal of
    // events (SystemEvent_Ok) with the order as the event's document.
    [Fact]
    public void CreateZakazsFormsTheCheckedOrder()
    {
        Part part = fixture.OpenPart();
        Row zakaz = Zakaz(part, "Заказ на формирование");
        Row izdelie = (Row)part.FindChapter("Izdelie").CreateObject();
        izdelie["Kolvo"] = 3;
        zakaz.AddChildRow(izdelie);
        izdelie.Create();

        Row formed = fixture.FormOrder(part, zakaz);

        Assert.NotNull(formed);
    }

    // The dialog lists the orders by their captions, and its row (the check boxes' values) takes input.
    [Fact]
    public void CreateZakazsDialogNamesTheOrdersAndTakesInput()
    {
        Part part = fixture.OpenPart();
        Row zakaz = Zakaz(part, "Заказ в списке");
        string shown = null;
        bool editable = false;
        Dialogs.Answer<FormDialog>(DialogResult.Cancel, d =>
        {
            CheckedListBox list = Dialogs.All(d).OfType<CheckedListBox>().Single();
            shown = list.GetItemText(list.Items.Cast<ObjectBase>().Single(o => o.ObjectId == zakaz.ObjectId));
            editable = d.Row.CanManualEdit();
        });
        Dialogs.Run(() => fixture.Form.Execute(fixture.Form.FindCommand("PCreateZakazs")));
        Assert.Equal("Заказ в списке", shown);
        Assert.True(editable);
    }
}
