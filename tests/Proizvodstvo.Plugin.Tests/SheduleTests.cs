using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Calculation;
using Calculation.Controls;
using Calculation.Database;
using Proizvodstvo.Plugin.Client;
using Service;
using Xunit;

/// <summary>
/// The schedule: its calculation (PShedule) and the scheduler window it opens, in the running client.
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

    private static ShedullerGraphicForm WaitForm()
    {
        DateTime deadline = DateTime.Now.AddSeconds(120);
        ShedullerGraphicForm form = null;
        while (form == null && DateTime.Now < deadline)
        {
            Application.DoEvents();
            Thread.Sleep(100);
            form = Application.OpenForms.OfType<ShedullerGraphicForm>().LastOrDefault();
        }
        Assert.NotNull(form);
        return form;
    }

    [Fact]
    public void SheduleCalculationPlacesTheOperationOnItsWorkPlaceAndTheWindowSavesIt()
    {
        fixture.OpenPart();
        Row calendar = Create("WorkCalendar", null, "Name", "Календарь цеха");
        Row rabMesto = Create("RabMesto", null, "Name", "Станок 1", "Calendar", calendar, "CanPlan", true, "Active", true);
        Row zakaz = Create("Zakaz", null, "Nomer", "З-100", "Name", "Заказ на расчет", "Active", true);
        Row product = Create("Product", zakaz, "Name", "Рама");
        Row izdelie = Create("Izdelie", zakaz, "Code", "И-100", "Kolvo", 2);
        Row partia = Create("IzdPartia", zakaz, "Izdelie", izdelie, "Kolvo", 2);
        Row oper = Create("Oper", zakaz, "Name", "Токарная", "Zakaz", zakaz, "Izdelie", izdelie, "IzdPartia", partia,
            "Kolvo", 2, "UseOper", true, "NomerOper", 10);
        Row norma = Create("RabMestoNorma", zakaz, "RabMesto", rabMesto, "TSh", 30.0, "UseNorma", true);
        Link(zakaz, product);
        Link(product, izdelie);
        Link(izdelie, partia);
        Link(partia, oper);
        Link(oper, norma);

        Dialogs.Answer<SheduleMasterDialog>(DialogResult.OK);
        Dialogs.Run(() => fixture.Form.Execute(fixture.Form.FindCommand("PShedule")));
        ShedullerGraphicForm form = WaitForm();

        POper placed = ProizvodstvoHandler.Instance.GetActiveData(false).Zakazs.Single().Opers.Single();
        dynamic time = Assert.Single(placed.OperTimes);
        Assert.Equal(rabMesto.ObjectId, ((Row)time.RabMesto).ObjectId);
        Assert.True((DateTime)time.TimeEnd > (DateTime)time.TimeStart);

        form.Execute(fixture.Form.FindCommand("Save"));
        Row saved = (Row)Query.Create("SELECT * FROM OperTime WHERE Oper = ?", ObjectType.Object, oper.ObjectId).LoadRows().Cast<Row>().Single();
        Assert.Equal((DateTime)time.TimeStart, (DateTime)saved["TimeStart"]);
    }
}
