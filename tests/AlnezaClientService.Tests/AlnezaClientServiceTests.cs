using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

public class AlnezaClientServiceTests
{
    [Fact]
    public void ServiceStartsWindowlessClientAndStopsIt()
    {
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        try
        {
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AlnezaClientService.exe"), Path.Combine(dir, "AlnezaClientService.exe"));
            File.WriteAllText(Path.Combine(dir, "VelraTro.exe.config"),
                "<configuration><userSettings><CalculationServer.Properties.Settings><setting name=\"UserPassword\" serializeAs=\"String\"><value>0cc175b9c0f1b6a831c399e269772661</value></setting></CalculationServer.Properties.Settings></userSettings></configuration>");
            // The client stand-in records its pid and arguments, then waits.
            string client = Path.Combine(dir, "Alneza.exe");
            File.WriteAllText(client, "#!/bin/sh\necho $$ \"$@\" > \"" + dir + "/client.txt\"\nexec sleep 120\n");
            Process.Start("chmod", "+x \"" + client + "\"").WaitForExit();

            var start = new ProcessStartInfo("mono-service", "-l:\"" + dir + "/service.lock\" -d:\"" + dir + "\" AlnezaClientService.exe") { UseShellExecute = false, WorkingDirectory = dir };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            Process.Start(start).WaitForExit();

            string clientFile = Path.Combine(dir, "client.txt");
            DateTime deadline = DateTime.Now.AddSeconds(40);
            while (!(File.Exists(clientFile) && File.ReadAllText(clientFile).EndsWith("\n")) && DateTime.Now < deadline)
                Thread.Sleep(200);
            string[] line = File.ReadAllText(clientFile).Trim().Split(new[] { ' ' }, 2);
            Assert.Equal("/showui=false /username=Admin /password=0cc175b9c0f1b6a831c399e269772661 /md5=true /partid=2 /serverprocess=true", line[1]);

            Process.Start("kill", File.ReadAllText(Path.Combine(dir, "service.lock")).Trim()).WaitForExit();
            deadline = DateTime.Now.AddSeconds(20);
            while (Directory.Exists("/proc/" + line[0]) && DateTime.Now < deadline)
                Thread.Sleep(200);
            Assert.False(Directory.Exists("/proc/" + line[0]));
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }
}
