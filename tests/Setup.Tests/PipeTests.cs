using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Calculation.Database;
using Setup;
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
    /// A server install finds the running VelraTro.exe (a mono process under Mono), lists its connected users
    /// through the server's pipe and closes it there (SetupProcess.StartSetup). It closes every VelraTro.exe of
    /// the machine, as the setup does: run alone (CI runs one test project at a time).
    /// </summary>
    [Fact]
    public void SetupClosesTheRunningServerThroughItsPipe()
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

            // A server's setup, not one started beside a server's install log.
            File.Delete(SetupRun.Program + "InstallLog.xml");
            MainForm.Instance = new MainForm();
            SettingsFile.Default.ClientInstall = false;
            SettingsFile.Default.AutomaticUpdate = false;
            List<string> users = null;
            Dialogs.AnswerMessage(DialogResult.Yes);
            Dialogs.Answer<UsersForm>(DialogResult.Yes, f => users = f.Users);
            Dialogs.Run(() => SetupRun.Run(bw => SetupProcess.StartSetup(Setup.Elements.SetupData.GetData(), bw)));

            Assert.Equal(new[] { "Admin" }, users);
            Assert.True(server.WaitForExit(30000));
            Assert.Equal(0, server.ExitCode); // closed, not killed
        }
        finally
        {
            if (!server.HasExited)
                server.Kill();
        }
    }
}
