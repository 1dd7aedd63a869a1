using System;
using Calculation.Database;
using Calculation.Database.Interfaces;
using Calculation.Interfaces;
using MySqlConnector;
using Service;
using Xunit;

/// <summary>
/// VelraTro.exe -silent on a new, empty database, reached by the client connector over the Zyan stand-in.
/// </summary>
[Collection("VelraTro server")]
public class ServerTests
{
    private readonly ServerFixture server;

    public ServerTests(ServerFixture server)
    {
        this.server = server;
        ApplicationOptions.Address = "127.0.0.1";
        ApplicationOptions.Port = ServerFixture.Port;
        // the client's start-up: its data schema and the types the server's answers are read into
        DataTypesRegister.RegisterTypes();
        DataSchema.Instance = new DataSchema();
    }

    private static object Scalar(string sql)
    {
        using (MySqlConnection connection = ServerFixture.Open("velratro_test"))
            return new MySqlCommand(sql, connection).ExecuteScalar();
    }

    [Fact]
    public void NewDatabaseGetsSchemaAdminAndDefaultConfiguration()
    {
        Assert.Equal("Admin", Scalar("SELECT Caption FROM Users WHERE Id = 1"));
        Assert.Equal(2, Convert.ToInt32(Scalar("SELECT Id FROM Parts")));
        // the root chapter of the default configuration and the users' chapter with its own table
        Assert.Equal(1L, Scalar("SELECT COUNT(*) FROM Objects WHERE ProductId = '" + GuidHelper.AllChapter + "'"));
        Assert.Equal(1L, Scalar("SELECT COUNT(*) FROM information_schema.TABLES WHERE TABLE_SCHEMA = 'velratro_test' AND TABLE_NAME = 'CH_2_Users'"));
        // with its link to the roles, whose chapter is made under it afterwards
        Assert.Equal(1L, Scalar("SELECT COUNT(*) FROM information_schema.COLUMNS WHERE TABLE_SCHEMA = 'velratro_test' AND TABLE_NAME = 'CH_2_Users' AND COLUMN_NAME = 'Role'"));
        // the database of deleted objects gets the system tables too
        using (MySqlConnection connection = ServerFixture.Open("velratro_test_recycler"))
            Assert.Equal(1L, new MySqlCommand("SELECT COUNT(*) FROM information_schema.TABLES WHERE TABLE_SCHEMA = 'velratro_test_recycler' AND TABLE_NAME = 'Objects'", connection).ExecuteScalar());
    }

    [Fact]
    public void AdminConnectsOverLoopbackAndWrongPasswordIsRefused()
    {
        RemoteConnector wrong = new RemoteConnector(null);
        Exception error = Assert.ThrowsAny<Exception>(() => wrong.Connect("Admin", "wrong password"));
        Assert.Contains("Неверный пароль", error.ToString());

        // A new database keeps the Admin's default password, which the server checks as the client sends it.
        RemoteConnector admin = new RemoteConnector(null);
        Assert.True(admin.Connect("Admin", "<default-admin-password>", true));
        Assert.Equal("Admin", admin.CurrentUser.UserCaption);
    }

    private class PingFailingOnce : IPing
    {
        private int calls;
        public bool Ping(string ip, int timeout) { return ++calls > 1; }
    }

    private class CountingWait : Calculation.BaseControls.IWaitProvider
    {
        public int Shown, Hidden;
        public object Form { get; set; }
        public bool Visible { get; set; }
        public void ShowWaitForm(bool fadeIn, string caption = "") { Shown++; }
        public void HideWaitForm(bool fadeOut) { Hidden++; }
    }

    [Fact]
    public void WaitFormShownWhileTheServerIsLostIsHiddenWhenItAnswers()
    {
        RemoteConnector admin = new RemoteConnector(null);
        admin.Connect("Admin", "<default-admin-password>", true);
        CountingWait wait = new CountingWait();
        Platform platform = ApplicationOptions.Platform;
        ServiceProvider.AddService<Calculation.BaseControls.IWaitProvider>(wait);
        ServiceProvider.AddService<IPing>(new PingFailingOnce());
        ApplicationOptions.Platform = Platform.Mobile;
        try
        {
            admin.CheckConnection(new System.Net.Sockets.SocketException());
        }
        finally
        {
            ApplicationOptions.Platform = platform;
            ServiceProvider.AddService<IPing>(null);
            ServiceProvider.AddService<Calculation.BaseControls.IWaitProvider>(null);
        }
        Assert.Equal(1, wait.Shown);
        Assert.Equal(1, wait.Hidden);
    }

    [Fact]
    public void SessionServicesAnswerThroughGetService()
    {
        RemoteConnector admin = new RemoteConnector(null);
        admin.Connect("Admin", "<default-admin-password>", true);

        // the server's version is the client's, so the client does not ask to be updated
        Assert.Equal(typeof(RemoteConnector).Assembly.GetName().Version, admin.GetService<ICurrentVersionService>().GetCurrentVersion());

        DateTime serverTime = admin.GetService<IServerTimeService>().GetServerTime();
        Assert.True(Math.Abs((serverTime - DateTime.Now).TotalMinutes) < 1);

        IUserPropertiesService properties = admin.GetService<IUserPropertiesService>();
        properties.SetProperty(1, "TestKey", "значение");
        Assert.Equal("значение", properties.GetProperty(1, "TestKey"));

        // a counter counts on from what it stored
        ICounterGenerator counters = admin.GetService<ICounterGenerator>();
        Assert.Equal("№001", counters.GenerateCounter("№{T999}", "TestCounter").Value);
        Assert.Equal("№002", counters.GenerateCounter("№{T999}", "TestCounter").Value);

        // the session's debug mode is switched on the server's connector
        IConnectorProperties connectorProperties = admin.GetService<IConnectorProperties>();
        connectorProperties.DebugMode = true;
        Assert.True(connectorProperties.DebugMode);

        // no licence: the server runs unlicensed
        Assert.Equal(LicenseStatus.Invalid, admin.GetService<ILicenseService>().GetLicenseStatus());
    }

    [Fact]
    public void SettingKeepsItsValueWhenANullValueIsRefused()
    {
        RemoteConnector admin = new RemoteConnector(null);
        admin.Connect("Admin", "<default-admin-password>", true);
        IUserPropertiesService properties = admin.GetService<IUserPropertiesService>();
        properties.SetProperty(1, "KeptKey", "старое");

        Assert.ThrowsAny<Exception>(() => properties.SetProperty(1, "KeptKey", null));
        Assert.Equal("старое", properties.GetProperty(1, "KeptKey"));
    }

    [Fact]
    public void BackUpDumpsTheDatabase()
    {
        RemoteConnector admin = new RemoteConnector(null);
        admin.Connect("Admin", "<default-admin-password>", true);
        // the default backup folder is DataBase beside the program
        System.IO.Directory.CreateDirectory(System.IO.Path.Combine(server.Directory, "DataBase"));

        string file = admin.GetService<IBackUpService>().BackUp(true, false, false).Replace('\\', '/');

        Assert.Contains("velratro_test(", file);
        Assert.Contains("CREATE TABLE `Objects`", System.IO.File.ReadAllText(file));
    }
}
