using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using C1.Plugin;
using Calculation;
using Calculation.Database;
using Calculation.Forms.Import;
using Calculation.Interfaces;
using Calculation.Service;
using Service;
using Xunit;

/// <summary>
/// The journal of imports (chapter ImportChanges): a package from 1C is kept as a row with the package on it.
/// </summary>
[Collection("c1")]
public class JournalTests
{
    private readonly MainForm form;

    public JournalTests(C1Fixture fixture)
    {
        form = fixture.LoggedIn();
        C1Plugin.Instance.Options.TestMode = true;
        C1Plugin.Instance.Options.ConnectType = C1ConnectType.None;
        if (DataSchema.Instance.ActivePart == null)
            AlnezaClient.OpenPart(SystemConsts.ProizvodstvoPart);
        if (Part.ActivePart.FindChapter(GuidHelper.ImportChanges) == null)
            AddJournal(Part.ActivePart);
    }

    // The journal chapter as the configurator makes it; the client then takes the row classes the server rebuilt.
    private static void AddJournal(Part part)
    {
        BaseChapter main = part.FindChapter("Main");
        ChapterElement chapter = new ChapterElement(main, "ImportChanges", "Журнал импорта");
        chapter.Connector = DatabaseHelper.Connector;
        chapter.InitNew();
        chapter.Part = part;
        chapter.ProductId = GuidHelper.ImportChanges;
        chapter.VersionId = Guid.NewGuid();
        chapter.ObjectId = chapter.VersionId;
        chapter.ChapterEditMode = EditMode.CheckOut;
        chapter.Properties.Add(new PropertyTemplate("Name", "Наименование") { Type = PropertyType.String });
        chapter.Properties.Add(new PropertyTemplate("ImportType", "Тип импорта") { Type = PropertyType.String });
        chapter.Properties.Add(new PropertyTemplate("Applyed", "Применен") { Type = PropertyType.Bool });
        main.Chapters.Add(chapter);
        chapter.Create();
        IDatabaseConnector connector = DatabaseHelper.Connector;
        connector.GetService<IConfigChanged>().ReloadConfig(part.Id);
        IGetAssembies assemblies = connector.GetService<IGetAssembies>();
        foreach (string name in assemblies.GetDataAssemblies())
            File.WriteAllBytes(ApplicationOptions.DataPath + name, assemblies.GetAssembly(name));
        DataTypes.LoadTypes();
    }

    [Fact]
    public void PackageFrom1CIsKeptAsAJournalRow()
    {
        dynamic answer = new DObject();
        dynamic material = answer.AddChild();
        material.Code = "А-7";
        material.Name = "Лист 2мм";
        ((DObject)answer).Save(ApplicationOptions.DataPath + "test.dobj");
        var before = TestModeTests.Windows();
        Dialogs.Answer<GetChapterDataForm>(DialogResult.OK, f => ((Button)f.Controls.Find("bGet", true)[0]).PerformClick());
        Dialogs.Run(() => form.Execute(form.FindCommand("1C_Chapter")));

        Row row = TestModeTests.ImportWindow(before).ImportRow;
        Assert.Equal("1C", row["ImportType"]);
        Assert.Equal("А-7 - Лист 2мм", row["Name"]);
        // the journal's editor opens the row with the package kept on it
        before = TestModeTests.Windows();
        Calculation.Editors.EditorHelper.Instance.GetEditor(row.GetType(), row).Edit(row);
        DObjectImportForm window = TestModeTests.Windows().Except(before).Single();
        Assert.Equal(row.Id, window.ImportRow.Id);
        Assert.Equal("А-7", window.Object.Childs.Single().GetValue("Code"));
    }

    [Fact]
    public void ImportWindowOpensAFileFrom1CAndKeepsItInTheJournal()
    {
        dynamic package = new DObject();
        dynamic assembly = package.AddChild();
        assembly.Code = "ПФ-010";
        assembly.Name = "Заготовка Б7 СБ Стойка";
        assembly.GroupCode = "ПФ";
        string file = Path.Combine(ApplicationOptions.TempPath, "package.dobj");
        ((DObject)package).Save(file);

        form.Execute(form.FindCommand("1C_ImportForm"));
        var window = (Calculation.Controls.IxsafenToolWindow)Dialogs.All(form).Last(c => c.GetType().Name == "C1ImportForm");
        Assert.Null(window.GetType().GetProperty("Object").GetValue(window));
        Dialogs.AnswerFile(file);
        // the hidden main window's buttons take no PerformClick: the click is raised as the button raises it
        Button open = (Button)window.Controls.Find("bOpen", true)[0];
        Dialogs.Run(() => typeof(Button).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(open, new object[] { EventArgs.Empty }));

        // the package is shown prepared and kept as a journal row
        DObject shown = (DObject)window.GetType().GetProperty("Object").GetValue(window);
        Assert.Equal("Стойка", shown.Childs.Single().GetValue("Name"));
        Row row = (Row)window.GetType().GetProperty("ImportRow").GetValue(window);
        Assert.Equal("1C", row["ImportType"]);
        Assert.Equal("Стойка", row["Name"]);
        Assert.True(row.Id > 0);
    }

    // A handler whose import breaks off with a message, as one does when a row is refused.
    private class FailingImport : Calculation.Database.Service.Import.DObjectImportBase
    {
        public override bool CanImport(Row row, DObject obj)
        {
            return Convert.ToString(obj.GetValue("FileType")) == "Сбой";
        }

        public override void Prepare(DObject obj)
        {
        }

        public override void Import(Calculation.Forms.Task task, Row row, DObject obj)
        {
            throw new NotifyException("Импорт прерван");
        }
    }

    [Fact]
    public void FailedImportLeavesItsJournalRowUnapplied()
    {
        dynamic package = new DObject();
        package.FileType = "Сбой";
        dynamic material = package.AddChild();
        material.Code = "А-8";
        material.Name = "Лист 3мм";
        Calculation.Database.Service.Import.DObjectHelper.Instance.AddEditor(typeof(FailingImport), new FailingImport());
        DObjectImportForm window = null;
        string message = null;
        Dialogs.AnswerMessage(DialogResult.OK, text => message = text);
        Dialogs.Run(() =>
        {
            window = DObjectImportForm.Execute((DObject)package, null, true);
            window.Import(false);
        });

        Assert.Contains("Импорт прерван", message);
        Row row = (Row)Part.ActivePart.FindChapter(GuidHelper.ImportChanges).LoadObject(window.ImportRow.ObjectId);
        Assert.False(Convert.ToBoolean(row["Applyed"]));
    }
}
