using System;
using System.Diagnostics;
using System.IO;

namespace AlnezaAutoUpdater
{
    /// <summary>
    /// The client's updater. Alneza.exe starts it with "<server's setup folder>;<program folder>;<log folder>\" when its
    /// install version differs from the server's, and exits. The server's ClientSetup.exe updates the program folder
    /// (AutomaticUpdate: the server's files, this updater saved as AlnezaAutoUpdaterNew.exe, the server's install version
    /// in the client's install log); then Alneza.exe starts again.
    /// </summary>
    static class Program
    {
        static string log;

        static void Main(string[] args)
        {
            string[] folders = args[0].Split(';');
            string setupFolder = Path.GetFullPath(folders[0]);
            string programFolder = Path.GetFullPath(folders[1]);
            log = Path.Combine(folders[2], "autoupdater.log");
            try
            {
                Log("Обновление " + programFolder + " из " + setupFolder);
                // The folder's closing separator doubled before the quote, as Alneza.exe passes its folders.
                var setup = Process.Start(new ProcessStartInfo(Path.Combine(setupFolder, "ClientSetup.exe"), string.Format("AutomaticUpdate=True \"INSTALLLOCATION={0}\\\\\"", programFolder.TrimEnd('\\', '/')))
                {
                    UseShellExecute = false,
                    WorkingDirectory = setupFolder
                });
                setup.WaitForExit();
                Log("ClientSetup.exe завершен, код " + setup.ExitCode);
            }
            catch (Exception ex)
            {
                Log(ex.ToString());
            }
            Log("Запуск Alneza.exe");
            Process.Start(new ProcessStartInfo(Path.Combine(programFolder, "Alneza.exe")) { UseShellExecute = false, WorkingDirectory = programFolder });
        }

        static void Log(string text)
        {
            File.AppendAllText(log, DateTime.Now + " " + text + Environment.NewLine);
        }
    }
}
