using System.IO;
using System.Linq;
using System.Windows.Forms;
using Calculation;
using Calculation.Database;
using Service;
using Xunit;

/// <summary>
/// The configurator's configuration file: exported and imported into the configurator.
/// </summary>
[Collection("explorer")]
public class ConfigFileTests
{
    private readonly MainForm form;

    public ConfigFileTests(ExplorerCommandsFixture fixture)
    {
        form = fixture.LoggedIn();
        fixture.Explorer();
    }

    private ConfiguratorForm Open()
    {
        Dialogs.Run(() => form.Execute(form.FindCommand("Confige")));
        return Dialogs.All(form).OfType<ConfiguratorForm>().Last();
    }

    private void Run(ConfiguratorForm configurator, string command)
    {
        Dialogs.Run(() => configurator.Execute(form.FindCommand(command)));
    }

    // A common property added in the configurator goes out with the file, and the configuration read from it (into the
    // active part) has it; the explorer then opens the part anew.
    [Fact]
    public void ConfigurationIsExportedAndImported()
    {
        ConfiguratorForm configurator = Open();
        MainConfigChapter root = configurator.Config.AllChapters;
        var color = new PropertyTemplate("Color", "Цвет") { Type = PropertyType.String };
        root.DefaultProps.Add(color);
        string file = Path.Combine(ApplicationOptions.TempPath, "config.cfg");
        try
        {
            Dialogs.AnswerFile(file);
            Run(configurator, "ExportConfig");
        }
        finally
        {
            root.DefaultProps.Remove(color);
            configurator.Close();
        }

        configurator = Open();
        try
        {
            Dialogs.AnswerFile(file);
            Run(configurator, "ImportConfig");
            Assert.NotSame(root, configurator.Config.AllChapters);
            Assert.NotNull(configurator.Config.AllChapters.DefaultProps.FindPropertyTemplate("Color"));
        }
        finally
        {
            configurator.Close();
            form.Execute(form.FindCommand("Part_Close"));
        }
    }

    // The configuration read from an exported file is saved: each chapter comes back with its version id, which the server
    // checks against its object id.
    [Fact]
    public void ImportedConfigurationIsSaved()
    {
        ConfiguratorForm configurator = Open();
        string file = Path.Combine(ApplicationOptions.TempPath, "saved.cfg");
        try
        {
            Dialogs.AnswerFile(file);
            Run(configurator, "ExportConfig");
            Dialogs.AnswerFile(file);
            Run(configurator, "ImportConfig");
            MainConfigChapter root = configurator.Config.AllChapters;
            root.Caption = "Импортированная конфигурация";
            Dialogs.AnswerMessage(DialogResult.No);
            Run(configurator, "Save");
            Assert.Equal(root.Caption, ((BaseChapter)DatabaseHelper.Connector.LoadObject(root.Id, typeof(ObjectBase), true, null)).Caption);
        }
        finally
        {
            configurator.Close();
            form.Execute(form.FindCommand("Part_Close"));
        }
    }
}
