/*
 * Guards and finishes the GARVAREN client feature: ExecuteBefore refuses to go on while an
 * IMClient process runs, and ExecuteAfter, unless the install is an automatic update, registers
 * GARVARENComVelraTro.exe as a COM server, reporting and rethrowing any failure.
 */
using Alneza;
using Setup.Elements;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;


namespace Setup.Elements
{
    class GARVARENAction:Action
    {
        public override void ExecuteAfter(Feature f, bool install, BackgroundWorker bw)
        {
            if (!SettingsFile.Default.AutomaticUpdate)
            {
                try
                {
                    string garvarenPath = @"C:\Program Files\GARVAREN\Client";
                    if (!System.IO.Directory.Exists(garvarenPath))
                    {
                        garvarenPath = @"D:\GARVAREN\Client";
                    }
                    if (!System.IO.Directory.Exists(garvarenPath))
                    {
                        garvarenPath = @"C:\GARVAREN\Client";

                    }
                    SetupProcess.RegistryComServer("GARVARENComVelraTro.exe");
                }
                catch (Exception e)
                {
                    // The failure is logged with its stack trace and reported as an error whose
                    // tooltip holds the trace, then rethrown so the caller still sees it and the
                    // base call is skipped.
                    LogManager.AddLine(e.Message + System.Environment.NewLine + e.StackTrace);
                    bw.ReportProgress(0, new SetupProcessTag(e.Message, SetupProcessTagType.ErrorMessage) { ToolTip = e.StackTrace });
                    throw;
                }
            }
            base.ExecuteAfter(f, install, bw);
        }
        public override void ExecuteBefore(Feature f, bool install, BackgroundWorker bw)
        {
            // Any running IMClient process throws before the base call, so nothing goes on while
            // the client is open.
            if (Process.GetProcessesByName("IMClient") != null && Process.GetProcessesByName("IMClient").Length > 0)
            {
                throw new Exception("Необходимо закрыть клиент GARVAREN");
            }

            base.ExecuteBefore(f, install, bw);

        }

    }
}
