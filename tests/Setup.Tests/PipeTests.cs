using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Setup;
using Xunit;

[Collection("Setup")]
public class PipeTests
{
    /// <summary>
    /// A server install finds the running VelraTro.exe (a mono process under Mono), lists its connected users
    /// through the server's pipe and closes it there (SetupProcess.StartSetup). It closes every VelraTro.exe of
    /// the machine, as the setup does: run alone (CI runs one test project at a time).
    /// </summary>
    [Fact]
    public void SetupClosesTheRunningServerThroughItsPipe()
    {
        SetupRun.ResetDatabases();
        Process server = SetupRun.StartServer(SetupRun.ServerProgram("pipe-server"));
        try
        {
            SetupRun.Connect();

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

    /// <summary>
    /// A running client (under Mono a mono process whose command line runs Alneza.exe) is killed before files are replaced.
    /// </summary>
    [Fact]
    public void SetupClosesTheRunningClient()
    {
        Process client = Process.Start(new ProcessStartInfo("mono", "\"" + SetupRun.Program + "Alneza.exe\"") { UseShellExecute = false, WorkingDirectory = SetupRun.Program });
        try
        {
            Assert.False(client.WaitForExit(3000));
            File.Delete(SetupRun.Program + "InstallLog.xml");
            MainForm.Instance = new MainForm();
            SettingsFile.Default.ClientInstall = true;
            SettingsFile.Default.AutomaticUpdate = false;
            Dialogs.Run(() => SetupRun.Run(bw => SetupProcess.StartSetup(Setup.Elements.SetupData.GetData(), bw)));

            Assert.True(client.WaitForExit(10000));
        }
        finally
        {
            if (!client.HasExited)
                client.Kill();
        }
    }
}
