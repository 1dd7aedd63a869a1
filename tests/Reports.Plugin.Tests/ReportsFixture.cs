using System.Reflection;
using Calculation;
using Calculation.Database;
using Service;

/// <summary>
/// The client fixture on the port and databases of the reports tests, with the reports plugins loaded: the server's
/// from Plugins beside VelraTro.exe, the client's from the output folder, which becomes the client's plugins folder.
/// </summary>
[Xunit.CollectionDefinition("reports")]
public class ReportsCollection : Xunit.ICollectionFixture<ReportsFixture>
{
}

public class ReportsFixture : ClientFixture
{
    public ReportsFixture() : base(35600, "velratro_reports")
    {
        ApplicationOptions.PluginsPath = Folder;
        // the program's own loading of Plugins\*.Client.dll, as the main window does at its start
        typeof(MainForm).GetMethod("LoadPlugins", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
    }

    /// <summary>
    /// Logged in, with the production part open.
    /// </summary>
    public Part OpenPart()
    {
        LoggedIn();
        if (DataSchema.Instance.ActivePart?.Id != SystemConsts.ProizvodstvoPart)
            AlnezaClient.OpenPart(SystemConsts.ProizvodstvoPart);
        return DataSchema.Instance.ActivePart;
    }
}
