using System.Linq;
using Calculation.Database;
using Proizvodstvo.Plugin.Client;
using Service;
using Xunit;

/// <summary>
/// The schedule calculation's loading of the active orders (Sheduler.GetZakazs, which PShedule runs first), in the
/// running client.
/// </summary>
[Collection("production client")]
public class SheduleTests
{
    private readonly ProductionClientFixture fixture;

    public SheduleTests(ProductionClientFixture fixture)
    {
        this.fixture = fixture;
    }

    // A row of the chapter with its values, under parent (the order its contents belong to).
    private static Row Create(string chapter, Row parent, params object[] values)
    {
        Row row = (Row)DataSchema.Instance.ActivePart.FindChapter(chapter).CreateObject();
        if (parent != null)
            row.ParentObjId = parent.Id;
        for (int i = 0; i < values.Length; i += 2)
            row[(string)values[i]] = values[i + 1];
        row.Create();
        return row;
    }

    private static void Link(Row parent, Row child)
    {
        DatabaseHelper.Connector.SaveLink(parent.AddLink(child));
    }

    // Its loaders read the order's contents through link queries on the linked objects (Objects.ParentObjId IN ...),
    // and the links come with their chapters, under which the cache files them.
    [Fact]
    public void LoadingTheActiveOrdersReadsTheLinksOfTheirContents()
    {
        fixture.OpenPart();
        Row rabMesto = Create("RabMesto", null, "Name", "Станок 1");
        Row zakaz = Create("Zakaz", null, "Nomer", "З-100", "Name", "Заказ на расчет", "Active", true);
        Row product = Create("Product", zakaz, "Name", "Рама");
        Row izdelie = Create("Izdelie", zakaz, "Code", "И-100", "Kolvo", 2);
        Row partia = Create("IzdPartia", zakaz, "Izdelie", izdelie, "Kolvo", 2);
        Row oper = Create("Oper", zakaz, "Name", "Токарная", "Zakaz", zakaz, "Izdelie", izdelie, "IzdPartia", partia, "Kolvo", 2, "UseOper", true);
        Row norma = Create("RabMestoNorma", zakaz, "RabMesto", rabMesto, "TSh", 30.0, "UseNorma", true);
        Link(zakaz, product);
        Link(product, izdelie);
        Link(izdelie, partia);
        Link(partia, oper);
        Link(oper, norma);

        ShedulerData data = Sheduler.GetZakazs1(true, true, IxsafenDateTime.MinDataBaseValue, IxsafenDateTime.MaxTime);

        Assert.Contains(data.Zakazs, z => ((Row)((dynamic)z).Row).ObjectId == zakaz.ObjectId);
        foreach (Row[] pair in new[] { new[] { product, izdelie }, new[] { partia, oper }, new[] { oper, norma } })
        {
            LinkList links = data.DBCache.GetLinks(pair[0].Id, pair[0].ChapterElement.ProductId);
            Assert.Equal(pair[1].ObjectId, ((Link)Assert.Single(links)).ChildRowId);
        }
    }
}
