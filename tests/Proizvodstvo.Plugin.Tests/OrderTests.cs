using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Calculation.Controls;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Database;
using Calculation.Forms;
using Proizvodstvo.Plugin.Editor;
using Xunit;

/// <summary>
/// Orders in the running client: formed by "Сформировать заказы" (PCreateZakazs, its dialog ConfigureZakazForm and the
/// background task PrTask), opened in the order editor and saved there.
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

    [Fact]
    public void CreateZakazsMakesTheBatchesOfTheCheckedOrder()
    {
        Part part = fixture.OpenPart();
        Row zakaz = Zakaz(part, "Заказ на формирование");
        Row izdelie = (Row)part.FindChapter("Izdelie").CreateObject();
        izdelie["Kolvo"] = 3;
        zakaz.AddChildRow(izdelie);
        izdelie.Create();
        Row oper = (Row)part.FindChapter("Oper").CreateObject();
        oper["Name"] = "Резка";
        izdelie.AddChildRow(oper);
        oper.Create();

        Dialogs.Answer<FormDialog>(DialogResult.OK, d =>
        {
            CheckedListBox list = Dialogs.All(d).OfType<CheckedListBox>().Single();
            list.SetItemChecked(list.Items.IndexOf(list.Items.Cast<ObjectBase>().Single(o => o.ObjectId == zakaz.ObjectId)), true);
        });
        Row partia = null;
        Dialogs.Run(() =>
        {
            fixture.Form.Execute(fixture.Form.FindCommand("PCreateZakazs"));
            for (int i = 0; i < 300 && partia == null; i++, Thread.Sleep(100))
            {
                Application.DoEvents();
                Row saved = (Row)part.FindChapter("Izdelie").LoadObject(izdelie.ObjectId, true, ObjectType.Real);
                partia = saved.ChildRows.Cast<Row>().FirstOrDefault(r => r.ChapterElement.Type == "IzdPartia");
            }
        });

        Assert.NotNull(partia);
        Assert.Equal(3, Convert.ToInt32(partia["Kolvo"]));
        Row copy = (Row)Assert.Single(partia.ChildRows.Cast<Row>(), r => r.ChapterElement.Type == "Oper");
        Assert.Equal("Резка", copy["Name"]);
    }

    [Fact]
    public void OrderOpensInTheOrderEditorAndItsChangeIsSaved()
    {
        Part part = fixture.OpenPart();
        Row zakaz = Zakaz(part, "Заказ в редакторе");
        var content = (ContentForm)fixture.Form.GetApplication(typeof(ContentForm));
        content.SelectedChapter = part.FindChapter("Zakaz");
        content.ReloadGrid(zakaz.ObjectId);

        Dialogs.Run(() => content.Execute(fixture.Form.FindCommand("MainContent_Edit")));
        PEditorForm editor = ServiceManager.Instance.AllDocumentWindows.OfType<PEditorForm>().Single(e => e.Row.ObjectId == zakaz.ObjectId);
        editor.Row["Name"] = "Заказ изменен";
        Dialogs.Run(() => fixture.Form.Execute(fixture.Form.FindCommand("PEditor_Save")));

        Assert.Equal("Заказ изменен", ((Row)part.FindChapter("Zakaz").LoadObject(zakaz.ObjectId, true, ObjectType.Real))["Name"]);
    }
}
