using System.IO;
using System.Linq;
using System.Windows.Forms;
using Calculation;
using Calculation.Database;
using Calculation.Controls;
using Calculation.Dialogs;
using Calculation.Forms;
using Calculation.Interfaces;
using Service;
using Xunit;

/// <summary>
/// The main window's administration, options and service commands, their windows answered as a user would.
/// </summary>
[Collection("client")]
public class AdminTests
{
    private readonly MainForm form;

    public AdminTests(ClientFixture fixture)
    {
        form = fixture.LoggedIn();
        fixture.Explorer();
    }

    private void Run(string command)
    {
        Dialogs.Run(() => form.Execute(form.FindCommand(command)));
    }

    private static void Execute(BaseForm window, string command)
    {
        window.Execute(window.FindCommand(command));
    }

    private static User FindUser(string caption)
    {
        return DataSchema.Instance.AllUsers.Cast<User>().SingleOrDefault(u => u.UserCaption == caption);
    }

    [Fact]
    public void GroupAndUserAreAddedShownWithPermissionsAndRemoved()
    {
        Dialogs.Answer<UsersConfig>(DialogResult.OK, d =>
        {
            Execute(d, "Users_AddGroup");
            ((User)d.Users[d.Users.Count - 1]).UserCaption = "Кладовщики";
            Execute(d, "Users_AddUser");
            ((User)d.Users[d.Users.Count - 1]).UserCaption = "Кладовщик";
            Dialogs.Answer<UserPermissionsDialog>(DialogResult.OK);
            Execute(d, "Users_Permissions");
        });
        Run("Users");
        User group = FindUser("Кладовщики");
        Assert.IsType<UsersGroup>(group);
        Assert.Equal(group.Id, FindUser("Кладовщик").GroupId);

        Dialogs.Answer<UsersConfig>(DialogResult.OK, d =>
        {
            Dialogs.All(d).OfType<Calculation.Controls.Converters.UsersTree>().Single().SelectedTag = d.Users.FindById(group.Id);
            Dialogs.AnswerMessage(DialogResult.Yes);
            Execute(d, "Users_RemoveGroup");
        });
        Run("Users");
        Assert.Null(FindUser("Кладовщики"));
        Assert.Null(FindUser("Кладовщик"));
    }

    [Fact]
    public void ProgramDebugSymbolsAreZipped()
    {
        string file = Path.Combine(ApplicationOptions.TempPath, "pdb.zip");
        Dialogs.AnswerFile(file);
        Run("SavePDB");
        using (var zip = Ionic.Zip.ZipFile.Read(file))
            Assert.Contains(zip.Entries, e => e.FileName == "Alneza.pdb");
    }

    [Fact]
    public void ServerQueryLogIsShown()
    {
        Run("QueryLog");
        QueryLogForm log = ServiceManager.Instance.AllDocumentWindows.OfType<QueryLogForm>().Last();
        Assert.NotNull(Dialogs.All(log).OfType<IxsafenDataGridView>().Single().RowSource);
        log.Close();
    }

    [Fact]
    public void TaskManagerOpens()
    {
        // as Program.Main sets it: the database form "TasksForm" the window hosts is compiled against the program's folder
        ApplicationOptions.ProgramPath = ClientFixture.Folder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        Run("TaskManager");
        // the window is a document of the main window
        TaskManagerForm tasks = Assert.Single(ServiceManager.Instance.AllDocumentWindows.OfType<TaskManagerForm>());
        tasks.Close();
    }

    // A client option is saved and read back as the program reads it at its next start.
    [Fact]
    public void OptionIsSavedAndReadBack()
    {
        Dialogs.Answer<OptionsDialog>(DialogResult.OK, d =>
        {
            var tree = Dialogs.All(d).OfType<Calculation.BaseControls.CustomTreeView>().Single();
            ((Calculation.Service.CameraOptions)tree.Nodes.Cast<Calculation.BaseControls.IxsafenTreeNode>().Select(n => n.Tag).OfType<Calculation.Service.CameraOptions>().Single()).Brightness = 77;
        });
        Run("Options");
        Assert.Equal(77, ((Calculation.Service.CameraOptions)new Calculation.Service.Options(true).Branchs["CameraOptions"]).Brightness);
    }

    [Fact]
    public void PluginOptionsAreEditedAndSaved()
    {
        IPlugin plugin = MainForm.Plugins.Cast<IPlugin>().Single(p => p.PluginName == "Test plugin");
        Dialogs.Answer<PluginsConfig>(DialogResult.OK, d =>
        {
            var list = Dialogs.All(d).OfType<DevExpress.XtraEditors.ListBoxControl>().Single();
            list.SelectedIndex = list.Items.Count - 1;
            var grid = Dialogs.All(d).OfType<Calculation.BaseControls.BasePropertyGrid>().Single();
            grid.SelectedObject.GetType().GetProperty("Greeting").SetValue(grid.SelectedObject, "Привет");
        });
        Run("PluginsConfig");
        Assert.Equal("Привет", BasePluginOptions.Load(plugin).GetType().GetProperty("Greeting").GetValue(BasePluginOptions.Load(plugin)));
    }
}
