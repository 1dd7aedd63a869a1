using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Calculation.Database;
using MySqlConnector;
using Setup;

/// <summary>
/// Runs the setup's steps on temp folders the way its wizard does: the settings set, then a step on a
/// background worker whose messages are kept.
/// </summary>
public static class SetupRun
{
    public const int Port = 36000;
    public static readonly string Program = Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory + "/");

    public static string NewFolder(string name)
    {
        string dir = Path.Combine(Path.GetTempPath(), "setup-tests", name);
        if (Directory.Exists(dir))
            Directory.Delete(dir, true);
        Directory.CreateDirectory(dir);
        return dir + Path.DirectorySeparatorChar;
    }

    /// <summary>
    /// Runs a step and returns its messages; errors are prefixed with "!".
    /// </summary>
    public static List<string> Run(Action<BackgroundWorker> step)
    {
        var messages = new List<string>();
        var bw = new BackgroundWorker { WorkerReportsProgress = true };
        bw.ProgressChanged += (s, e) =>
        {
            var tag = e.UserState as SetupProcessTag;
            if (tag != null)
                lock (messages)
                    messages.Add((tag.Type == SetupProcessTagType.ErrorMessage ? "!" : "") + tag.Caption);
        };
        step(bw);
        return messages;
    }

    /// <summary>
    /// The setup data of the built program (this folder) in a server's setup folder, as the build form makes it.
    /// </summary>
    public static string BuildSetupData(string name)
    {
        string setupFolder = NewFolder(name);
        SettingsFile.Default.SourceDir = Program;
        SettingsFile.Default.SetupFolder = setupFolder;
        SettingsFile.Default.SetupDataFolder = setupFolder + "SetupData" + Path.DirectorySeparatorChar;
        try
        {
            Run(bw => new SetupBuilder().Build(bw));
        }
        catch (FileNotFoundException)
        {
            // Files of the product that this build has no counterpart for (DevExpress v15.2, the COM bridges...).
        }
        return setupFolder;
    }

    /// <summary>
    /// A new client install into target from the setup folder of a server, answering the wizard's steps
    /// (default user, simple mode, no auto-update service).
    /// </summary>
    public static List<string> ClientInstall(string setupFolder, string target, bool automatic = false)
    {
        SettingsFile s = SettingsFile.Default;
        s.ClientInstall = true;
        s.INSTALL_NEW = true;
        s.AutomaticUpdate = automatic;
        s.InstallAutoUpdateService = false;
        s.INSTALLLOCATION = target;
        s.AutoUpdatePath = setupFolder;
        s.DefaultUser = "Admin";
        s.SimpleMode = true;
        Setup.Elements.Fragment fr = Setup.Elements.SetupData.GetData();
        foreach (Setup.Elements.Feature f in fr.Features)
            f.Install = f.DefaultInstall;
        return Run(bw => SetupProcess.ProcessSetup(fr, bw));
    }

    /// <summary>
    /// A server's install folder: the built program with the settings a new install writes from the setup's template
    /// (VelraTro.exe.Etalon.config), on MariaDB, the test databases and port.
    /// </summary>
    public static string ServerProgram(string name)
    {
        string folder = NewFolder(name);
        foreach (string file in Directory.GetFiles(Program))
            File.Copy(file, folder + Path.GetFileName(file));
        File.Copy(folder + "VelraTro.exe.Etalon.config", folder + "VelraTro.exe.config", true);
        SettingsFile s = SettingsFile.Default;
        s.ClientInstall = false;
        s.INSTALL_NEW = true;
        s.INSTALLLOCATION = folder;
        s.INSTALL_DBTYPE = "MySql";
        s.INSTALL_DBSERVER = "localhost";
        s.INSTALL_DBBASENAME = "velratro_setup";
        s.INSTALL_DBBASERECYCLERNAME = "velratro_setup_recycler";
        s.DBUser = "velratro";
        s.VelraTroPort = Port.ToString();
        Run(bw => SetupProcess.UpdateConfig(null, bw));
        return folder;
    }

    /// <summary>
    /// VelraTro.exe -silent started from its folder, once its port is open.
    /// </summary>
    public static Process StartServer(string dir)
    {
        var start = new ProcessStartInfo("mono", "\"" + dir + "VelraTro.exe\" -silent") { UseShellExecute = false, WorkingDirectory = dir };
        start.EnvironmentVariables["MONO_IOMAP"] = "all";
        Process server = Process.Start(start);
        DateTime deadline = DateTime.Now.AddSeconds(180);
        while (!PortOpen(Port + 101))
        {
            if (server.HasExited || DateTime.Now > deadline)
                throw new Exception("VelraTro.exe did not start");
            Thread.Sleep(500);
        }
        return server;
    }

    private static bool PortOpen(int port)
    {
        try
        {
            using (var client = new TcpClient())
            {
                client.Connect("127.0.0.1", port);
                return true;
            }
        }
        catch (SocketException)
        {
            return false;
        }
    }

    /// <summary>
    /// A client's connection as Admin to the server on Port.
    /// </summary>
    public static RemoteConnector Connect()
    {
        global::Service.ApplicationOptions.Address = "127.0.0.1";
        global::Service.ApplicationOptions.Port = Port;
        DataTypesRegister.RegisterTypes();
        DataSchema.Instance = new DataSchema();
        var connector = new RemoteConnector(null);
        Xunit.Assert.True(connector.Connect("Admin", "<default-admin-password>", true));
        return connector;
    }

    public static void ResetDatabases()
    {
        using (var connection = new MySqlConnection("Server=localhost;User ID=velratro"))
        {
            connection.Open();
            foreach (string database in new[] { "velratro_setup", "velratro_setup_recycler" })
            {
                new MySqlCommand("DROP DATABASE IF EXISTS " + database, connection).ExecuteNonQuery();
                new MySqlCommand("CREATE DATABASE " + database + " CHARACTER SET utf8mb4", connection).ExecuteNonQuery();
            }
        }
    }
}

/// <summary>
/// The setup's settings are one instance per process: its tests run one after another.
/// </summary>
[Xunit.CollectionDefinition("Setup")]
public class SetupCollection
{
}
