/*
 * Unregisters the COM server executable in two ways at once: it starts regasm.exe with /unregister
 * and echoes its output asynchronously, and meanwhile loads the same file in-process and calls
 * RegistrationServices.UnregisterAssembly. It then waits for regasm to exit, prints any exception
 * message, and waits for a key.
 */
using System;
using System.Reflection;

namespace Uninstall
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                // Redirecting the streams requires UseShellExecute to be false.
                var processStartInfo = new System.Diagnostics.ProcessStartInfo("regasm.exe", "Alneza1CCOMServer.exe /unregister /verbose")
                {
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    RedirectStandardInput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                };

                var p = new System.Diagnostics.Process();
                p.StartInfo = processStartInfo;
                p.ErrorDataReceived += cmd_Error;
                p.OutputDataReceived += cmd_DataReceived;
                p.EnableRaisingEvents = true;

                p.Start();
                // Asynchronous reads can begin only after Start, and each handler receives one
                // line per call.
                p.BeginOutputReadLine();
                p.BeginErrorReadLine();

                var regSrv = new System.Runtime.InteropServices.RegistrationServices();
                // LoadFile needs an absolute path, so the result depends on the directory the
                // program is launched from.
                var _assembly = System.Reflection.Assembly.LoadFile(Environment.CurrentDirectory + "\\Alneza1CCOMServer.exe");
                if (regSrv.UnregisterAssembly(_assembly))
                    Console.WriteLine("Uninnstalled");

                // Waiting only here lets regasm run concurrently with the in-process
                // unregistration.
                p.WaitForExit();
            }
            catch (Exception ex)
            {
                // A missing file or a failed launch ends up here.
                Console.WriteLine(ex.Message);
            }

            Console.ReadKey(true);
        }
        private static void cmd_DataReceived(object sender, System.Diagnostics.DataReceivedEventArgs e)
        {
            // At the end of the stream, e.Data is null, which prints an empty line.
            Console.WriteLine(e.Data);
        }
        private static void cmd_Error(object sender, System.Diagnostics.DataReceivedEventArgs e)
        {
            Console.WriteLine(e.Data);
        }
    }
}
