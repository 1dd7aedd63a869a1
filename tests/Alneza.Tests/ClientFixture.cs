using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Xml;
using Calculation;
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
    // The port the client program connects to when started on its own.
    public const int Port = 33000;
    public const string AdminPassword = "<default-admin-password>";
    public static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;
    public Process Server;
    public MainForm Form;

    public ClientFixture()
    {
        using (var connection = new MySqlConnection("Server=localhost;User ID=velratro"))
        {
            connection.Open();
            foreach (string db in new[] { "velratro_alneza", "velratro_alneza_recycler" })
                new MySqlCommand("DROP DATABASE IF EXISTS " + db + "; CREATE DATABASE " + db + " CHARACTER SET utf8mb4", connection).ExecuteNonQuery();
        }
        string config = Path.Combine(Folder, "VelraTro.exe.config");
        var doc = new XmlDocument();
        doc.Load(config);
        foreach (var setting in new[] { "DatabaseName=velratro_alneza", "RecycleDatabaseName=velratro_alneza_recycler", "Port=" + Port })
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

        ApplicationOptions.Address = "127.0.0.1";
        ApplicationOptions.Port = Port;
        string data = Path.Combine(Path.GetTempPath(), "alneza-tests-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
        ApplicationOptions.DataPath = data + "Project" + Path.DirectorySeparatorChar;
        ApplicationOptions.TempPath = data + "Temp" + Path.DirectorySeparatorChar;
        ApplicationOptions.PluginsPath = data + "Plugins" + Path.DirectorySeparatorChar;
        Directory.CreateDirectory(ApplicationOptions.DataPath);
        Directory.CreateDirectory(ApplicationOptions.TempPath);
        CompilePlugin(ApplicationOptions.PluginsPath + "Test.Plugin.Client.dll");
        ApplicationOptions.ShowUI = true;
        // as Program.Main does for a start with the window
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

    // A client plugin that notes each call the program makes on it.
    private static void CompilePlugin(string file)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        string source = @"
public class TestPlugin : Calculation.Interfaces.IPlugin, Calculation.Interfaces.IPlugin1, Calculation.Interfaces.IClosePlugin
{
    public static string Calls = """";
    public void InitPlugin() { Calls += ""Init;""; }
    public string PluginName { get { return ""Test plugin""; } }
    public object OptionsObject { get { return null; } }
    public System.Type OptionsType { get { return null; } }
    public void AfterOpenProject() { Calls += ""AfterOpenProject;""; }
    public void ClosePlugin() { Calls += ""Close;""; }
}";
        var parameters = new CompilerParameters(new[] { typeof(IPlugin).Assembly.Location }, file);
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
