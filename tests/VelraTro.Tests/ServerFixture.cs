using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using MySqlConnector;

/// <summary>
/// Starts VelraTro.exe -silent from the test's folder on the database velratro_test (deleted objects in
/// velratro_test_recycler), both emptied first, and stops it at the end.
/// </summary>
public class ServerFixture : IDisposable
{
    public const int Port = 34700;
    public Process Server;
    public string Directory = AppDomain.CurrentDomain.BaseDirectory;

    public ServerFixture()
    {
        ResetDatabase("velratro_test");
        ResetDatabase("velratro_test_recycler");
        // The shipped config, pointed at the test databases and a port of its own.
        string config = Path.Combine(Directory, "VelraTro.exe.config");
        var doc = new System.Xml.XmlDocument();
        doc.Load(config);
        Set(doc, "DatabaseName", "velratro_test");
        Set(doc, "RecycleDatabaseName", "velratro_test_recycler");
        Set(doc, "Port", Port.ToString());
        doc.Save(config);
        Server = Start(Directory, Port);
    }

    /// <summary>
    /// A copy of the program in a folder of its own whose settings name another port.
    /// </summary>
    public static string CopyProgram(string name, int port)
    {
        string dir = Path.Combine(Path.GetTempPath(), name);
        System.IO.Directory.CreateDirectory(dir);
        foreach (string file in System.IO.Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
            if (file.EndsWith(".dll") || file.EndsWith(".exe") || file.EndsWith(".config"))
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)), true);
        string config = Path.Combine(dir, "VelraTro.exe.config");
        File.WriteAllText(config, File.ReadAllText(config).Replace("<value>" + Port + "</value>", "<value>" + port + "</value>"));
        return dir;
    }

    /// <summary>
    /// Starts VelraTro.exe from a folder (windowless unless window is set) and waits until its
    /// remoting port answers.
    /// </summary>
    public static Process Start(string directory, int port, bool window = false)
    {
        var start = new ProcessStartInfo("mono", "\"" + Path.Combine(directory, "VelraTro.exe") + "\"" + (window ? "" : " -silent"))
        {
            UseShellExecute = false,
            WorkingDirectory = directory
        };
        start.EnvironmentVariables["MONO_IOMAP"] = "all";
        Process process = Process.Start(start);
        DateTime deadline = DateTime.Now.AddSeconds(180);
        while (!PortOpen(port + 101))
        {
            if (process.HasExited || DateTime.Now > deadline)
                throw new Exception("VelraTro.exe did not start: " + LogTail(directory));
            Thread.Sleep(500);
        }
        return process;
    }

    internal static void Set(System.Xml.XmlDocument doc, string name, string value)
    {
        Calculation.Service.IxsafenSettingProviderHelper.FindSettingInXML(doc, "CalculationServer", name).SelectSingleNode("value").InnerText = value;
    }

    public static MySqlConnection Open(string database)
    {
        var connection = new MySqlConnection("Server=localhost;User ID=velratro;Database=" + database);
        connection.Open();
        return connection;
    }

    public static object Scalar(string sql, string database = "velratro_test")
    {
        using (MySqlConnection connection = Open(database))
            return new MySqlCommand(sql, connection).ExecuteScalar();
    }

    internal static void ResetDatabase(string database)
    {
        using (var connection = new MySqlConnection("Server=localhost;User ID=velratro"))
        {
            connection.Open();
            new MySqlCommand("DROP DATABASE IF EXISTS " + database, connection).ExecuteNonQuery();
            new MySqlCommand("CREATE DATABASE " + database + " CHARACTER SET utf8mb4", connection).ExecuteNonQuery();
        }
    }

    internal static bool PortOpen(int port)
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

    private static string LogTail(string directory)
    {
        foreach (string file in System.IO.Directory.GetFiles(directory, "*velratro.log", SearchOption.AllDirectories))
        {
            string text = File.ReadAllText(file);
            return text.Length > 4000 ? text.Substring(text.Length - 4000) : text;
        }
        return "(no log)";
    }

    public void Dispose()
    {
        if (Server != null && !Server.HasExited)
            Server.Kill();
    }
}

/// <summary>
/// The tests that start servers on the test databases run one after another.
/// </summary>
[Xunit.CollectionDefinition("VelraTro server")]
public class ServerCollection : Xunit.ICollectionFixture<ServerFixture>
{
}
