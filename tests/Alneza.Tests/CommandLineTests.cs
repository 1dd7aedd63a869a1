using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Calculation.Service;
using Xunit;

/// <summary>
/// Alneza.exe itself, started from the command line against the fixture's server.
/// </summary>
[Collection("client")]
public class CommandLineTests
{
    private static Process StartClient(string args)
    {
        var start = new ProcessStartInfo("mono", "\"" + Path.Combine(ClientFixture.Folder, "Alneza.exe") + "\" " + args) { UseShellExecute = false, WorkingDirectory = ClientFixture.Folder };
        start.EnvironmentVariables["MONO_IOMAP"] = "all";
        return Process.Start(start);
    }

    private static string Log()
    {
        return string.Concat(Directory.GetFiles(ClientFixture.Folder, "alneza.log", SearchOption.AllDirectories).Select(File.ReadAllText));
    }

    [Fact]
    public void WindowlessClientKeepsRunningAndTakesTheArgumentOfASecondStart()
    {
        foreach (string log in Directory.GetFiles(ClientFixture.Folder, "alneza.log", SearchOption.AllDirectories))
            File.Delete(log);
        Process first = StartClient("/showui=false /username=Admin /password=" + ClientFixture.AdminPassword + " /md5=true /partid=2");
        try
        {
            ClientFixture.WaitForPort(new ConnectOptions().PortClient, 120);
            for (int i = 0; i < 120 && !Log().Contains("ConnectionGuid"); i++)
                Thread.Sleep(500);
            Assert.Contains("ConnectionGuid", Log());

            Process second = StartClient("/user=second");
            Assert.True(second.WaitForExit(60000));
            for (int i = 0; i < 20 && !Log().Contains("ExecuteArg /user=second"); i++)
                Thread.Sleep(500);
            Assert.Contains("ExecuteArg /user=second", Log());
            Assert.False(first.HasExited);
        }
        finally
        {
            if (!first.HasExited)
                first.Kill();
        }
    }
}
