using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Xml;
using Calculation;
using Calculation.Database;
using Calculation.Interfaces;
using Microsoft.CSharp;
using MySqlConnector;
using Service;

/// <summary>
/// VelraTro.exe -silent on emptied databases of its own, and one client main window loaded with a
/// client plugin compiled into its Plugins folder.
/// </summary>
[Xunit.CollectionDefinition("client")]
public class ClientCollection : Xunit.ICollectionFixture<ClientFixture>
{
}

public class ClientFixture : IDisposable
{
    // The port the client program connects to when started on its own; a plugin's tests take a port and databases of their own.
    public readonly int Port;
    public const string AdminPassword = "<default-admin-password>";
    public static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;
    public Process Server;
    public MainForm Form;

    public ClientFixture() : this(33000, "velratro_alneza")
    {
    }

    protected ClientFixture(int port, string database)
    {
        Port = port;
        using (var connection = new MySqlConnection("Server=localhost;User ID=velratro"))
        {
            connection.Open();
            foreach (string db in new[] { database, database + "_recycler" })
                new MySqlCommand("DROP DATABASE IF EXISTS " + db + "; CREATE DATABASE " + db + " CHARACTER SET utf8mb4", connection).ExecuteNonQuery();
        }
        string config = Path.Combine(Folder, "VelraTro.exe.config");
        var doc = new XmlDocument();
        doc.Load(config);
        foreach (var setting in new[] { "DatabaseName=" + database, "RecycleDatabaseName=" + database + "_recycler", "Port=" + Port })
        {
            string[] pair = setting.Split('=');
            Calculation.Service.IxsafenSettingProviderHelper.FindSettingInXML(doc, "CalculationServer", pair[0]).SelectSingleNode("value").InnerText = pair[1];
        }
        doc.Save(config);
        var start = new ProcessStartInfo("mono", "\"" + Path.Combine(Folder, "VelraTro.exe") + "\" -silent") { UseShellExecute = false, WorkingDirectory = Folder };
        start.EnvironmentVariables["MONO_IOMAP"] = "all";
        Server = Process.Start(start);
        try
        {
            WaitForPort(Port + 101, 180);
        }
        catch
        {
            Server.Kill();
            throw;
        }

        // as Program.Main sets it: the chapters' scripts (the users' and employees' the server ships) are compiled against
        // the assemblies of the program's folder
        ApplicationOptions.ProgramPath = Folder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
        ApplicationOptions.Address = "127.0.0.1";
        ApplicationOptions.Port = Port;
        string data = Path.Combine(Path.GetTempPath(), "alneza-tests-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
        ApplicationOptions.DataPath = data + "Project" + Path.DirectorySeparatorChar;
        ApplicationOptions.TempPath = data + "Temp" + Path.DirectorySeparatorChar;
        ApplicationOptions.PluginsPath = data + "Plugins" + Path.DirectorySeparatorChar;
        ApplicationOptions.FilePath = data + "Files" + Path.DirectorySeparatorChar;
        Directory.CreateDirectory(ApplicationOptions.DataPath);
        Directory.CreateDirectory(ApplicationOptions.TempPath);
        Directory.CreateDirectory(ApplicationOptions.FilePath);
        CompilePlugin(ApplicationOptions.PluginsPath + "Test.Plugin.Client.dll");
        AddPlugins(ApplicationOptions.PluginsPath);
        ApplicationOptions.ShowUI = true;
        // as Program.Main does for a start with the window: an exception in a window message is logged (without a handler
        // Mono's Application.OnThreadException exits the application, and every later test finds its windows disposed)
        System.Windows.Forms.Application.ThreadException += (sender, e) => Calculation.Service.LogManager.Add(e.Exception);
        ServiceProvider.AddService(typeof(IIxsafenMessageProvider), new Calculation.Controls.Service.IxsafenXtraMessageBox());

        Form = new MainForm();
        Form.Load();
    }

    /// <summary>
    /// The main window, logged in as Admin once for all the client's tests.
    /// </summary>
    public MainForm LoggedIn()
    {
        if (Calculation.Database.DatabaseHelper.Connector == null)
            Xunit.Assert.True(Form.OpenProject("Admin", AdminPassword, true));
        return Form;
    }

    private bool configured;

    /// <summary>
    /// The content explorer of the production part on its chapter of employees. The part is opened only when it is not
    /// the active one: opening it again loads its chapters anew, and the open explorer's tree holds the old ones.
    /// </summary>
    public Calculation.Forms.ContentForm Explorer()
    {
        LoggedIn();
        if (DataSchema.Instance.ActivePart?.Id != SystemConsts.ProizvodstvoPart)
        {
            AlnezaClient.OpenPart(SystemConsts.ProizvodstvoPart);
            if (!configured)
            {
                Configure(DataSchema.Instance.ActivePart);
                configured = true;
                Form.Execute(Form.FindCommand("Part_Close"));
                AlnezaClient.OpenPart(SystemConsts.ProizvodstvoPart);
            }
        }
        var content = (Calculation.Forms.ContentForm)Form.GetApplication(typeof(Calculation.Forms.ContentForm));
        content.SelectedChapter = DataSchema.Instance.ActivePart.FindChapter(GuidHelper.Sotrudnik);
        return content;
    }

    // The production part as the configurator leaves it for the explorer's tests, once before the first of them:
    // employees may be locked, and a versionable chapter "Izdelie" is edited with check-out. The client then takes the
    // row classes the server rebuilt.
    private static void Configure(Part part)
    {
        ChapterElement employees = (ChapterElement)part.FindChapter(GuidHelper.Sotrudnik);
        employees.OptimizationOptions.CanLock = true;
        employees.IsChanged = true;
        employees.Save();

        BaseChapter main = part.FindChapter("Main");
        ChapterElement chapter = new ChapterElement(main, "Izdelie", "Изделия");
        chapter.Connector = DatabaseHelper.Connector;
        chapter.InitNew();
        chapter.Part = part;
        chapter.ProductId = Guid.NewGuid();
        chapter.VersionId = Guid.NewGuid();
        chapter.ObjectId = chapter.VersionId;
        chapter.ChapterType = ChapterType.Versionable;
        chapter.ChapterEditMode = EditMode.CheckOut;
        chapter.Properties.Add(new PropertyTemplate("Name", "Наименование") { Type = PropertyType.String });
        main.Chapters.Add(chapter);
        chapter.Create();
        TakeRowClasses(part);
    }

    // The server rebuilds the part's row classes after a change of its chapters; the client takes them.
    public static void TakeRowClasses(Part part)
    {
        IDatabaseConnector connector = DatabaseHelper.Connector;
        connector.GetService<IConfigChanged>().ReloadConfig(part.Id);
        IGetAssembies assemblies = connector.GetService<IGetAssembies>();
        foreach (string name in assemblies.GetDataAssemblies())
            File.WriteAllBytes(ApplicationOptions.DataPath + name, assemblies.GetAssembly(name));
        DataTypes.LoadTypes();
    }

    // A plugin's tests put its files into the client's Plugins folder here, before the main window loads them; by default
    // the client plugins a plugin's test project puts into Plugins beside the tests.
    protected virtual void AddPlugins(string folder)
    {
        if (Directory.Exists(Path.Combine(Folder, "Plugins")))
            foreach (string file in Directory.GetFiles(Path.Combine(Folder, "Plugins"), "*.Client.dll"))
                File.Copy(file, folder + Path.GetFileName(file));
    }

    // A client plugin that notes each call the program makes on it, with options of its own.
    private static void CompilePlugin(string file)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        string source = @"
public class TestPlugin : Calculation.Interfaces.IPlugin, Calculation.Interfaces.IPlugin1, Calculation.Interfaces.IClosePlugin
{
    public static string Calls = """";
    public void InitPlugin() { Calls += ""Init;""; }
    public string PluginName { get { return ""Test plugin""; } }
    private TestOptions options;
    public object OptionsObject { get { return options ?? (options = new TestOptions { Plugin = this }); } }
    public System.Type OptionsType { get { return typeof(TestOptions); } }
    public void AfterOpenProject() { Calls += ""AfterOpenProject;""; }
    public void ClosePlugin() { Calls += ""Close;""; }
}
public class TestOptions : Service.BasePluginOptions
{
    public string Greeting { get; set; }
}";
        var parameters = new CompilerParameters(new[] { typeof(IPlugin).Assembly.Location, typeof(BasePluginOptions).Assembly.Location, "System.Xml.dll" }, file);
        CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, source);
        if (results.Errors.HasErrors)
            throw new Exception(results.Errors[0].ToString());
    }

    public static void WaitForPort(int port, int seconds)
    {
        DateTime deadline = DateTime.Now.AddSeconds(seconds);
        while (true)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    client.Connect("127.0.0.1", port);
                    return;
                }
            }
            catch (SocketException)
            {
                if (DateTime.Now > deadline)
                    throw new TimeoutException("nothing listens on port " + port);
                Thread.Sleep(500);
            }
        }
    }

    public void Dispose()
    {
        try
        {
            AlnezaClient.Close();
        }
        finally
        {
            if (Server != null && !Server.HasExited)
                Server.Kill();
        }
    }
}
