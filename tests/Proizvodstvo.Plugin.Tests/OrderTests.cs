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
}
