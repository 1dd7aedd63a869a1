using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using C1.Plugin;
using Calculation;
using Calculation.Database;
using Calculation.Forms.Import;
using Calculation.Service;
using Service;
using Xunit;

/// <summary>
/// The exchange with 1C in test mode: the answer of 1C is the exchange file test.dobj in the data folder.
/// </summary>
[Collection("c1")]
public class TestModeTests
{
    private readonly MainForm form;

    public TestModeTests(C1Fixture fixture)
    {
        form = fixture.LoggedIn();
        C1Plugin.Instance.Options.TestMode = true;
        C1Plugin.Instance.Options.ConnectType = C1ConnectType.None;
        if (DataSchema.Instance.ActivePart == null)
            AlnezaClient.OpenPart(SystemConsts.ProizvodstvoPart);
    }

    // The answer of 1C: an assembly of the semi-finished group with a part in it.
    private static void WriteAnswer()
    {
        dynamic answer = new DObject();
        dynamic assembly = answer.AddChild();
        assembly.Code = "ПФ-001";
        assembly.Name = "Заготовка А12 СБ Рама";
        assembly.GroupCode = "ПФ";
        dynamic part = assembly.AddChild();
        part.Code = "ПФ-002";
        part.Name = "К5 Вал";
        part.GroupCode = "ПФ";
        part.Kolvo = 2;
        ((DObject)answer).Save(ApplicationOptions.DataPath + "test.dobj");
    }

    internal static DObjectImportForm[] Windows()
    {
        return Dialogs.All(Calculation.Controls.ServiceManager.Instance.MainForm).OfType<DObjectImportForm>().ToArray();
    }

    // The import window the finished task opens, once the client's queue has run it.
    internal static DObjectImportForm ImportWindow(DObjectImportForm[] before)
    {
        DateTime deadline = DateTime.Now.AddSeconds(30);
        while (DateTime.Now < deadline)
        {
            Application.DoEvents();
            var window = Windows().Except(before).FirstOrDefault();
            if (window != null)
                return window;
            Thread.Sleep(50);
        }
        throw new TimeoutException("no import window");
    }

    private static void AssertPrepared(DObject answer)
    {
        DObject assembly = answer.Childs.Single();
        Assert.Equal("Рама", assembly.GetValue("Name"));
        Assert.Equal("А12", assembly.GetValue("Description"));
        Assert.Equal("Sb", assembly.GetValue("ObjectType"));
        DObject part = assembly.Childs.Single();
        Assert.Equal("Вал", part.GetValue("Name"));
        Assert.Equal("К5", part.GetValue("Description"));
        Assert.Equal("1C", answer.GetValue("FileType"));
    }

    // Semi-finished names that are the hose alone, or end in the part mark, are taken whole.
    [Fact]
    public void NamesThatEndInTheirMarkArePrepared()
    {
        dynamic answer = new DObject();
        dynamic hose = answer.AddChild();
        hose.Name = "Рукав";
        hose.GroupCode = "ПФ";
        dynamic part = answer.AddChild();
        part.Name = "К5(Д)";
        part.GroupCode = "ПФ";

        new C1ImportHelper().Prepare(answer);

        Assert.Equal("Рукав", hose.Name);
        Assert.Equal("", hose.Description);
        Assert.Equal("К5(Д)", part.Name);
        Assert.Equal("", part.Description);
    }

    [Fact]
    public void ChapterDataFromExchangeFileIsShownForImport()
    {
        WriteAnswer();
        form.AfterOpenProject();
        var before = Windows();
        Dialogs.Answer<GetChapterDataForm>(DialogResult.OK, f => ((Button)f.Controls.Find("bGet", true)[0]).PerformClick());
        Dialogs.Run(() => form.Execute(form.FindCommand("1C_Chapter")));

        DObjectImportForm window = ImportWindow(before);
        AssertPrepared(window.Object);
        // what was asked of 1C, also kept in its log under the method's name
        Assert.Equal("Материалы", DObject.Load(ApplicationOptions.DataPath + "to1c.dobj").GetValue("Chapter"));
        Assert.Single(System.IO.Directory.GetFiles(ApplicationOptions.DataPath + "1CLog", "to1c.GetChapter_*.dobj"));

        form.Execute(form.FindCommand("1CDisconnect"));
    }

    [Fact]
    public void OrderDataFromExchangeFileIsShownForImport()
    {
        WriteAnswer();
        var before = Windows();
        Dialogs.Answer<GetObjectsDataForm>(DialogResult.OK, f =>
        {
            f.Code = "З-17";
            f.Zakaz = true;
            ((Button)f.Controls.Find("bGet", true)[0]).PerformClick();
        });
        Dialogs.Run(() => new GetObjectsDataForm().ShowDialog());

        AssertPrepared(ImportWindow(before).Object);
        DObject request = DObject.Load(ApplicationOptions.DataPath + "to1c.dobj");
        Assert.Equal("З-17", request.Childs.Single().GetValue("Code"));
        Assert.Single(System.IO.Directory.GetFiles(ApplicationOptions.DataPath + "1CLog", "to1c.NormiZakaz_*.dobj"));
    }

    // An answer of 1C that cannot be read: the user is told so, and no import window opens.
    [Fact]
    public void UnreadableAnswerToOrderDataIsReported()
    {
        System.IO.File.WriteAllText(ApplicationOptions.DataPath + "test.dobj", "not a package");
        try
        {
            var before = Windows();
            string error = null;
            Dialogs.Answer<GetObjectsDataForm>(DialogResult.OK, f =>
            {
                f.Code = "З-18";
                f.Zakaz = true;
                ((Button)f.Controls.Find("bGet", true)[0]).PerformClick();
            });
            Dialogs.Answer<Calculation.Dialogs.CommonErrorDialog>(DialogResult.OK, d => error = Dialogs.All(d).OfType<TextBox>().First().Text);
            Dialogs.Run(() => new GetObjectsDataForm().ShowDialog());

            Assert.Contains("Задача `Обновление данных по составу` завершена с ошибкой", error);
            Assert.Empty(Windows().Except(before));
        }
        finally
        {
            System.IO.File.Delete(ApplicationOptions.DataPath + "test.dobj");
        }
    }

    [Fact]
    public void PriceRefreshForChosenDatesFindsNoConnectionTo1C()
    {
        Dialogs.Answer<C1SelectDateDialog>(DialogResult.OK, f =>
        {
            f.DateTimePicker.Value = new DateTime(2026, 1, 1);
            ((Button)f.Controls.Find("bRefresh", true)[0]).PerformClick();
            Assert.Empty(((ListBox)f.Controls.Find("eventsControl1", true)[0].Controls[0]).Items);
        });
        Dialogs.Run(() => form.Execute(form.FindCommand("1C_Refresh")));
        Assert.False(C1Plugin.Instance.GetC1Connector().Connected);
    }
}
