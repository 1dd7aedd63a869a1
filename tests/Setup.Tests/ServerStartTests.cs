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
}
