using System.Diagnostics;
using System.IO;
using System.Linq;
using Calculation.Database;
using Xunit;

[Collection("Setup")]
public class ServerStartTests
{
    /// <summary>
    /// A client that logs in as soon as a new server's port opens finds the part its plugins set up while it started
    /// (the production plugin adds its chapters to part 2 on the server's connection).
    /// </summary>
    [Fact]
    public void FirstLoginFindsThePartThePluginsSetUp()
    {
        SetupRun.ResetDatabases();
        string dir = SetupRun.ServerProgram("plugin-server");
        Directory.CreateDirectory(dir + "Plugins");
        File.Copy(dir + "Proizvodstvo.Plugin.Server.dll", dir + "Plugins/Proizvodstvo.Plugin.Server.dll");
        Process server = SetupRun.StartServer(dir);
        try
        {
            RemoteConnector connector = SetupRun.Connect();
            DataSchema.Instance.Connector = connector;
            DatabaseHelper.Connector = connector;
            DataSchema.Instance.Load();
            Part part = (Part)DataSchema.Instance.Parts.FindById(2);
            Assert.Contains(part.Config.AllChapters.GetAllChapters().Cast<BaseChapter>(), c => c.Type == "Zakaz");
        }
        finally
        {
            server.Kill();
        }
    }
    /// <summary>
    /// A server with the production and reports plugins starts again on a part that holds a chapter of the reports plugin's
    /// type: the production plugin loads the part only after every plugin has registered its types.
    /// </summary>
    [Fact]
    public void ServerStartsAgainOnAPartWithAPluginsChapter()
    {
        SetupRun.ResetDatabases();
        string dir = SetupRun.ServerProgram("plugins-restart");
        Directory.CreateDirectory(dir + "Plugins");
        foreach (string plugin in new[] { "Proizvodstvo.Plugin.Server.dll", "Reports.Plugin.Server.dll" })
            File.Copy(dir + plugin, dir + "Plugins/" + plugin);
        Process server = SetupRun.StartServer(dir);
        try
        {
            RemoteConnector connector = SetupRun.Connect();
            if (!DataTypes.GetTypes().ContainsValue(typeof(Reports.Plugin.Server.ReportsChapter)))
                new Reports.Plugin.Server.ReportsPluginServer().InitPlugin();
            DataSchema.Instance.Connector = connector;
            DatabaseHelper.Connector = connector;
            DataSchema.Instance.Load();
            Part part = (Part)DataSchema.Instance.Parts.FindById(2);
            var reports = new Reports.Plugin.Server.ReportsChapter(null, "Report", "Отчеты");
            reports.InitNew();
            reports.Part = part;
            reports.ProductId = System.Guid.NewGuid();
            reports.VersionId = System.Guid.NewGuid();
            reports.ObjectId = reports.VersionId;
            part.Config.DocumentsChapter.Chapters.Add(reports);
            connector.CreateRow(reports, false);
            connector.Disconnect();
        }
        finally
        {
            server.Kill();
            server.WaitForExit();
        }
        server = SetupRun.StartServer(dir);
        try
        {
            DataSchema.Instance.Connector = DatabaseHelper.Connector = SetupRun.Connect();
            DataSchema.Instance.Load();
            Part part = (Part)DataSchema.Instance.Parts.FindById(2);
            var chapters = part.Config.AllChapters.GetAllChapters().Cast<BaseChapter>().ToList();
            Assert.Contains(chapters, c => c is Reports.Plugin.Server.ReportsChapter);
            Assert.Contains(chapters, c => c.Type == "Zakaz");
        }
        finally
        {
            server.Kill();
        }
    }
}
