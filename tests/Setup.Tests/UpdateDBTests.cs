using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Calculation.Database;
using Setup;
using Xunit;

[Collection("Setup")]
public class UpdateDBTests
{
    [Fact]
    public void UpdateDBBuildsTheServersDatabaseThroughItsPatchSteps()
    {
        SetupRun.ResetDatabases();
        string install = SetupRun.ServerProgram("server");
        SettingsFile s = SettingsFile.Default;
        s.ClientInstall = false;
        s.INSTALL_NEW = true;
        s.INSTALLLOCATION = install;
        s.SetupTempFolder = install + "SetupTempFolder/";

        System.Collections.Generic.List<string> messages = null;
        Dialogs.Run(() => messages = SetupRun.Run(bw => SetupProcess.UpdateDB(Setup.Elements.SetupData.GetData(), bw)));

        Assert.DoesNotContain(messages, m => m.StartsWith("!"));
        Assert.Contains("Патч БД после обновления", messages);
        using (var connection = new MySqlConnector.MySqlConnection("Server=localhost;User ID=velratro;Database=velratro_setup"))
        {
            connection.Open();
            Assert.Equal("Admin", new MySqlConnector.MySqlCommand("SELECT Caption FROM Users", connection).ExecuteScalar());
        }
    }

    /// <summary>
    /// The database step loads a part holding a chapter of a server plugin's type: it loads the install's server plugins
    /// first, as the server's start does (else "Specified cast is not valid"). It runs in a domain of its own, where no
    /// other test has registered the plugin's types.
    /// </summary>
    [Fact]
    public void UpdateDBLoadsAPartWithAPluginsChapter()
    {
        SetupRun.ResetDatabases();
        string dir = SetupRun.ServerProgram("plugin-db");
        Directory.CreateDirectory(dir + "Plugins");
        File.Copy(dir + "Reports.Plugin.Server.dll", dir + "Plugins/Reports.Plugin.Server.dll");
        Process server = SetupRun.StartServer(dir);
        try
        {
            RemoteConnector connector = SetupRun.Connect();
            // ServerStartTests registers the plugin's types in this process too.
            if (!DataTypes.GetTypes().ContainsValue(typeof(Reports.Plugin.Server.ReportsChapter)))
                new Reports.Plugin.Server.ReportsPluginServer().InitPlugin();
            DataSchema.Instance.Connector = DatabaseHelper.Connector = connector;
            DataSchema.Instance.Load();
            Part part = (Part)DataSchema.Instance.Parts.FindById(2);
            var reports = new Reports.Plugin.Server.ReportsChapter(null, "Report", "Отчеты");
            reports.InitNew();
            reports.Part = part;
            reports.ProductId = Guid.NewGuid();
            reports.ObjectId = reports.VersionId = Guid.NewGuid();
            part.Config.DocumentsChapter.Chapters.Add(reports);
            connector.CreateRow(reports, false);
            connector.Disconnect();
        }
        finally
        {
            server.Kill();
            server.WaitForExit();
        }

        AppDomain domain = AppDomain.CreateDomain("updatedb", null, new AppDomainSetup { ApplicationBase = SetupRun.Program });
        try
        {
            domain.SetData("dir", dir);
            domain.DoCallBack(UpdateDB);
            Assert.Equal(new string[0], (string[])domain.GetData("errors"));
        }
        finally
        {
            AppDomain.Unload(domain);
        }
    }

    private static void UpdateDB()
    {
        string dir = (string)AppDomain.CurrentDomain.GetData("dir");
        SettingsFile s = SettingsFile.Default;
        s.INSTALL_NEW = false;
        s.INSTALLLOCATION = dir;
        s.SetupTempFolder = dir + "SetupTempFolder/";
        List<string> messages = null;
        Dialogs.Run(() => messages = SetupRun.Run(bw => SetupProcess.UpdateDB(Setup.Elements.SetupData.GetData(), bw)));
        AppDomain.CurrentDomain.SetData("errors", messages.Where(m => m.StartsWith("!")).ToArray());
    }
}
