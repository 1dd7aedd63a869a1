using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml.Linq;
using MySqlConnector;

namespace Part2Generator
{
    /// <summary>
    /// Runs a copy of VelraTro.exe -silent on scratch MariaDB databases with the production server plugin, which adds the
    /// shipped configuration to part 2; the server builds Part_2.dll from it (DBWrapperCreator), and the copy is taken.
    /// Arguments: the program folder (bin/) and the file to write.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            string programPath = Path.GetFullPath(args[0]);
            string output = Path.GetFullPath(args[1]);
            string database = "velratro_part2gen_" + Process.GetCurrentProcess().Id;
            string dir = Path.Combine(Path.GetTempPath(), database);
            Directory.CreateDirectory(Path.Combine(dir, "Plugins"));
            foreach (string file in Directory.GetFiles(programPath))
                if (file.EndsWith(".dll") || file.EndsWith(".exe") || file.EndsWith(".config"))
                    File.Copy(file, Path.Combine(dir, Path.GetFileName(file)), true);
            File.Copy(Path.Combine(programPath, "Plugins", "Proizvodstvo.Plugin.Server.dll"), Path.Combine(dir, "Plugins", "Proizvodstvo.Plugin.Server.dll"), true);

            string config = Path.Combine(dir, "VelraTro.exe.config");
            XDocument doc = XDocument.Load(config);
            foreach (XElement setting in doc.Descendants("setting"))
            {
                string name = (string)setting.Attribute("name");
                if (name == "DatabaseName") setting.Element("value").Value = database;
                if (name == "RecycleDatabaseName") setting.Element("value").Value = database + "_recycler";
                if (name == "Port") setting.Element("value").Value = FreePort().ToString();
            }
            doc.Save(config);

            Sql("CREATE DATABASE " + database + " CHARACTER SET utf8mb4; CREATE DATABASE " + database + "_recycler CHARACTER SET utf8mb4");
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(dir, "VelraTro.exe") + "\" -silent") { UseShellExecute = false, WorkingDirectory = dir };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            Process server = Process.Start(start);
            string log = Path.Combine(dir, "Project", "velratro.log");
            try
            {
                DateTime deadline = DateTime.Now.AddMinutes(5);
                // the server writes this line once its plugins are started
                while (!(File.Exists(log) && ReadShared(log).Contains("Запустили сервер")))
                {
                    if (server.HasExited || DateTime.Now > deadline)
                    {
                        Console.Error.WriteLine("Part2Generator: VelraTro.exe did not start, see " + log);
                        return 1;
                    }
                    Thread.Sleep(1000);
                }
                Directory.CreateDirectory(Path.GetDirectoryName(output));
                File.Copy(Path.Combine(dir, "Project", "Part_2.dll"), output, true);
                return 0;
            }
            finally
            {
                if (!server.HasExited)
                    server.Kill();
                server.WaitForExit();
                Sql("DROP DATABASE IF EXISTS " + database + "; DROP DATABASE IF EXISTS " + database + "_recycler");
                Directory.Delete(dir, true);
            }
        }

        static void Sql(string sql)
        {
            using (var connection = new MySqlConnection("Server=localhost;User ID=velratro"))
            {
                connection.Open();
                new MySqlCommand(sql, connection).ExecuteNonQuery();
            }
        }

        static string ReadShared(string file)
        {
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
