using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Calculation.Database;
using Calculation.Service;
using Xunit;

[Collection("Setup")]
public class PipeTests
{
    private static bool PortOpen(int port)
    {
        try
        {
            using (var client = new TcpClient())
            {
                client.Connect("127.0.0.1", port);
                return true;
            }
        }
        catch (SocketException)
        {
            return false;
        }
    }

    /// <summary>
    /// Setup's pipe exchange with a running server (SetupProcess.StartSetup): command 1 lists the users
    /// connected to it, command 2 is agreed to with 1 and closes it.
    /// </summary>
    [Fact]
    public void ServerListsItsUsersAndClosesOnSetupsPipe()
    {
        SetupRun.ResetDatabases();
        string dir = SetupRun.ServerProgram("pipe-server");
        var start = new ProcessStartInfo("mono", "\"" + dir + "VelraTro.exe\" -silent") { UseShellExecute = false, WorkingDirectory = dir };
        start.EnvironmentVariables["MONO_IOMAP"] = "all";
        Process server = Process.Start(start);
        try
        {
            DateTime deadline = DateTime.Now.AddSeconds(180);
            while (!PortOpen(SetupRun.Port + 101))
            {
                Assert.False(server.HasExited || DateTime.Now > deadline, "VelraTro.exe did not start");
                Thread.Sleep(500);
            }
            global::Service.ApplicationOptions.Address = "127.0.0.1";
            global::Service.ApplicationOptions.Port = SetupRun.Port;
            DataTypesRegister.RegisterTypes();
            DataSchema.Instance = new DataSchema();
            Assert.True(new RemoteConnector(null).Connect("Admin", "<default-admin-password>", true));

            var pipe = new GARVARENCommon.PipeClient();
            DObject users = DObject.Load(pipe.Send(new byte[] { 1 }, "VelraTroClose_" + server.Id, 0));
            Assert.Equal(new[] { "Admin" }, users.Childs.Select(u => Convert.ToString(u.GetValue("Name"))));
            Assert.Equal(new byte[] { 1 }, pipe.Send(new byte[] { 2 }, "VelraTroClose_" + server.Id, 0));
            Assert.True(server.WaitForExit(30000));
        }
        finally
        {
            if (!server.HasExited)
                server.Kill();
        }
    }
}
