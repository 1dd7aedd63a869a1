using System;
using System.IO;
using Calculation;
using Calculation.Database;
using Service;

[Xunit.CollectionDefinition("screens")]
public class ScreensCollection : Xunit.ICollectionFixture<ScreensFixture>
{
}

/// <summary>
/// The server with the production server plugin, which gives part 2 its configuration (work calendars among it) before it
/// starts its mobile server.
/// </summary>
public class ScreensFixture : ClientFixture
{
    private const int MobilePort = 36450;

    public ScreensFixture() : base(36400, WithMobilePort("velratro_screens")) { }

    private static string WithMobilePort(string database)
    {
        File.WriteAllText(Path.Combine(Folder, "Plugins", "Proizvodstvo.Plugin.Server.options"), "PORT=" + MobilePort + Environment.NewLine);
        return database;
    }

    // Before the main window logs in: the part is configured once the mobile server listens.
    protected override void AddPlugins(string folder)
    {
        WaitForPort(MobilePort, 180);
        base.AddPlugins(folder);
    }

    // The production part, open as the active one.
    public MainForm Opened()
    {
        LoggedIn();
        if (DataSchema.Instance.ActivePart?.Id != SystemConsts.ProizvodstvoPart)
            AlnezaClient.OpenPart(SystemConsts.ProizvodstvoPart);
        return Form;
    }
}
