using System;
using System.IO;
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
/// The import from 1C into the production part, through the 1C plugin in its test mode (the answer of 1C is an
/// exchange file).
/// </summary>
[Collection("production client")]
public class C1ImportTests
{
    private readonly MainForm form;

    public C1ImportTests(ProductionClientFixture fixture)
    {
        fixture.OpenPart();
        form = fixture.Form;
        C1Plugin.Instance.Options.TestMode = true;
        C1Plugin.Instance.Options.ConnectType = C1ConnectType.None;
    }

    // A row of the chapter with the code, once the import running as a task has saved it.
    private static Row WaitFor(string chapter, string code)
    {
        DateTime deadline = DateTime.Now.AddSeconds(120);
        while (DateTime.Now < deadline)
        {
            Application.DoEvents();
            var row = Query.Create("SELECT * FROM " + chapter + " WHERE Code = ?", ObjectType.Object, code).LoadRows().FirstOrDefault() as Row;
            if (row != null)
                return Part.ActivePart.FindChapter(chapter).LoadObject(row.Id, true, ObjectType.Real) as Row;
            Thread.Sleep(200);
        }
        return null;
    }

    [Fact]
    public void ChapterDataFrom1CIsImportedIntoRows()
    {
        // the answer of 1C: an assembly of the semi-finished group with a part in it
        dynamic answer = new DObject();
        dynamic assembly = answer.AddChild();
        assembly.Code = "ПФ-101";
        assembly.Name = "Заготовка Б12 СБ Рама";
        assembly.GroupCode = "ПФ";
        dynamic part = assembly.AddChild();
        part.Code = "ПФ-102";
        part.Name = "Б5 Вал";
        part.GroupCode = "ПФ";
        part.Kolvo = 2;
        ((DObject)answer).Save(ApplicationOptions.DataPath + "test.dobj");

        Func<DObjectImportForm[]> windows = () => Dialogs.All(form).OfType<DObjectImportForm>().ToArray();
        var before = windows();
        Dialogs.Answer<GetChapterDataForm>(DialogResult.OK, f => ((Button)f.Controls.Find("bGet", true)[0]).PerformClick());
        Dialogs.Run(() => form.Execute(form.FindCommand("1C_Chapter")));
        DObjectImportForm window = null;
        DateTime deadline = DateTime.Now.AddSeconds(30);
        while (window == null && DateTime.Now < deadline)
        {
            Application.DoEvents();
            window = windows().Except(before).FirstOrDefault();
        }
        Dialogs.Run(() => window.Import(true));

        // the items are rows of Izdelie, the assembly holding the part (saved after it)
        Row partRow = WaitFor("Izdelie", "ПФ-102");
        Assert.Equal("Вал", partRow["Name"]);
        Row assemblyRow = WaitFor("Izdelie", "ПФ-101");
        Assert.Equal("Рама", assemblyRow["Name"]);
        Assert.Equal("Б12", assemblyRow["Description"]);
        Link link = (Link)Assert.Single(assemblyRow.OwnLinks);
        Assert.Equal(partRow.ObjectId, link.ChildRowId);
        Assert.Equal(2.0, Convert.ToDouble(link["Kolvo"]));
    }

    [Fact]
    public void FileFrom1CIsImportedByTheMethodNamedInIt()
    {
        dynamic package = new DObject();
        package.MethodName = "ImportFrom1C";
        dynamic part = package.AddChild();
        part.Code = "ПФ-201";
        part.Name = "Б7.01 Ось";
        part.GroupCode = "ПФ";
        string file = Path.Combine(ApplicationOptions.TempPath, "from1c.dobj");
        ((DObject)package).Save(file);

        Dialogs.AnswerFile(file);
        Dialogs.Run(() => form.Execute(form.FindCommand("1C_TestImport")));

        Row row = WaitFor("Izdelie", "ПФ-201");
        Assert.Equal("Ось", row["Name"]);
        Assert.Equal("Б7.01", row["Description"]);
    }
}
