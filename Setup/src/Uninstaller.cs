/*
 * Removes an installed copy after the user confirms in a Yes/No box. It treats the parent of the
 * setup program's current directory as the install root and stores it in the install settings. It
 * then kills running Alneza processes, removes the service, and deletes the root's contents. Last,
 * it deletes the per-install document and start-menu folders. Uninstall returns false when the
 * user declines. Failures while emptying the install root are shown in message boxes and do not
 * stop it.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;

namespace Setup
{
    public class Uninstaller
    {
        public bool Uninstall()
        {
            DialogResult res = MessageBox.Show("Вы уверены что хотите удалить приложение?", "Предупреждение", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

            if (res != DialogResult.Yes)
                return false;
            string srcFilename = SetupProcess.GetCurrentDirectory() + "\\InstallLog.xml";

            SetupLog log = new Setup.SetupLog(srcFilename);
            DirectoryInfo thisDir = new DirectoryInfo(SetupProcess.GetCurrentDirectory());

            // The root and folder name come from the parent of the current directory; e.g. a
            // current directory C:\Apps\Prod\Setup gives INSTALLLOCATION C:\Apps\Prod and
            // INSTALLFOLDER Prod, and every deletion below is built from these values.
            SettingsFile.Default["INSTALLLOCATION"] = thisDir.Parent.FullName;
            SettingsFile.Default["INSTALLFOLDER"] = thisDir.Parent.Name;

            // Under a debugger, execution pauses here, before any process is killed or any file is
            // deleted.
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }

            // Copies named "Alneza" are killed before the service is removed and the files are
            // deleted, because files held open by a running copy cannot be deleted.
            Process[] pList = Process.GetProcesses();
            foreach (Process proc in pList)
            {
                string processName;
                try
                {
                    processName = proc.ProcessName;
                }
                catch (InvalidOperationException)
                {
                    // The process has exited since the list was taken.
                    continue;
                }
                if (SetupProcess.IsProgramProcess(proc, processName, "Alneza"))
                {
                    // HasExited is checked again because the process can end between reading its
                    // name and the call to Kill.
                    if (!proc.HasExited)
                        proc.Kill();
                }
            }

            // The service is removed only after the program's processes are gone and before its
            // files are deleted.
            SetupProcess.UninstallService();

            DirectoryInfo sdd = new DirectoryInfo(SettingsFile.Default.INSTALLLOCATION);
            // A failure here is reported like the folder deletions below, so one locked file
            // in the install root does not stop the whole uninstall.
            foreach (FileInfo file in sdd.GetFiles())
            {
                try
                {
                    file.Delete();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Ошибка удаления файла " + file.FullName + Environment.NewLine + ex.Message);
                }
            }
            // Every subfolder except Setup is deleted with all its contents. Setup itself is
            // emptied of its subfolders and of every file other than LocalSetup.exe and Setup.exe,
            // so those two programs stay in place.
            foreach (DirectoryInfo dir in sdd.GetDirectories())
            {

                if (dir.Name != "Setup")
                {
                    try
                    {
                        dir.Delete(true);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Ошибка удаления папки " + dir.FullName + Environment.NewLine + ex.Message);
                    }
                }
                else
                {
                    foreach (DirectoryInfo inDir in dir.GetDirectories())
                    {
                        try
                        {
                            inDir.Delete(true);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show("Ошибка удаления папки " + inDir.FullName + Environment.NewLine + ex.Message);
                        }

                    }
                    foreach (FileInfo inFile in dir.GetFiles())
                    {
                        if (inFile.Name != "LocalSetup.exe" && inFile.Name != "Setup.exe")
                        {
                            try
                            {
                                inFile.Delete();
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show("Ошибка удаления файла " + inFile.FullName + Environment.NewLine + ex.Message);
                            }
                        }
                    }
                }
            }
            // The per-install data folders are keyed by INSTALLFOLDER, so other installs that sit
            // side by side under the same Alneza folder are left untouched.
            string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\Alneza\\" + SettingsFile.Default.INSTALLFOLDER;
            // Unlike the loops above, an exception from these three deletions is not caught here
            // and leaves Uninstall without returning true.
            if (Directory.Exists(path))
            {
                Directory.Delete(path,true);
            }
            path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Alneza\\" + SettingsFile.Default.INSTALLFOLDER;
            if (Directory.Exists(path))
            {
                Directory.Delete(path,true);
            }
            // The start-menu path puts ProductName between the all-users Programs folder and
            // INSTALLFOLDER.
            path = Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms)+"\\"+SettingsFile.Default.ProductName+"\\"+SettingsFile.Default.INSTALLFOLDER;
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
            // True means the uninstall went ahead, even if some items in the install root could
            // not be deleted.
            return true;
        }
    }
}
