using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Setup;
using Xunit;

[Collection("Setup")]
public class InstallTests
{
    /// <summary>
    /// The server's install log beside the running setup, as a client setup finds it in the server's setup folder.
    /// </summary>
    private static void ServerLog()
    {
        var log = new SetupLog(SetupRun.Program + "InstallLog.xml");
        log.SetProperty("installversion", "7");
        log.SaveLog();
    }

    [Fact]
    public void ClientInstallCopiesTheFilesAndWritesTheLogTheClientReads()
    {
        // EPPlus lies in Plugins too, as in the built bin/.
        Directory.CreateDirectory(SetupRun.Program + "Plugins");
        File.Copy(SetupRun.Program + "EPPlus.dll", SetupRun.Program + "Plugins/EPPlus.dll", true);
        string setupFolder = SetupRun.BuildSetupData("server-setup");
        ServerLog();
        string target = SetupRun.NewFolder("client");

        var messages = SetupRun.ClientInstall(setupFolder, target);

        Assert.Equal("Установка завершена", messages.Last());
        Assert.True(File.Exists(target + "Service.dll"));
        // the calculation form's code template, which the forms editor reads beside the program
        Assert.True(File.Exists(target + "CalculateFormulaTemplate.txt"));
        Assert.True(File.Exists(target + "VelraTro.exe") == false, "server files stay out of a client install");
        // What the installed files load from the program's folder is installed too (the build's DevExpress.dll
        // in place of the v15.2 files, the other stand-ins and packages), beside them or in Plugins.
        foreach (string file in Directory.GetFiles(target).Where(f => f.EndsWith(".dll") || f.EndsWith(".exe")))
            foreach (var reference in System.Reflection.Assembly.ReflectionOnlyLoadFrom(file).GetReferencedAssemblies())
                if (File.Exists(SetupRun.Program + reference.Name + ".dll"))
                    Assert.True(File.Exists(target + reference.Name + ".dll") || File.Exists(target + "Plugins/" + reference.Name + ".dll"), Path.GetFileName(file) + " needs " + reference.Name);
        // The client's start reads the log from its Setup folder (Calculation.Database.SetupLog).
        var log = new Calculation.Database.SetupLog(target + "Setup/InstallLog.xml");
        Assert.Equal("7", log.GetProperty("installversion"));
        Assert.Equal(Helper.CheckPath(setupFolder), log.GetProperty("installdirectory"));
        Assert.Equal("Admin", log.GetProperty("defaultuser"));
        Assert.Equal("client", log.GetProperty("instancename"));
    }

    /// <summary>
    /// A new server install writes the server's settings from the setup's template with the database, server and port
    /// it is given (a MariaDB database is named without an extension).
    /// </summary>
    [Fact]
    public void ServerInstallWritesTheServersSettings()
    {
        var doc = new System.Xml.XmlDocument();
        doc.Load(SetupRun.ServerProgram("server-settings") + "VelraTro.exe.config");
        Func<string, string> value = name => Calculation.Service.IxsafenSettingProviderHelper.FindValueInXML(doc, "CalculationServer", name);

        Assert.Equal("localhost", value("Server"));
        Assert.Equal("velratro_setup", value("DatabaseName"));
        Assert.Equal("velratro_setup_recycler", value("RecycleDatabaseName"));
        Assert.Equal("36000", value("Port"));
        Assert.Equal("velratro", value("DatabaseUserName"));
    }

    /// <summary>
    /// A silent new client install records the server's setup folder, where the client finds the server's install log.
    /// </summary>
    [Fact]
    public void SilentClientInstallRecordsTheServersSetupFolder()
    {
        string setupFolder = SetupRun.BuildSetupData("server-setup");
        ServerLog();
        string target = SetupRun.NewFolder("silent-client");

        SetupRun.ClientInstall(setupFolder, target, true);

        Assert.Equal(Helper.CheckPath(setupFolder), new Calculation.Database.SetupLog(target + "Setup/InstallLog.xml").GetProperty("installdirectory"));
    }

    /// <summary>
    /// An installed client whose install version differs from the server's starts the updater and exits; the updater
    /// updates the install through the server's ClientSetup.exe (the server's changed file and install version, its own
    /// newer copy beside it), writes its log into the client's log folder and starts Alneza.exe again, which puts the
    /// updater's newer copy in place.
    /// </summary>
    [Fact]
    public void ClientStartUpdatesTheInstallThroughTheUpdater()
    {
        string setupFolder = SetupRun.BuildSetupData("updated-server/Setup");
        ServerLog();
        string target = SetupRun.NewFolder("updated-client");
        SettingsFile.Default.VelraTro = "127.0.0.1";
        SettingsFile.Default.VelraTroPort = SetupRun.Port.ToString();
        SetupRun.ClientInstall(setupFolder, target);
        // The server's install since: a newer version and file, its ClientSetup.exe beside its install log, its libraries above.
        foreach (string file in Directory.GetFiles(SetupRun.Program))
            File.Copy(file, setupFolder + "../" + Path.GetFileName(file), true);
        File.Copy(SetupRun.Program + "Setup.exe", setupFolder + "ClientSetup.exe");
        var serverLog = new SetupLog(setupFolder + "InstallLog.xml");
        serverLog.SetProperty("installversion", "8");
        serverLog.SetProperty("instancename", "updated-server");
        serverLog.SaveLog();
        File.AppendAllText(setupFolder + "SetupData/Alneza.pdb", "newer");
        string log = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "/Alneza/updated-client/Project/autoupdater.log";
        File.Delete(log);

        var start = new System.Diagnostics.ProcessStartInfo("mono", "\"" + target + "Alneza.exe\"") { UseShellExecute = false, WorkingDirectory = target };
        start.EnvironmentVariables["MONO_IOMAP"] = "all";
        // The client's own settings (the time of its last update) in a folder of the test's.
        start.EnvironmentVariables["XDG_DATA_HOME"] = SetupRun.NewFolder("updated-client-settings");
        var clients = new[] { System.Diagnostics.Process.Start(start) }.ToList();
        if (clients[0].WaitForExit(60000))
            clients.Clear();
        for (DateTime deadline = DateTime.Now.AddSeconds(120); clients.Count == 0 && DateTime.Now < deadline; System.Threading.Thread.Sleep(1000))
            clients = System.Diagnostics.Process.GetProcesses().Where(p => CommandLine(p).Contains(target + "Alneza.exe")).ToList();
        // The started client puts the updater's newer copy in place (and clears the time of the last update).
        for (DateTime deadline = DateTime.Now.AddSeconds(60); File.Exists(target + "AlnezaAutoUpdaterNew.exe") && DateTime.Now < deadline; System.Threading.Thread.Sleep(1000))
            ;
        clients.ForEach(p => p.Kill());

        Assert.True(File.ReadAllText(log).EndsWith("Запуск Alneza.exe" + Environment.NewLine), "the updater started the client");
        Assert.Single(clients);
        Assert.Equal("8", new Calculation.Database.SetupLog(target + "Setup/InstallLog.xml").GetProperty("installversion"));
        Assert.Equal(File.ReadAllBytes(setupFolder + "SetupData/Alneza.pdb"), File.ReadAllBytes(target + "Alneza.pdb"));
        Assert.False(File.Exists(target + "AlnezaAutoUpdaterNew.exe"));
    }

    /// <summary>
    /// The server's ClientSetup.exe given a default password installs a new client silently and records the password
    /// (the wizard's start had set it to null from the new client's log, which does not exist yet).
    /// </summary>
    [Fact]
    public void SilentNewClientSetupRecordsTheDefaultPasswordGiven()
    {
        string setupFolder = SetupRun.BuildSetupData("password-server/Setup");
        foreach (string file in Directory.GetFiles(SetupRun.Program))
            File.Copy(file, setupFolder + "../" + Path.GetFileName(file), true);
        File.Copy(SetupRun.Program + "Setup.exe", setupFolder + "ClientSetup.exe");
        var serverLog = new SetupLog(setupFolder + "InstallLog.xml");
        serverLog.SetProperty("instancename", "password-server");
        serverLog.SaveLog();
        string target = SetupRun.NewFolder("password-client");
        Directory.Delete(target);

        var start = new System.Diagnostics.ProcessStartInfo("mono", "\"" + setupFolder + "ClientSetup.exe\" AutomaticUpdate=True INSTALL_NEW=True \"INSTALLLOCATION=" + target + "\" DefaultPassword=x") { UseShellExecute = false };
        start.EnvironmentVariables["MONO_IOMAP"] = "all";
        var setup = System.Diagnostics.Process.Start(start);
        setup.WaitForExit();

        Assert.Equal(0, setup.ExitCode);
        Assert.Equal("x", new Calculation.Database.SetupLog(target + "Setup/InstallLog.xml").GetProperty("defaultpassword"));
    }

    private static string CommandLine(System.Diagnostics.Process process)
    {
        try
        {
            return File.ReadAllText("/proc/" + process.Id + "/cmdline");
        }
        catch (IOException)
        {
            return "";
        }
    }

    /// <summary>
    /// The installed client connects to the server the client install names (its Alneza.exe.config), not to localhost:33000.
    /// </summary>
    [Fact]
    public void InstalledClientConnectsToTheServerTheInstallNames()
    {
        SetupRun.ResetDatabases();
        System.Diagnostics.Process server = SetupRun.StartServer(SetupRun.ServerProgram("client-server"));
        System.Diagnostics.Process client = null;
        try
        {
            string setupFolder = SetupRun.BuildSetupData("server-setup");
            ServerLog();
            File.Copy(SetupRun.Program + "InstallLog.xml", setupFolder + "InstallLog.xml");
            string target = SetupRun.NewFolder("connected-client");
            SettingsFile.Default.VelraTro = "127.0.0.1";
            SettingsFile.Default.VelraTroPort = SetupRun.Port.ToString();
            SetupRun.ClientInstall(setupFolder, target);

            var start = new System.Diagnostics.ProcessStartInfo("mono", "\"" + target + "Alneza.exe\" /username=Admin \"/password=<default-admin-password>\" /md5=true") { UseShellExecute = false, WorkingDirectory = target };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            client = System.Diagnostics.Process.Start(start);
            int users = 0;
            for (DateTime deadline = DateTime.Now.AddSeconds(120); users == 0 && DateTime.Now < deadline && !client.HasExited; System.Threading.Thread.Sleep(2000))
                users = Calculation.Service.DObject.Load(new GARVARENCommon.PipeClient().Send(new byte[] { 1 }, "VelraTroClose_" + server.Id, 0)).Childs.Count;
            Assert.Equal(1, users);
        }
        finally
        {
            if (client != null && !client.HasExited)
                client.Kill();
            server.Kill();
        }
    }

    /// <summary>
    /// Without installutil (under Mono) a server install's service step reports its services as not installed, and the
    /// install goes on to its end (the copy of itself that uninstalls it).
    /// </summary>
    [Fact]
    public void ServiceStepReportsTheServicesItCannotInstall()
    {
        var messages = SetupRun.Run(bw => new Setup.Elements.ServerServiceAction().ExecuteAfter(null, true, bw));
        System.Threading.Thread.Sleep(1000);
        Assert.Contains("!Сервис VelraTroService не установлен", messages);
        Assert.Contains("!Сервис AlnezaRestartService не установлен", messages);
    }

    [Fact]
    public void UninstallRemovesWhatTheInstallPutThere()
    {
        string setupFolder = SetupRun.BuildSetupData("server-setup");
        ServerLog();
        string target = SetupRun.NewFolder("uninstalled");
        SetupRun.ClientInstall(setupFolder, target);
        string data = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\Alneza\\uninstalled";
        Assert.True(Directory.Exists(data));
        Assert.True(File.Exists(target + "Service.dll"));

        // The uninstaller works on the install around the folder it runs from (INSTALLLOCATION\Setup).
        foreach (string file in Directory.GetFiles(SetupRun.Program))
            File.Copy(file, target + "Setup/" + Path.GetFileName(file), true);
        AppDomain domain = AppDomain.CreateDomain("uninstall", null, new AppDomainSetup { ApplicationBase = target + "Setup/" });
        try
        {
            domain.DoCallBack(Uninstall);
            Assert.Equal(true, domain.GetData("result"));
        }
        finally
        {
            AppDomain.Unload(domain);
        }

        Assert.Equal(new[] { "Setup" }, Directory.GetFileSystemEntries(target).Select(Path.GetFileName));
        // The uninstaller itself and the setup stay (LocalSetup.exe, Setup.exe).
        Assert.Equal(new[] { "LocalSetup.exe", "Setup.exe" }, Directory.GetFileSystemEntries(target + "Setup").Select(Path.GetFileName).OrderBy(n => n));
        Assert.False(Directory.Exists(data));
    }

    private static void Uninstall()
    {
        bool result = false;
        Dialogs.AnswerMessage(DialogResult.Yes);
        Dialogs.Run(() => result = new Uninstaller().Uninstall());
        AppDomain.CurrentDomain.SetData("result", result);
    }
}
