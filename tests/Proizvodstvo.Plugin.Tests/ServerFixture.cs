using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Xml;
using Calculation.Database;
using Calculation.Interfaces;
using MySqlConnector;
using Proizvodstvo.MobileServer.Interfaces;
using Service;
using Zyan.Communication;
using Zyan.Communication.Protocols.Tcp;

[Xunit.CollectionDefinition("production server")]
public class ProductionServerCollection : Xunit.ICollectionFixture<ProductionServerFixture>
{
}

/// <summary>
/// VelraTro.exe -silent from the test's folder on velratro_prod (deleted objects in velratro_prod_recycler), with the
/// production server plugin in its Plugins folder, whose options file names the mobile server's port.
/// </summary>
public class ProductionServerFixture : IDisposable
{
    public const int Port = 35800;
    public const int MobilePort = 35950;
    public const string AdminPassword = "<default-admin-password>";
    public static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;
    public Process Server;

    public ProductionServerFixture()
    {
        using (var connection = new MySqlConnection("Server=localhost;User ID=velratro"))
        {
            connection.Open();
            foreach (string db in new[] { "velratro_prod", "velratro_prod_recycler" })
                new MySqlCommand("DROP DATABASE IF EXISTS " + db + "; CREATE DATABASE " + db + " CHARACTER SET utf8mb4", connection).ExecuteNonQuery();
        }
        string config = Path.Combine(Folder, "VelraTro.exe.config");
        var doc = new XmlDocument();
        doc.Load(config);
        foreach (var setting in new[] { "DatabaseName=velratro_prod", "RecycleDatabaseName=velratro_prod_recycler", "Port=" + Port })
        {
            string[] pair = setting.Split('=');
            Calculation.Service.IxsafenSettingProviderHelper.FindSettingInXML(doc, "CalculationServer", pair[0]).SelectSingleNode("value").InnerText = pair[1];
        }
        doc.Save(config);
        string plugins = Path.Combine(Folder, "Plugins");
        Directory.CreateDirectory(plugins);
        File.Copy(Path.Combine(Folder, "Proizvodstvo.Plugin.Server.dll"), Path.Combine(plugins, "Proizvodstvo.Plugin.Server.dll"), true);
        File.WriteAllText(Path.Combine(plugins, "Proizvodstvo.Plugin.Server.options"), "PORT=" + MobilePort + Environment.NewLine);

        var start = new ProcessStartInfo("mono", "\"" + Path.Combine(Folder, "VelraTro.exe") + "\" -silent") { UseShellExecute = false, WorkingDirectory = Folder };
        start.EnvironmentVariables["MONO_IOMAP"] = "all";
        Server = Process.Start(start);
        try
        {
            WaitForPort(Port + 101, 180);
            WaitForPort(MobilePort, 180);
        }
        catch
        {
            Server.Kill();
            throw;
        }
    }

    /// <summary>
    /// A client connection as Admin with the parts and the row classes the server built.
    /// </summary>
    public RemoteConnector OpenClient()
    {
        ApplicationOptions.Address = "127.0.0.1";
        ApplicationOptions.Port = Port;
        DataTypesRegister.RegisterTypes();
        DataSchema.Instance = new DataSchema();
        var connector = new RemoteConnector(null);
        Xunit.Assert.True(connector.Connect("Admin", AdminPassword, true));
        DataSchema.Instance.Connector = connector;
        DatabaseHelper.Connector = connector;
        DataSchema.Instance.Load();
        ApplicationOptions.DataPath = Path.Combine(Path.GetTempPath(), "velratro-prod-data-" + Process.GetCurrentProcess().Id) + Path.DirectorySeparatorChar;
        Directory.CreateDirectory(ApplicationOptions.DataPath);
        ReloadRowClasses(connector);
        return connector;
    }

    public static void ReloadRowClasses(RemoteConnector connector)
    {
        IGetAssembies assemblies = connector.GetService<IGetAssembies>();
        foreach (string name in assemblies.GetDataAssemblies())
            File.WriteAllBytes(ApplicationOptions.DataPath + name, assemblies.GetAssembly(name));
        DataTypes.LoadTypes();
    }

    /// <summary>
    /// The mobile server's remote component, as the hand-held client reaches it.
    /// </summary>
    public static IZyanConnection Mobile(int port)
    {
        var connection = new ZyanConnection("tcpex://127.0.0.1:" + port + "/ZyanDemo", new TcpDuplexClientProtocolSetup());
        return connection.CreateProxy<IZyanConnection>();
    }

    public static bool PortOpen(int port)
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

    public static void WaitForPort(int port, int seconds)
    {
        DateTime deadline = DateTime.Now.AddSeconds(seconds);
        while (!PortOpen(port))
        {
            if (DateTime.Now > deadline)
                throw new TimeoutException("nothing listens on port " + port);
            Thread.Sleep(500);
        }
    }

    public void Dispose()
    {
        if (Server != null && !Server.HasExited)
            Server.Kill();
    }
}
