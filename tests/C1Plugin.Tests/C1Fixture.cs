using System.IO;
using Xunit;

// One client per process: the main window, the schema and the connector are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

[CollectionDefinition("c1")]
public class C1Collection : ICollectionFixture<C1Fixture>
{
}

/// <summary>
/// The client with the 1C plugin in its Plugins folder, against its own server and databases.
/// </summary>
public class C1Fixture : ClientFixture
{
    public C1Fixture() : base(35400, "velratro_c1")
    {
        // Mono's file dialogs open in the desktop folder and stop on a message when it is missing (a fresh home)
        Directory.CreateDirectory(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop));
    }

    protected override void AddPlugins(string folder)
    {
        File.Copy(Path.Combine(Folder, "C1Plugin.Client.dll"), Path.Combine(folder, "C1Plugin.Client.dll"));
    }
}
