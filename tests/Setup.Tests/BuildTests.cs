using System.IO;
using Microsoft.Deployment.Compression.Cab;
using Setup;
using Xunit;

[Collection("Setup")]
public class BuildTests
{
    [Fact]
    public void BuildFormsTheSetupDataOfAFolder()
    {
        string setupFolder = SetupRun.NewFolder("build");
        SettingsFile.Default.SourceDir = SetupRun.Program;
        SettingsFile.Default.SetupFolder = setupFolder;
        SettingsFile.Default.SetupDataFolder = setupFolder + "SetupData/";

        var missing = Assert.Throws<FileNotFoundException>(() => SetupRun.Run(bw => new SetupBuilder().Build(bw)));

        Assert.Contains("VelraTroService.exe", missing.Message);
        Assert.Equal(File.ReadAllBytes(SetupRun.Program + "Database.dll"), File.ReadAllBytes(setupFolder + "SetupData/Database.dll"));
        // The cabinet a server install unpacks holds the same files.
        string unpacked = SetupRun.NewFolder("build-unpacked");
        new CabInfo(setupFolder + "pack.cab").Unpack(unpacked);
        Assert.Equal(Directory.GetFiles(setupFolder + "SetupData").Length, Directory.GetFiles(unpacked).Length);
        Assert.Equal(File.ReadAllBytes(SetupRun.Program + "Database.dll"), File.ReadAllBytes(unpacked + "Database.dll"));
    }
}
