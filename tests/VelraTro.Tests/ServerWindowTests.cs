using System.IO;
using Calculation.Database;
using Calculation.Service;
using Xunit;

/// <summary>
/// The server window's jobs and the idle connection check, on the window's own server (ServerWindowFixture).
/// </summary>
[Collection("VelraTro server")]
public class ServerWindowTests : IClassFixture<ServerWindowFixture>
{
    private readonly ServerWindowFixture window;

    public ServerWindowTests(ServerWindowFixture window)
    {
        this.window = window;
    }

    [Fact]
    public void ConnectionListShowsTheClientAndCloseDropsIt()
    {
        string error;
        Assert.NotNull(window.Connect(out error));
        string[] users = window.Window.Connections();
        // the Admin is listed as "Система", as User names it
        Assert.Contains("Система", users);

        Assert.Equal(users.Length - 1, window.Window.CloseLastConnection());
        Assert.Equal(users.Length - 1, window.Window.Connections().Length);
    }

    [Fact]
    public void ApplyStoresTheAdminPasswordAndTheConnectionSettings()
    {
        // no DB password: the test database's user has none, and new sessions open the database with the stored one
        window.Window.Apply("новый пароль", "velratro", "", "34850");
        window.AdminPassword = "новый пароль";
        window.AdminPasswordIsMD5 = false;

        string error;
        Assert.True(window.Connect("новый пароль", false, out error) != null, error);
        Assert.Null(window.Connect("<default-admin-password>", true, out error));
        Assert.Contains("Неверный пароль", error);

        var doc = new System.Xml.XmlDocument();
        doc.Load(Path.Combine(window.Directory, "VelraTro.exe.config"));
        System.Func<string, string> value = name => IxsafenSettingProviderHelper.FindSettingInXML(doc, "CalculationServer", name).SelectSingleNode("value").InnerText;
        Assert.Equal(Password.MD5Crypt("новый пароль"), value("UserPassword"));
        Assert.Equal("velratro", value("DatabaseUserName"));
        Assert.Equal("34850", value("Port"));
    }

    [Fact]
    public void DebugModeBoxSwitchesTheServersDebugMode()
    {
        Assert.True(window.Window.SetDebugMode(true));
        Assert.False(window.Window.SetDebugMode(false));
    }

    [Fact]
    public void UpdateConfigurationRecreatesAMissingChapterTable()
    {
        using (var connection = ServerFixture.Open("velratro_test_window"))
            new MySqlConnector.MySqlCommand("DROP TABLE CH_2_Sotrudnik", connection).ExecuteNonQuery();
        window.Window.UpdateConfiguration();
        Assert.Equal(1L, ServerFixture.Scalar("SELECT COUNT(*) FROM information_schema.TABLES WHERE TABLE_SCHEMA = 'velratro_test_window' AND TABLE_NAME = 'CH_2_Sotrudnik'", "velratro_test_window"));
    }

    [Fact]
    public void RestoreOfABackupBringsBackADeletedRow()
    {
        // the default backup folder is DataBase beside the program
        Directory.CreateDirectory(Path.Combine(window.Directory, "DataBase"));
        string file = window.Window.BackUpEmployeeAndDelete("Восстановленный").Replace('\\', '/');
        System.Func<long> count = () => (long)ServerFixture.Scalar("SELECT COUNT(*) FROM CH_2_Sotrudnik WHERE Name = 'Восстановленный'", "velratro_test_window");
        Assert.Equal(0L, count());

        Assert.Equal("Информация", window.Window.Restore(file));
        Assert.Equal(1L, count());
        // the server goes on serving
        string error;
        Assert.True(window.Connect(out error) != null, error);
    }

    [Fact]
    public void TrayMenuHidesAndShowsTheWindow()
    {
        Assert.False(window.Window.TrayMenu("Скрыть"));
        Assert.True(window.Window.TrayMenu("Отобразить"));
    }

    /// <summary>
    /// The server's timer drops sessions unused for more than 10 minutes and closes their database connection.
    /// </summary>
    [Fact]
    public void IdleCheckDropsAConnectionAfterTenMinutes()
    {
        string error;
        Assert.NotNull(window.Connect(out error));
        bool disconnected;
        int count = window.Window.CheckIdle(9, out disconnected);
        Assert.True(count > 0);

        Assert.Equal(0, window.Window.CheckIdle(11, out disconnected));
        Assert.True(disconnected);
    }

    [Fact]
    public void ImportBringsAnExportedRowBackIntoTheDatabase()
    {
        string file = Path.Combine(Path.GetTempPath(), "velratro-window" + Calculation.Controls.Service.ObjectsIEManager.Extension);
        window.Window.ExportEmployee("Сидоров", file);
        string count = "SELECT COUNT(*) FROM CH_2_Sotrudnik WHERE Name = 'Сидоров'";
        Assert.Equal(0L, ServerFixture.Scalar(count, "velratro_test_window"));

        window.Window.Import(file);
        Assert.Equal(1L, ServerFixture.Scalar(count, "velratro_test_window"));
    }

    [Fact]
    public void ShrinkRunsWithoutErrorAndTheDatabaseStillServes()
    {
        Assert.Null(window.Window.Shrink());
        string error;
        Assert.True(window.Connect(out error) != null, error);
    }

    [Fact]
    public void SetLinksNotAbstractClearsTheAbstractTypeOnly()
    {
        Assert.Equal(new[] { LinkTemplateType.General, LinkTemplateType.General }, window.Window.SetLinksNotAbstract());
    }

    [Fact]
    public void ServerPluginFromThePluginsFolderIsLoadedAndInitialized()
    {
        Assert.Contains("TestServerPlugin True", window.Window.Plugins());
    }
}
