/*
 * After its feature is processed, unless the install is an automatic update, ends every running
 * Alneza1CCOMServer process, reporting one message per process, and then registers
 * Alneza1CCOMServer.exe as a COM server.
 */
using System;
using Alneza;
using System.ComponentModel;
using System.ServiceProcess;
using System.Diagnostics;

namespace Setup.Elements
{
    class C1Action:Action
    {
        public override void ExecuteAfter(Feature f, bool install, BackgroundWorker bw)
        {
            if (!SettingsFile.Default.AutomaticUpdate)
            {
                if (Process.GetProcessesByName("Alneza1CCOMServer") != null && Process.GetProcessesByName("Alneza1CCOMServer").Length > 0)
                {
                    Process[] AppProcess = Process.GetProcessesByName("Alneza1CCOMServer");
                    foreach (Process p in AppProcess)
                    {
                        // Kill does not wait for the process to exit; the message is reported as
                        // soon as it is requested.
                        p.Kill();
                        bw.ReportProgress(0, new SetupProcessTag("Закрыт сервер Alneza1CCOMServer", SetupProcessTagType.CompletedMessage));

                    }
                }
                SetupProcess.RegistryComServer("Alneza1CCOMServer.exe");
            }

            base.ExecuteAfter(f, install, bw);
        }
    }
}
