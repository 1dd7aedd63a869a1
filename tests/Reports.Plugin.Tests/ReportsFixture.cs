using System.IO;
using Calculation.Interfaces;
using Calculation;
using Calculation.Database;
using Service;

/// <summary>
/// The client with the reports plugin against a server with its server half, on port 35600 and databases velratro_reports*.
/// </summary>
[Xunit.CollectionDefinition("reports")]
public class ReportsCollection : Xunit.ICollectionFixture<ReportsFixture>
{
}

public class ReportsFixture : ClientFixture
{
    public ReportsFixture() : base(35600, "velratro_reports")
    {
        // as Program.Main sets it; report scripts are compiled against the program's libraries found there
        ApplicationOptions.ProgramPath = Folder + "\\";
        // Mono's file dialogs open in the desktop folder and stop on a message when it is missing (a fresh home)
        Directory.CreateDirectory(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop));
    }

    // with the script a new template starts with, which the plugin reads from its folder
    protected override void AddPlugins(string folder)
    {
        base.AddPlugins(folder);
        File.Copy(Path.Combine(Folder, "Plugins", "ReportTemplate.txt"), folder + "ReportTemplate.txt");
    }

    /// <summary>
    /// Logged in, with the production part open.
    /// </summary>
    public Part OpenPart()
    {
        LoggedIn();
        if (DataSchema.Instance.ActivePart?.Id != SystemConsts.ProizvodstvoPart)
        {
            AlnezaClient.OpenPart(SystemConsts.ProizvodstvoPart);
            if (!reloaded)
            {
                // the chapters the plugin has just added get their row classes from the server, as at the next login
                reloaded = true;
                IDatabaseConnector connector = DatabaseHelper.Connector;
                connector.GetService<IConfigChanged>().ReloadConfig(SystemConsts.ProizvodstvoPart);
                IGetAssembies assemblies = connector.GetService<IGetAssembies>();
                foreach (string name in assemblies.GetDataAssemblies())
                    File.WriteAllBytes(ApplicationOptions.DataPath + name, assemblies.GetAssembly(name));
                DataTypes.LoadTypes();
                Form.Execute(Form.FindCommand("Part_Close"));
                AlnezaClient.OpenPart(SystemConsts.ProizvodstvoPart);
            }
        }
        return DataSchema.Instance.ActivePart;
    }

    private bool reloaded;

    /// <summary>
    /// A stored template as its editor saves it: a new page (it has its number) holding the items, and the script.
    /// </summary>
    public Reports.Plugin.Server.ReportTemplate CreateTemplate(string name, string script, params QuadeDor.Items.BaseItem[] items)
    {
        var template = (Reports.Plugin.Server.ReportTemplate)OpenPart().FindChapter("ReportsTemplates").CreateObject();
        template.Name = name;
        template.DocName = name + ".drep";
        var layout = new QuadeDor.Items.DocumentItem();
        var page = new QuadeDor.Items.PageItem();
        page.InitNew(true);
        layout.AddItem(page);
        foreach (QuadeDor.Items.BaseItem item in items)
            page.AddItem(item);
        var stream = new IxsafenStream();
        layout.Save(stream);
        template.CopyFromStream(stream);
        template.ReportOptions.Script = script;
        template.ReportOptions.References.Add("%PluginsPath%Reports.Plugin.Client.dll");
        template.Create();
        return template;
    }
}
