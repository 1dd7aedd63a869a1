using System.Linq;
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
}
