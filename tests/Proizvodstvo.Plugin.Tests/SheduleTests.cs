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
    internal static Row Create(string chapter, Row parent, params object[] values)
    {
        Row row = (Row)DataSchema.Instance.ActivePart.FindChapter(chapter).CreateObject();
        if (parent != null)
            row.ParentObjId = parent.Id;
        for (int i = 0; i < values.Length; i += 2)
            row[(string)values[i]] = values[i + 1];
        row.Create();
        return row;
    }

    internal static void Link(Row parent, Row child)
    {
        DatabaseHelper.Connector.SaveLink(parent.AddLink(child));
    }

    // An active order of the first priority with one item, its batch and one operation (a copy of the item's, as forming
    // the order makes it) with its norm on a work place that works one shift (CalculationTests.Shift): order, product,
    // item, batch, operation, norm, work place. The product names the item (its main item) unless mainItem is false.
    internal static Row[] Order(string nomer, bool mainItem = true)
    {
        Row rabMesto = Create("RabMesto", null, "Name", "Станок " + nomer, "Active", true, "CanPlan", true, "WorkCoef", 1.0, "Calendar", CalculationTests.Shift());
        Row zakaz = Create("Zakaz", null, "Nomer", nomer, "Name", "Заказ на расчет", "Active", true, "Prioretet", ProizvodstvoHandler.GetRealPrioretet(0));
        Row product = Create("Product", zakaz, "Name", "Рама");
        Row izdelie = Create("Izdelie", zakaz, "Code", "И-" + nomer, "Kolvo", 2);
        Row partia = Create("IzdPartia", zakaz, "Izdelie", izdelie, "Kolvo", 2);
        Row tech = Create("Oper", zakaz, "Name", "Токарная", "Izdelie", izdelie);
        Row oper = Create("Oper", zakaz, "Name", "Токарная", "Zakaz", zakaz, "Izdelie", izdelie, "IzdPartia", partia, "Kolvo", 2, "UseOper", true, "ParentOper", tech);
        Row norma = Create("RabMestoNorma", zakaz, "RabMesto", rabMesto, "TSh", 30.0, "UseNorma", true);
        Link(izdelie, tech);
        Link(zakaz, product);
        if (mainItem)
            Link(product, izdelie);
        Link(izdelie, partia);
        Link(partia, oper);
        Link(oper, norma);
        return new[] { zakaz, product, izdelie, partia, oper, norma, rabMesto };
    }

    // Its loaders read the order's contents through link queries on the linked objects (Objects.ParentObjId IN ...),
    // and the links come with their chapters, under which the cache files them.
    [Fact]
    public void LoadingTheActiveOrdersReadsTheLinksOfTheirContents()
    {
        fixture.OpenPart();
        Row[] rows = Order("З-100");
        Row zakaz = rows[0], product = rows[1], izdelie = rows[2], partia = rows[3], oper = rows[4], norma = rows[5];

        ShedulerData data = Sheduler.GetZakazs1(true, true, IxsafenDateTime.MinDataBaseValue, IxsafenDateTime.MaxTime);

        Assert.Contains(data.Zakazs, z => ((Row)((dynamic)z).Row).ObjectId == zakaz.ObjectId);
        foreach (Row[] pair in new[] { new[] { product, izdelie }, new[] { partia, oper }, new[] { oper, norma } })
        {
            LinkList links = data.DBCache.GetLinks(pair[0].Id, pair[0].ChapterElement.ProductId);
            Assert.Equal(pair[1].ObjectId, ((Link)Assert.Single(links)).ChildRowId);
        }
    }

    // The link query brings the links' child rows with it (Query.LoadChilds), across the remoting trip.
    [Fact]
    public void LinkQueryBringsTheChildRows()
    {
        fixture.OpenPart();
        Row[] rows = Order("З-150");
        Query q = Query.Create("SELECT * FROM IzdPartia.Oper WHERE Objects.ParentObjId = ?", rows[0].Id);
        q.LoadParents = false;

        LinkList links = DatabaseHelper.Connector.LoadLinks(q, IxsafenDateTime.MaxTime);

        Assert.Equal(rows[4].ObjectId, ((BaseLink)Assert.Single(links)).ChildRow.ObjectId);
    }
}
