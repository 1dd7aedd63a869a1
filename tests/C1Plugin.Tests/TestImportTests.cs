using System.IO;
using System.Windows.Forms;
using C1.Plugin;
using Calculation;
using Calculation.Database;
using Calculation.Database.Interfaces;
using Calculation.Service;
using Service;
using Xunit;

/// <summary>
/// Import of a file 1C made, as if 1C had called the client with it.
/// </summary>
[Collection("c1")]
public class TestImportTests
{
    private readonly MainForm form;

    public TestImportTests(C1Fixture fixture)
    {
        form = fixture.LoggedIn();
        C1Plugin.Instance.Options.TestMode = true;
        if (DataSchema.Instance.ActivePart == null)
            AlnezaClient.OpenPart(SystemConsts.ProizvodstvoPart);
    }

    [Fact]
    public void FileFrom1CGoesToTheMethodNamedInIt()
    {
        DObject received = null;
        var connector = (IERPConnector)ServiceProvider.GetService(typeof(IERPConnector));
        connector.AddMethod("Prices", obj => { received = obj; return new DObject(); });
        dynamic data = new DObject();
        data.MethodName = "Prices";
        data.AddChild().Code = "А-5";
        string file = Path.Combine(ApplicationOptions.TempPath, "from1c.dobj");
        ((DObject)data).Save(file);

        Assert.True(form.FindCommand("1C_TestImport").Enabled);
        Dialogs.AnswerFile(file);
        Dialogs.Run(() => form.Execute(form.FindCommand("1C_TestImport")));

        Assert.Equal("1C", received.GetValue("FileType"));
        Assert.Equal("А-5", received.Childs[0].GetValue("Code"));
        Assert.Equal("Prices", DObject.Load(ApplicationOptions.DataPath + "importfrom1cfile.dobj").GetValue("MethodName"));
    }

    [Fact]
    public void CommandWithoutHandlerRunsTheChapterScriptAndRemembersTheCode()
    {
        string chapter = DataSchema.Instance.ActivePart.FindChapter(GuidHelper.Sotrudnik).Type;
        string file = Path.Combine(ApplicationOptions.TempPath, "request.dobj");
        new DObject().Save(file);
        File.Delete(ApplicationOptions.DataPath + "importfrom1ctest.dobj");

        Dialogs.Answer<TestImportFrom1C>(DialogResult.OK, f =>
        {
            f.ImportCode = chapter;
            Dialogs.AnswerFile(file);
            ((Button)f.Controls.Find("bGet", true)[0]).PerformClick();
        });
        Dialogs.Run(() => new TestImportFrom1C().ShowDialog());

        // the chapter has no script From1C: its error is reported, and 1C gets it in an answer without objects
        DObject answer = DObject.Load(ApplicationOptions.DataPath + "importfrom1ctest.dobj");
        Assert.Empty(answer.Childs);
        Assert.False(string.IsNullOrEmpty((string)answer.GetValue("Error")));
        Assert.Equal(chapter, User.CurrentUser.GetProperty("C1Test.ImportCode"));
    }
}
