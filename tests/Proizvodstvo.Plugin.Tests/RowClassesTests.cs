using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Xunit;

[Collection("production server")]
public class RowClassesTests
{
    private readonly ProductionServerFixture server;

    public RowClassesTests(ProductionServerFixture server)
    {
        this.server = server;
    }

    /// <summary>
    /// A second server on the fixture's database, which holds the production part, from a folder without Part_2.dll
    /// (as a new install) builds the part's enums into the Part_2.dll it serves.
    /// </summary>
    [Fact]
    public void ServerStartedOnThePartWithoutPart2BuildsItsEnums()
    {
        server.OpenClient();
        string dir = Path.Combine(Path.GetTempPath(), "velratro-prod-new-install");
        if (Directory.Exists(dir))
            Directory.Delete(dir, true);
        Directory.CreateDirectory(Path.Combine(dir, "Plugins"));
        foreach (string file in Directory.GetFiles(ProductionServerFixture.Folder))
            if (file.EndsWith(".dll") || file.EndsWith(".exe") || file.EndsWith(".config"))
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
        File.Copy(Path.Combine(dir, "Proizvodstvo.Plugin.Server.dll"), Path.Combine(dir, "Plugins", "Proizvodstvo.Plugin.Server.dll"));
        string config = Path.Combine(dir, "VelraTro.exe.config");
        File.WriteAllText(config, File.ReadAllText(config).Replace("<value>35800</value>", "<value>35860</value>"));
        var start = new ProcessStartInfo("mono", "\"" + Path.Combine(dir, "VelraTro.exe") + "\" -silent") { UseShellExecute = false, WorkingDirectory = dir };
        start.EnvironmentVariables["MONO_IOMAP"] = "all";
        Process copy = Process.Start(start);
        try
        {
            string log = Path.Combine(dir, "Project", "velratro.log");
            DateTime deadline = DateTime.Now.AddSeconds(180);
            while (!File.Exists(log) || !File.ReadAllText(log).Contains("Запустили сервер"))
            {
                Assert.True(DateTime.Now < deadline && !copy.HasExited, "the second server did not start");
                System.Threading.Thread.Sleep(500);
            }
        }
        finally
        {
            copy.Kill();
        }
        Assembly part2 = Assembly.ReflectionOnlyLoad(File.ReadAllBytes(Path.Combine(dir, "Project", "Part_2.dll")));
        Assert.NotNull(part2.GetType("Proizvodstvo.Enums.Enum_Smena").GetField("Smena1"));
        Assert.NotNull(part2.GetType("Proizvodstvo.Enums.Enum_StartOper").GetField("Start"));
        Assert.NotNull(part2.GetType("Proizvodstvo.Enums.Enum_NextOper").GetField("Alternative"));
    }
}
