using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Calculation.Interfaces;
using ServerRestarter;
using Xunit;
using Zyan.Communication;
using Zyan.Communication.Protocols.Tcp;

public class ServerRestarterTests
{
    [Fact]
    public void HostsRestartServiceOnServerPortPlus102()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int restartPort = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        string dir = AppDomain.CurrentDomain.BaseDirectory;
        File.WriteAllText(Path.Combine(dir, "VelraTro.exe.config"),
            "<configuration><userSettings><CalculationServer.Properties.Settings><setting name=\"Port\" serializeAs=\"String\"><value>"
            + (restartPort - 102) + "</value></setting></CalculationServer.Properties.Settings></userSettings></configuration>");
        var start = new ProcessStartInfo("mono", "\"" + Path.Combine(dir, "ServerRestarter.exe") + "\"") { UseShellExecute = false };
        start.EnvironmentVariables["MONO_IOMAP"] = "all";

        using (Process restarter = Process.Start(start))
        {
            try
            {
                IRestartService restartService = new ZyanConnection("tcpex://localhost:" + restartPort + "/RemoteRestarterService",
                    new TcpDuplexClientProtocolSetup()).CreateProxy<IRestartService>();
                string result = null;
                DateTime deadline = DateTime.Now.AddSeconds(30);
                while (result == null)
                {
                    try
                    {
                        result = restartService.Start(false, true);
                    }
                    catch (Exception) when (DateTime.Now < deadline && !restarter.HasExited)
                    {
                        Thread.Sleep(200);
                    }
                }

                // No service manager under Mono: the error comes back in the result, the restarter keeps running.
                Assert.Contains("ServiceController.GetServices", result);
                Assert.False(restarter.HasExited);
            }
            finally
            {
                restarter.Kill();
            }
        }
    }

    [Fact]
    public void CheckLoopTellsWhetherServerProcessRuns()
    {
        string fakeServer = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "VelraTro");
        Directory.CreateDirectory(Path.GetDirectoryName(fakeServer));
        File.Copy("/bin/sleep", fakeServer);
        Type type = typeof(ProgramApplicationContext).Assembly.GetType("ServerRestarter.RestartService");
        object service = type.GetProperty("Instance").GetValue(null);
        Func<bool> serverExist = () =>
        {
            // A process of another test that exits while the list is read makes ProcessName throw: read again.
            for (int i = 0; ; i++)
            {
                try { return (bool)type.GetMethod("ServerExist").Invoke(service, null); }
                catch (System.Reflection.TargetInvocationException e) when (e.InnerException is InvalidOperationException && i < 5) { }
            }
        };
        try
        {
            using (Process server = Process.Start(fakeServer, "60"))
            {
                Assert.True(serverExist());
                server.Kill();
                server.WaitForExit();
            }
            Assert.False(serverExist());
        }
        finally
        {
            Directory.Delete(Path.GetDirectoryName(fakeServer), true);
        }
    }
    /// <summary>
    /// Under Mono the server is a mono process whose command line runs VelraTro.exe.
    /// </summary>
    [Fact]
    public void CheckLoopSeesTheServerRunUnderMono()
    {
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        var compiled = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(new System.CodeDom.Compiler.CompilerParameters
            { GenerateExecutable = true, OutputAssembly = Path.Combine(dir, "VelraTro.exe") }, "class P { static void Main() { System.Threading.Thread.Sleep(60000); } }");
        Assert.False(compiled.Errors.HasErrors);
        Type type = typeof(ProgramApplicationContext).Assembly.GetType("ServerRestarter.RestartService");
        object service = type.GetProperty("Instance").GetValue(null);
        try
        {
            using (Process server = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(dir, "VelraTro.exe") + "\"") { UseShellExecute = false }))
            {
                Thread.Sleep(1000);
                try
                {
                    Assert.True((bool)type.GetMethod("ServerExist").Invoke(service, null));
                }
                finally
                {
                    server.Kill();
                }
            }
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }
}
