using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Calculation;
using Calculation.Database;
using Xunit;

/// <summary>
/// The configurator of the production part: chapters, properties, settings, briefcase, undo and save.
/// </summary>
[Collection("client")]
public class ConfiguratorTests
{
    private readonly ClientFixture fixture;
    private readonly MainForm form;

    public ConfiguratorTests(ClientFixture fixture)
    {
        this.fixture = fixture;
        form = fixture.LoggedIn();
        fixture.Explorer();
    }

    // A configuration saved with its copies reloaded asks the watchdog (ServerRestarter.exe) to restart the server: the
    // call reaches it (without it the proxy's call fails) and comes back with what it could not do here (no Windows services).
    [Fact]
    public void SavedConfigurationAsksTheWatchdogToRestartTheServer()
    {
        var start = new ProcessStartInfo("mono", "\"" + Path.Combine(ClientFixture.Folder, "ServerRestarter.exe") + "\"") { UseShellExecute = false, WorkingDirectory = ClientFixture.Folder };
        start.EnvironmentVariables["MONO_IOMAP"] = "all";
        Process watchdog = Process.Start(start);
        try
        {
            ClientFixture.WaitForPort(fixture.Port + 102, 60);
            Part part = DataSchema.Instance.ActivePart;
            Version version = part.Config.AllChapters.ConfigVersion;
            Dialogs.AnswerMessage(DialogResult.Yes);
            Dialogs.Run(() => part.SaveConfig());
            Assert.NotEqual(version, part.Config.AllChapters.ConfigVersion);
        }
        finally
        {
            watchdog.Kill();
        }
    }
}
