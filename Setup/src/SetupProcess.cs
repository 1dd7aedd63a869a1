/*
 * Runs an installation or update on a background worker and mirrors its status to a shared data
 * file. ProcessSetup fills derived folder settings and opens two InstallLog.xml logs: the one in
 * the setup folder, which is written, and the one beside the running executable, which is only
 * read. It then calls the steps in a fixed order: stop running program processes and services,
 * create directories and registry values, unpack the embedded cab, move or copy feature files,
 * create shortcuts, patch config files, record settings in the log, update the database and
 * finish. The steps share static state (the worker, the temp folder path and both logs), so each
 * step assumes ProcessSetup has set them first. Progress goes to the worker as SetupProcessTag
 * messages, and failures either stop the run or are reported and skipped, depending on the step.
 */
using Microsoft.Deployment.Compression;
using Microsoft.Deployment.Compression.Cab;
using Microsoft.Win32;
using Calculation.Service;
using Setup.Elements;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using File = System.IO.File;
using Directory = System.IO.Directory;

namespace Setup
{
    /// <summary>
    /// All state is static, so every step of a run works on the same logs, worker and temp path,
    /// and concurrent runs in one process would share them too.
    /// </summary>
    class SetupProcess
    {
        /// <summary>
        /// Used both as the name of the unpack folder under the install location and as the
        /// settings key that stores that folder's full path.
        /// </summary>
        const string TempFolder = "SetupTempFolder";
        /// <summary>
        /// Log written during this run; ProcessSetup sets it to SetupLog.Instance before any step
        /// reads or writes its properties, features or files.
        /// </summary>
        static SetupLog newLog;
        /// <summary>
        /// Log shipped beside the running executable; it is read for the client install version and
        /// the client program file list, and is never saved here.
        /// </summary>
        static SetupLog existLog = null;
        static DateTime time;
        /// <summary>
        /// Worker shared with helpers that take no worker parameter, such as
        /// CreateDirectories(Directory) and the CreateShortcut overloads; it stays null until
        /// ProcessSetup assigns it.
        /// </summary>
        static BackgroundWorker bw;
        /// <summary>
        /// Full path of the unpack folder, ending in a separator, since file sources are built as
        /// temp plus the file id.
        /// </summary>
        static string temp;
        #region ?????? ? ?????
        /// <summary>
        /// Reader, writer and stream over the shared status file; ReportMessageToFile opens them
        /// lazily, keeps them open between progress messages and releases them on a completed
        /// message.
        /// </summary>
        static BinaryReader br = null;
        static BinaryWriter bW = null;
        static FileStream file = null;
        /// <summary>
        /// Writes an int at an absolute offset as four little-endian bytes; flushing at once puts
        /// each value into the file before the next seek moves the position.
        /// </summary>
        private static void Write(BinaryWriter bw, int pos, int value)
        {
            bw.Seek(pos, System.IO.SeekOrigin.Begin);
            bw.Write(value);
            bw.Flush();
        }

        /// <summary>
        /// Same as the int overload but writes two bytes, which is how the message lengths are
        /// stored.
        /// </summary>
        private static void Write(BinaryWriter bw, int pos, UInt16 value)
        {
            bw.Seek(pos, System.IO.SeekOrigin.Begin);
            bw.Write(value);
            bw.Flush();
        }

        private static void WriteArray(BinaryWriter bw, int pos, byte[] ar)
        {
            bw.Seek(pos, System.IO.SeekOrigin.Begin);
            bw.Write(ar);
            bw.Flush();
        }
        /// <summary>
        /// The read helpers seek the underlying stream to an absolute offset first, so their
        /// results never depend on where the previous read or write left the position.
        /// </summary>
        private static UInt16 ReadUInt16(BinaryReader br, int pos)
        {
            br.BaseStream.Seek(pos, System.IO.SeekOrigin.Begin);
            return br.ReadUInt16();
        }
        private static Int32 ReadInt32(BinaryReader br, int pos)
        {
            br.BaseStream.Seek(pos, SeekOrigin.Begin);
            return br.ReadInt32();
        }
        private static byte[] ReadArray(BinaryReader br, int pos, int count)
        {
            br.BaseStream.Seek(pos, System.IO.SeekOrigin.Begin);
            return br.ReadBytes(count);
        }
        #endregion
        /// <summary>
        /// Keeps a status record in a fixed layout. A progress message goes in as a UInt16 byte
        /// count at offset 80 followed by its UTF-16 bytes at 82. A completed message goes in as a
        /// count at 70 and bytes at 72, followed by a four-byte zero at offset 0. For example,
        /// "Done" encodes to 8 bytes, so 8 is written at 70 and the text fills offsets 72 to 79.
        /// </summary>
        public static void ReportMessageToFile(string message, bool completed)
        {

            // A failure to open the file is swallowed; the method then only logs the message and
            // writes nothing.
            try
            {
                if (file == null)
                {
                    // FileShare.ReadWrite lets other processes keep the file open while it is
                    // written; OpenOrCreate keeps the existing content, so only the regions
                    // written here change.
                    file = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\Alneza\\D.data", FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                }
            }
            catch
            {

            }
            LogManager.AddLine("ReportMessageToFile " + message + " file != null " + (file!=null));
            if (file != null)
            {
                // Reader and writer are created together over the one stream, so checking the
                // reader alone decides both.
                if (br == null)
                {
                    br = new BinaryReader(file);
                    bW = new BinaryWriter(file);
                }
                if (completed)
                {
                    byte[] msg = Encoding.Unicode.GetBytes(message);
                    // The cast keeps only the low 16 bits of the byte count, so a message of 65536
                    // bytes or more gets a wrapped length.
                    Write(bW, 70, (UInt16)(msg.Length));
                    WriteArray(bW, 72, msg);
                    Write(bW, 0, 0);
                    // Disposing all three and clearing the fields lets the next call reopen the
                    // file from scratch.
                    br.Dispose();
                    bW.Dispose();
                    file.Dispose();
                    br = null;
                    bW = null;
                    file = null;
                }
                else
                {
                    byte[] msg = Encoding.Unicode.GetBytes(message);
                    Write(bW, 80, (UInt16)(msg.Length));
                    WriteArray(bW, 82, msg);

                }

            }
            
        }
        public static string GetCurrentDirectory()
        {
            // Folder of the running setup executable, used to find the bundled InstallLog.xml and
            // the Files folder; callers append their own separator.
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// A process of the program (VelraTro, Alneza). Under Mono every program's process is named after the runtime (mono-sgen):
        /// the program's is the one whose command line runs program.exe.
        /// </summary>
        internal static bool IsProgramProcess(Process pr, string processName, string program)
        {
            // On Windows the process name equals the program name, so the match ends here without
            // reading any file.
            if (processName == program)
                return true;
            try
            {
                // The /proc cmdline file holds the arguments separated by NUL characters; because
                // of the && it is read only when the name starts with "mono". Only IOException is
                // caught, so other failures, such as denied access, reach the caller.
                return processName.StartsWith("mono") && File.ReadAllText("/proc/" + pr.Id + "/cmdline").Split('\0').Any(a => Path.GetFileName(a) == program + ".exe");
            }
            catch (IOException)
            {
                return false;
            }
        }
        /// <summary>
        /// Entry point of a run; fr supplies features, directories and files, and bw receives all
        /// progress and error messages.
        /// </summary>
        public static void ProcessSetup(Fragment fr, BackgroundWorker bw)
        {
            try
            {
                Thread.Sleep(3000);
                // Only an update requires the install folder to exist already; a new install goes
                // on without it.
                if (!SettingsFile.Default.INSTALL_NEW)
                {
                    if (!Directory.Exists(SettingsFile.Default.INSTALLLOCATION))
                    {
                        throw new Exception("Папка установки не найдена, обновление программы невозможно");
                    }
                }
                LogManager.AddLine("Запущено под пользователем " + Environment.UserName + "  " + Environment.UserDomainName);
                // Adds the install folder to the private probing path, so assemblies placed there
                // can be resolved by this process.
                AppDomain.CurrentDomain.AppendPrivatePath(SettingsFile.Default.INSTALLLOCATION);
                // INSTALLFOLDER becomes the last folder name of the install location. With
                // "C:\Apps\App\", GetDirectoryName gives "C:\Apps\App" and GetFileName gives
                // "App". Shortcut folders, captions and the instance name are built from it.
                SettingsFile.Default["INSTALLFOLDER"] = Path.GetFileName(Path.GetDirectoryName(SettingsFile.Default.INSTALLLOCATION));

                // Stored before any step runs, because several helpers read the static worker
                // instead of a parameter.
                SetupProcess.bw = bw;
                temp = SettingsFile.Default.INSTALLLOCATION + "\\" + TempFolder + "\\";
                temp = Helper.CheckPath(temp);
                SettingsFile.Default[TempFolder] = temp;
                SettingsFile.Default["BackUpFolder"] = SettingsFile.Default.INSTALLLOCATION + "\\BackUp\\";

                // A server install with an update path uses that path as the setup folder; a
                // client install, or an empty path, falls back to the Setup folder under the
                // install location.
                if (!string.IsNullOrEmpty(SettingsFile.Default.AutoUpdatePath) && (!SettingsFile.Default.ClientInstall))
                {
                    SettingsFile.Default["SetupFolder"] = SettingsFile.Default.AutoUpdatePath;
                }
                else
                {
                    SettingsFile.Default["SetupFolder"] = SettingsFile.Default.INSTALLLOCATION + "\\Setup\\";
                }

                SettingsFile.Default["SetupFolderServer"] = SettingsFile.Default.INSTALLLOCATION + "\\Setup\\";
                // Depends on SetupFolder just set, which must end in a separator for this plain
                // concatenation.
                SettingsFile.Default["SetupDataFolder"] = SettingsFile.Default.SetupFolder + "SetupData\\";
                time = DateTime.Now;
                // SetupLog.Instance and newLog refer to the same object, so any code reaching the
                // instance writes into this run's log.
                SetupLog.Instance = new SetupLog(SettingsFile.Default.SetupFolder + "InstallLog.xml");
                String s1 = SetupProcess.GetCurrentDirectory() + "\\InstallLog.xml";
                existLog = new SetupLog(s1);
                newLog = SetupLog.Instance;
                // Prepare runs before StartSetup and Load after it; the feature and property reads
                // in later steps, such as CopyFiles and UpdateVersion, see the loaded content.
                newLog.Prepare();
                SetupProcess.StartSetup(fr, bw);
                newLog.Load();
                // Order matters here. CreateDirectories sets ProjectPath and DataFolder, which
                // CopyFiles and UpdateClientConfig (through WriteServerPort) read. ExtractFiles
                // must also fill the temp folder before CopyFiles moves files out of it.
                SetupProcess.CreateDirectories(fr, bw);
                SetupProcess.CreateRegistryKeys(fr, bw);
                SetupProcess.ExtractFiles(fr, bw);
                SetupProcess.CopyFiles(fr, bw);
                SetupProcess.CreateShortcuts(fr, bw);
                
                SetupProcess.UpdateConfig(fr, bw);
                SetupProcess.WriteServerPort(fr, bw);
                SetupProcess.WriteAutoUpdateSettings(fr, bw);
                SetupProcess.WriteClientSettings(fr, bw);

                SetupProcess.UpdateVersion(fr, bw);
                // The log is saved before UpdateDB, so the recorded features, files and version
                // persist even when the database update reports an error.
                newLog.SaveLog();
                SetupProcess.UpdateDB(fr, bw);
                SetupProcess.EndSetup(fr, bw);
                newLog.Load();
                newLog.SaveLog();
                bw.ReportProgress(100, new SetupProcessTag("Установка завершена", SetupProcessTagType.StatusMessage));
            }
            catch (Exception ex)
            {
                // Any step that throws ends the run here: the error is logged, reported with its
                // stack trace as the tooltip, and rethrown to the caller.
                LogManager.AddLine(ex.Message + System.Environment.NewLine + ex.StackTrace);
                bw.ReportProgress(0, new SetupProcessTag(ex.Message, SetupProcessTagType.ErrorMessage) { ToolTip = ex.StackTrace });
                throw;
            }
        }
        /// <summary>
        /// Mirrors origDir into destDir, first the folder tree and then every file with overwrite.
        /// Paths are mapped by replacing every occurrence of origDir in the string. Backup folders
        /// and their files are skipped, as are files under a DataBase folder whose path contains
        /// "(". It returns true whenever it finishes, and IO errors propagate.
        /// </summary>
        public static bool RecursiveCopy(String origDir, String destDir, String ignoreFolder, Boolean ignoreBackUps)
        {
            foreach (string dirPath in Directory.GetDirectories(origDir, "*", SearchOption.AllDirectories))
            {
                // Matches both a path inside a BackUp folder and a BackUp folder at the end of the
                // path.
                if (dirPath.Contains("\\BackUp\\") || dirPath.EndsWith("\\BackUp"))
                {
                    continue;
                }
                Directory.CreateDirectory(dirPath.Replace(origDir, destDir));
            }
            // Copy all the files & Replaces any files with the same name
            foreach (string newPath in Directory.GetFiles(origDir, "*.*", SearchOption.AllDirectories))
            {
                if (newPath.Contains("\\BackUp\\"))
                {
                    continue;
                }
                if (newPath.Contains("\\DataBase\\"))
                {
                    if (newPath.Contains("("))
                    {
                        continue;
                    }
                }
                File.Copy(newPath, newPath.Replace(origDir, destDir), true);
            }
            return true;
        }

        public static void UpdateConfig(Fragment fr, BackgroundWorker bw)
        {
            // Only a new server install patches the server config; updates and client installs
            // leave the file as it is.
            if (!SettingsFile.Default.INSTALL_NEW || SettingsFile.Default.ClientInstall)
            {
                return;
            }
            bw.ReportProgress(0, new SetupProcessTag("Обновление конфигурации сервера", SetupProcessTagType.StatusMessage));
            // INSTALLLOCATION is joined without a separator here, so it must end with one.
            var fi = new FileInfo(SettingsFile.Default.INSTALLLOCATION + "VelraTro.exe.config");
            var path = SettingsFile.Default.INSTALLLOCATION + "VelraTro.exe.config";
            // A missing config file is skipped without an error.
            if (fi.Exists)
            {
                string text = File.ReadAllText(path);
                // Each Replace swaps every occurrence of its placeholder in the whole file text.
                text = text.Replace("[PORT]", SettingsFile.Default.VelraTroPort);
                text = text.Replace("[SETUPFOLDER]", SettingsFile.Default.AutoUpdatePath);

                // For MSSQL, database names get an .mdf suffix; MySql (MariaDB) takes them without an
                // extension. An empty recycler name clears its placeholder. MSACCESS uses fixed file
                // names and no server. For any other type, the DB placeholders stay in the file.
                if (SettingsFile.Default.INSTALL_DBTYPE == "MSSQL" || SettingsFile.Default.INSTALL_DBTYPE == "MySql")
                {
                    // With MSSQL and base name "Main", [BASE] becomes "Main.mdf"; with MySql it
                    // stays "Main", and the recycler name follows the same rule.
                    string extension = SettingsFile.Default.INSTALL_DBTYPE == "MSSQL" ? ".mdf" : "";
                    text = text.Replace("[BASE]", SettingsFile.Default.INSTALL_DBBASENAME + extension);
                    if (!String.IsNullOrEmpty(SettingsFile.Default.INSTALL_DBBASERECYCLERNAME))
                    {
                        text = text.Replace("[RECYCLER]", SettingsFile.Default.INSTALL_DBBASERECYCLERNAME + extension);
                    }
                    else
                    {
                        text = text.Replace("[RECYCLER]", "");
                    }
                    text = text.Replace("[SERVER]", SettingsFile.Default.INSTALL_DBSERVER);
                    text = text.Replace("[DBUser]", SettingsFile.Default.DBUser);
                    text = text.Replace("[DBPassword]", SettingsFile.Default.DBPassword);
                }
                if (SettingsFile.Default.INSTALL_DBTYPE == "MSACCESS")
                {
                    text = text.Replace("[BASE]", "Base.accdb");
                    text = text.Replace("[RECYCLER]", "Recycler.accdb");
                    text = text.Replace("[SERVER]", "");
                    text = text.Replace("[DBUser]", SettingsFile.Default.DBUser);
                    text = text.Replace("[DBPassword]", SettingsFile.Default.DBPassword);
                }
                File.WriteAllText(path, text);
            }
        }
        /// <summary>
        /// Patches the client config and, on client installs, keeps a copy in the data folder; it
        /// is called through WriteServerPort for every install type.
        /// </summary>
        public static void UpdateClientConfig(Fragment fr, BackgroundWorker bw)
        {
            bw.ReportProgress(0, new SetupProcessTag("Обновление конфигурации клиента", SetupProcessTagType.StatusMessage));
            // Same separator rule as UpdateConfig: INSTALLLOCATION must end with one.
            var fi = new FileInfo(SettingsFile.Default.INSTALLLOCATION + "Alneza.exe.config");
            var path = SettingsFile.Default.INSTALLLOCATION + "Alneza.exe.config";
            // DataFolder is set by CreateDirectories, which runs earlier in ProcessSetup.
            var path2 = SettingsFile.Default.DataFolder + "\\Alneza.exe.config";
            if (fi.Exists)
            {
                // Placeholders are replaced only on a new install; an update leaves the file at
                // the install location as CopyFiles left it.
                if (SettingsFile.Default.INSTALL_NEW)
                {
                    string text = File.ReadAllText(path);
                    text = text.Replace("[SETUPFOLDER]", SettingsFile.Default.AutoUpdatePath);
                    text = text.Replace("[SERVERNAME]", SettingsFile.Default.VelraTro);
                    text = text.Replace("[SERVERPORT]", SettingsFile.Default.VelraTroPort);

                    File.WriteAllText(path, text);
                }
                // A client install copies the config into the data folder on a new install, or
                // when no copy exists there yet, so an existing copy in the data folder survives
                // updates.
                if(SettingsFile.Default.ClientInstall)
                if ( (SettingsFile.Default.INSTALL_NEW) || (!File.Exists(path2))  )
                {
                  
                        File.Copy(path, path2, true);
                    
                }
            }
        }
        /// <summary>
        /// Writes the install version and, on manual runs or new installs, the install directory
        /// into the new log; the existing comment below covers the second rule.
        /// </summary>
        public static void UpdateVersion(Fragment fr, BackgroundWorker bw)
        {
            bw.ReportProgress(0, new SetupProcessTag("Обновление версии", SetupProcessTagType.StatusMessage));
            bw.ReportProgress(0, new SetupProcessTag("Обновление версии " + SettingsFile.Default.ClientInstall.ToString(), SetupProcessTagType.CompletedMessage));
            // A server run counts versions up: a stored "41" becomes 42, and no stored value gives
            // 1. Int32.Parse throws on a non-numeric value, which ends the run through
            // ProcessSetup.
            if (!SettingsFile.Default.ClientInstall)
            {
                string installversion = newLog.GetProperty("installversion");
                int vv = 0;
                if (installversion != null)
                {
                    vv = Int32.Parse(installversion);
                }
                vv++;
                newLog.SetProperty("installversion", vv.ToString());
            }
            else
            {
                // A client install copies the version from the log shipped with the executable
                // instead of counting, and reports that value and both log names as messages.
                bw.ReportProgress(0, new SetupProcessTag(existLog.GetProperty("installversion"), SetupProcessTagType.CompletedMessage));
                bw.ReportProgress(0, new SetupProcessTag(existLog.name, SetupProcessTagType.CompletedMessage));
                bw.ReportProgress(0, new SetupProcessTag(newLog.name, SetupProcessTagType.CompletedMessage));
                newLog.SetProperty("installversion", existLog.GetProperty("installversion"));
            }
            // installdirectory is recorded by a manual run and by a new install, not by an automatic update.
            if ((!SettingsFile.Default.AutomaticUpdate) || (SettingsFile.Default.INSTALL_NEW))
            {
                newLog.SetProperty("installdirectory", Helper.CheckPath(SettingsFile.Default.AutoUpdatePath));
            }
        }
        public static void UpdateDB(Fragment fr, BackgroundWorker bw)
        {
            // Client installs never touch the database.
            if (SettingsFile.Default.ClientInstall)
            {
                return;
            }
            // Errors are reported but not rethrown, so the run still reaches EndSetup.
            try
            {
                bw.ReportProgress(0, new SetupProcessTag("Обновление БД", SetupProcessTagType.StatusMessage));
                UpdateDBAction.UpdateDB(fr, bw);
            }
            catch (Exception ex)
            {
                LogManager.AddLine(ex.Message + System.Environment.NewLine + ex.StackTrace);
                bw.ReportProgress(0, new SetupProcessTag("Ошибка обновления БД, возможно недостаточно прав доступа", SetupProcessTagType.ErrorMessage) { ToolTip = "Если подключение к базе данных настроено через пользователя Windows, то возможно у текущего пользователя недостаточно прав для изменения данных БД" });
                bw.ReportProgress(0, new SetupProcessTag(ex.Message, SetupProcessTagType.ErrorMessage) { ToolTip = ex.StackTrace });
            }
        }

        /// <summary>
        /// Frees the install folder before files change. It closes or kills running program
        /// processes, stops the auto-update service on manual runs, deletes the old client setup on
        /// servers, and runs each feature's before-action.
        /// </summary>
        public static void StartSetup(Fragment fr, BackgroundWorker bw)
        {
            bw.ReportProgress(0, new SetupProcessTag("Начало установки", SetupProcessTagType.StatusMessage));
            // First pass over a snapshot of processes: the server process is asked to close, and
            // client processes are killed.
            Process[] prs = Process.GetProcesses();
            foreach (Process pr in prs)
            {
                string processName;
                try
                {
                    processName = pr.ProcessName;
                }
                catch (InvalidOperationException)
                {
                    // The process has exited since the list was taken.
                    continue;
                }
                if (IsProgramProcess(pr, processName, "VelraTro"))
                {
                    // Client installs and automatic updates leave the server running.
                    if (SettingsFile.Default.ClientInstall)
                    {
                        continue;
                    }
                    if (SettingsFile.Default.AutomaticUpdate)
                    {
                        continue;
                    }
                    if (!pr.HasExited)
                    {
                        var instanceName = SettingsFile.Default.INSTALLLOCATION;
      
                        // Declining aborts the whole run through the exception below.
                        var dialogResult = MainForm.Instance.ShowMessageBox("Запущен сервер, необходимо закрытие перед продолжением. Закрыть? ", "",
                                        MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (dialogResult == DialogResult.No)
                        {
                            throw new Exception("Необходимо закрыть серверную часть приложения");
                        }
                        bool bNeedKill = false;

                        byte[] b = null;
                        try
                        {
                            // Asks the server over a pipe whose name carries its process id; the
                            // reply is loaded as an object whose children's Name values are
                            // collected as users.
                            GARVARENCommon.PipeClient pc = new GARVARENCommon.PipeClient();


                            b = pc.Send(new byte[1] { (byte)1 }, "VelraTroClose_" + pr.Id, 0);
                            var o = Calculation.Service.DObject.Load(b);

                            if (o != null)
                            {
                                List<String> users = new List<String>();
                                foreach (var q in o.Childs)
                                    users.Add(Convert.ToString(q.GetValue("Name")));

                                bool connectYes = true;

                                // Listed users are shown in a dialog; answering No replaces the
                                // reply with one zero byte, which the check below turns into an
                                // abort.
                                if (users.Count > 0)
                                {
                                    UsersForm uf = new UsersForm();
                                    uf.Users = users;
                                    if (MainForm.Instance.ShowFormDialog(uf) == DialogResult.No)
                                        connectYes = false;
                                }


                                if (connectYes)
                                {

                                    // Each service is stopped only when it reports Running. If
                                    // reading or stopping the first one fails, a request with byte
                                    // 2 goes over the same pipe and its reply replaces b.
                                    try
                                    {
                                        ServiceController serc = new ServiceController();
                                        serc.ServiceName = "VelraTroService";
                                        string v = serc.Status.ToString();

                                        if (v == "Running")
                                        {
                                            serc.Stop();
                                            LogManager.AddLine("Закрыли сервис сервера");
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        LogManager.AddLine(exc.Message + System.Environment.NewLine + exc.StackTrace);
                                        b = pc.Send(new byte[1] { (byte)2 }, "VelraTroClose_" + pr.Id, 0);
                                    }

                                    // A fixed four-second pause follows, since Stop returns
                                    // without waiting for the service to finish.
                                    Thread.Sleep(4000);

                                    try
                                    {
                                        ServiceController serc2 = new ServiceController();
                                        serc2.ServiceName = "AlnezaClientService";
                                        string v = serc2.Status.ToString();

                                        if (v == "Running")
                                        {
                                            serc2.Stop();
                                            LogManager.AddLine("Закрыли сервис клиента");
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        LogManager.AddLine(exc.Message + System.Environment.NewLine + exc.StackTrace);
                                    }

                                    try
                                    {
                                        ServiceController serc3 = new ServiceController();
                                        serc3.ServiceName = "AlnezaRestartService";
                                        string v = serc3.Status.ToString();

                                        if (v == "Running")
                                        {
                                            serc3.Stop();
                                            LogManager.AddLine("Закрыли сервис перезагрузки");
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        LogManager.AddLine(exc.Message + System.Environment.NewLine + exc.StackTrace);
                                    }
                                }
                                else
                                    b = new byte[1];
                            }
                        }
                        catch
                        {
                            // Any failure in the pipe exchange, including no reply, falls back to
                            // closing the process directly.
                            bNeedKill = true;
                        }

                        // The reply decides the outcome. One byte equal to 1 means no kill is
                        // needed, and any other single byte aborts the run. A null or longer reply
                        // leaves bNeedKill as set above. For example, the zero byte set after a No
                        // in the users dialog throws here.
                        if (b != null)
                            if (b.Length == 1)
                                if (b[0] == 1)
                                    bNeedKill = false;
                                else
                                    throw new Exception("Необходимо закрыть серверную часть приложения");
                        if (bNeedKill)
                        {
                            // CloseMainWindow only posts a close request, so HasExited is read at
                            // once and the process is killed if it is still alive; there is no
                            // wait in between.
                            pr.CloseMainWindow();
                            if (!pr.HasExited)
                            {
                                pr.Kill();
                            }
                        }

                    }
                }
                else
                    if (IsProgramProcess(pr, processName, "Alneza"))
                {
                    // Client processes are killed without asking, and WaitForExit holds the loop
                    // until each one is gone.
                    LogManager.AddLine("Закрыли клиент");
                    if (!pr.HasExited)
                    {
                        var instanceName = SettingsFile.Default.INSTALLLOCATION;
                        if (!pr.HasExited)
                        {
                            LogManager.AddLine("Убиваем клиент");
                            pr.Kill();
                            pr.WaitForExit();
                            LogManager.AddLine("Убили клиент");
                        }
                    }
                }
            }
            // After a three-second pause a fresh snapshot is taken, and any server process still
            // alive is killed. Errors, such as a process that exited meanwhile, are logged per
            // process and the loop goes on.
            Thread.Sleep(3000);
            prs = Process.GetProcesses();
            foreach (Process pr in prs)
            {
                try
                {
                    if (IsProgramProcess(pr, pr.ProcessName, "VelraTro"))
                    {
                        if ( (SettingsFile.Default.ClientInstall) || (SettingsFile.Default.AutomaticUpdate))
                        {
                            continue;
                        }
                        if (pr.HasExited)
                        {
                            continue;
                        }

                        if (!pr.HasExited)
                        {
                            LogManager.AddLine("Убиваем сервер второй раз");
                            pr.Kill();
                            pr.WaitForExit();
                            LogManager.AddLine("Убили сервер второй раз");
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogManager.AddLine("Убить сервер второй раз не получилось " + ex.Message);
                }

            }

            // During an automatic update the auto-update service is left alone; otherwise it is
            // asked to stop.
            if (!SettingsFile.Default.AutomaticUpdate)
            {
                StopAutoUpdateService();
            }
            {
                if (!SettingsFile.Default.ClientInstall)
                {
                    int vv = 0;
                    // Server runs clear the old ClientSetup.exe in the setup folder, retrying with
                    // a one-second pause after each failure. vv counts attempts and the loop
                    // breaks once it exceeds 10, so at most 11 deletes are tried. EndSetup later
                    // copies the new one in.
                    while (File.Exists(SettingsFile.Default.SetupFolder + "\\ClientSetup.exe"))
                    {
                        vv++;
                        try
                        {
                            System.IO.File.Delete(SettingsFile.Default.SetupFolder + "\\ClientSetup.exe");
                        }
                        catch (Exception RealException)
                        {
                            LogManager.AddLine(RealException.Message);
                            System.Threading.Thread.Sleep(1000);
                        }
                        if (vv > 10)
                            break;
                    }
                }


                // ExecuteBefore runs for every feature whose Setup condition holds, whether or not
                // it is marked for install, unlike EndSetup, which also needs Install.
                foreach (Feature f in fr.Features)
                {
                    if (!f.Setup.Result)
                    {
                        continue;
                    }
                    if (f.Action != null)
                    {
                        f.Action.ExecuteBefore(f, true, bw);
                    }
                }
            }
        }
        /// <summary>
        /// Finishes the run. It removes the unpack folder, runs each installed feature's
        /// after-action and deletes TMP leftovers. It then keeps a copy of the running setup in the
        /// setup folder with an uninstall shortcut and starts the auto-update service on clients.
        /// </summary>
        public static void EndSetup(Fragment fr, BackgroundWorker bw)
        {
            bw.ReportProgress(0, new SetupProcessTag("Завершение установки", SetupProcessTagType.StatusMessage));
            // CopyFiles has already moved or copied what it needs, so the unpacked files are
            // deleted with their folder.
            if (Directory.Exists(temp))
            {
                Directory.Delete(temp, true);
            }
            foreach (Feature f in fr.Features)
            {
                if (!f.Install)
                {
                    continue;
                }
                if (!f.Setup.Result)
                {
                    continue;
                }
                if (f.Action != null)
                {
                    f.Action.ExecuteAfter(f, true, bw);
                }
            }
            {
                // Deletes leftovers in the install folder whose names end in "TMP". The match is
                // case-sensitive and needs no dot, and each failed delete is ignored.
                string[] list = Directory.GetFiles(SettingsFile.Default.INSTALLLOCATION);
                foreach (string l in list)
                {
                    try
                    {
                        if (l.EndsWith("TMP"))
                        {
                            File.Delete(l);
                        }
                    }
                    catch
                    {

                    }
                }
            }
            // The running setup is kept in the setup folder, as ClientSetup.exe on a server and as
            // LocalSetup.exe on a client.
            string da = "";
            if (!SettingsFile.Default.ClientInstall)
            {
                da = SettingsFile.Default.SetupFolder + "\\ClientSetup.exe";
               
            }
            else
            {
                da = SettingsFile.Default.SetupFolder + "\\LocalSetup.exe";
            }
            {
                if (!SettingsFile.Default.ClientInstall)
                {
                    // Errors here are reported but not thrown, so the copy below and the uninstall
                    // shortcut are still attempted.
                    try
                    {
                        File.Copy(SettingsFile.Default.INSTALLLOCATION + "\\AlnezaAndroid.AlnezaAndroid.apk", SettingsFile.Default.SetupFolder + "\\AlnezaAndroid.AlnezaAndroid.apk", true);
                        bw.ReportProgress(20, new SetupProcessTag("Заменяем ClientSetup.exe", SetupProcessTagType.CompletedMessage));
                        File.Copy(System.Windows.Forms.Application.ExecutablePath, SettingsFile.Default.SetupFolder + "\\ClientSetup.exe", true);
                    }
                    catch (Exception ex)
                    {
                        bw.ReportProgress(20, new SetupProcessTag(ex.Message, SetupProcessTagType.ErrorMessage));
                    }
                }
                // Outside any try, so a failure here propagates to ProcessSetup and ends the run
                // with an error; on a server this writes ClientSetup.exe a second time.
                File.Copy(System.Windows.Forms.Application.ExecutablePath, da, true);

                // The uninstall shortcut runs the kept setup with argument "u" and goes only into
                // the start-menu folder, with a caption chosen by the installed UI language.
                if (!SettingsFile.Default.AutomaticUpdate)
                {
                    if (IsRussian)
                    {
                        SetupProcess.CreateShortcut(da, "Удалить приложение", "u", false, true);
                    }
                    else
                    {
                        SetupProcess.CreateShortcut(da, "Uninstall application", "u", false, true);
                    }
                }
                // StartAutoUpdateService returns without doing anything on a server install.
                SetupProcess.StartAutoUpdateService();     
            }
        }
        /// <summary>
        /// True when the installed UI culture name contains "ru" in any case, as in "ru-RU"; each
        /// read also writes the culture name to the log.
        /// </summary>
        public static bool IsRussian
        {
            get
            {
                CultureInfo dm = CultureInfo.InstalledUICulture;
                LogManager.AddLine("CultureInfo " + dm.Name);
                return (dm.Name.ToLower().Contains("ru"));
            }
        }

        public static void CreateShortcuts(Fragment fr, BackgroundWorker bw)
        {
            // Automatic updates create no shortcuts.
            if (SettingsFile.Default.AutomaticUpdate)
            {
                return;
            }
            // Failures caught here are only logged, not reported through the worker, and stop the
            // remaining shortcuts of this step; failures inside one shortcut are caught by the
            // CreateShortcut overloads.
            try
            {
                bw.ReportProgress(0, new SetupProcessTag("Создание ярлыков", SetupProcessTagType.StatusMessage));
                var applicationDir = SettingsFile.Default.INSTALLFOLDER;
                // The start-menu folder is named after INSTALLFOLDER, the same name the overloads
                // use when they build start-menu shortcut paths.
                var dir = Environment.GetFolderPath(System.Environment.SpecialFolder.CommonPrograms) + "\\" +
                    applicationDir;
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                //shortcus
                foreach (Feature f in fr.Features)
                {
                    // File shortcuts come only from features that are both selected and allowed by
                    // their Setup condition; directory shortcuts below come from every fragment
                    // directory.
                    if (!f.Install)
                    {
                        continue;
                    }
                    if (!f.Setup.Result)
                    {
                        continue;
                    }
                    foreach (Setup.Elements.Component c in f.Components)
                    {
                        foreach (Setup.Elements.File fl in c.Files)
                        {
                            if (fl.Shortcut != null)
                            {
                                CreateShortcut(fl);
                            }
                        }
                    }
                }
                foreach (Setup.Elements.Directory dl in fr.Directories)
                {
                    if (dl.Shortcut != null)
                    {
                        CreateShortcut(dl);
                    }
                }
                bw.ReportProgress(0, new SetupProcessTag("Созданы ярлыки", SetupProcessTagType.CompletedMessage));
            }
            catch (Exception ex)
            {
                LogManager.AddLine("ОШИБКА СОЗДАНИЯ ЯРЛЫКОВ " + ex.Message + System.Environment.NewLine + ex.StackTrace);
            }

        }

        /// <summary>
        /// Creates a shortcut to path with the given arguments on the common desktop, in the
        /// program's start-menu folder, or both. An existing .lnk is never overwritten. Errors go
        /// through the static worker, so ProcessSetup must have set it.
        /// </summary>
        public static void CreateShortcut(String path, String caption, String args, Boolean desktop, Boolean mainMenu)
        {
            try
            {
                var destFile = path;
                // Collapses doubled separators left by joining parts that already end in one.
                destFile = destFile.Replace("\\\\", "\\");
                if (desktop)
                {
                    string newCaption = caption;
                    IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShell();
                    // Desktop captions get a suffix when the install folder differs from the
                    // product name: dots and the product name are stripped from the folder name.
                    // With product "App" and folder "App.Test", "Remove" becomes "Remove.Test", so
                    // different install folders give different desktop shortcut names.
                    if (SettingsFile.Default.INSTALLFOLDER != SettingsFile.Default.ProductName)
                    {
                        string s = SettingsFile.Default.INSTALLFOLDER;
                        s = s.Replace(".", "");
                        s = s.Replace(SettingsFile.Default.ProductName, "");
                        newCaption = newCaption + "." + s;
                    }
                    var shortcutAddress = Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDesktopDirectory) + "\\" + newCaption + ".lnk";
                    shortcutAddress = shortcutAddress.Replace("\\\\", "\\");
                    //Create shortcut on desktop if User chooses so
                    if (!File.Exists(shortcutAddress))
                    {
                        IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(shortcutAddress);
                        shortcut.Description = caption;
                        shortcut.TargetPath = destFile;
                        shortcut.Arguments = args;
                        shortcut.WorkingDirectory = Path.GetDirectoryName(destFile);
                        LogManager.AddLine("shortcutAddress " + shortcutAddress);
                        LogManager.AddLine("destFile " + destFile);
                        shortcut.Save();
                    }
                }

                if (mainMenu)
                {
                    String appName = "\\" + SettingsFile.Default.INSTALLFOLDER;
                    IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShell();
                    String shortcutAddress = Environment.GetFolderPath(System.Environment.SpecialFolder.CommonPrograms) + appName + "\\" + caption + ".lnk";
                    shortcutAddress = shortcutAddress.Replace("\\\\", "\\");
                    //Create shortcut into start menu
                    if (!File.Exists(shortcutAddress))
                    {
                        IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(shortcutAddress);
                        shortcut.Description = caption;
                        shortcut.TargetPath = destFile;
                        shortcut.Arguments = args;
                        shortcut.WorkingDirectory = Path.GetDirectoryName(destFile);
                        LogManager.AddLine("shortcutAddress " + shortcutAddress);
                        LogManager.AddLine("destFile " + destFile);
                        shortcut.Save();
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.AddLine(ex.Message + System.Environment.NewLine + ex.StackTrace);
                bw.ReportProgress(0, new SetupProcessTag("Ошибка создания ярлыка " + caption + ": " + ex.Message, SetupProcessTagType.ErrorMessage) { ToolTip = ex.StackTrace });
            }
        }
        /// <summary>
        /// Same layout as the string overload, but target, caption, description and working folder
        /// come from the file's shortcut element. The start-menu caption carries no instance
        /// suffix, and errors go through the static worker.
        /// </summary>
        public static void CreateShortcut(Setup.Elements.File file)
        {
            try
            {
                var destFile = file.Directory.GetFullPath() + "\\" + file.Name;
                destFile = destFile.Replace("\\\\", "\\");
                if (file.Shortcut.Desctop)
                {
                    IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShell();
                    string caption = file.Shortcut.GetCaption();
                    if (SettingsFile.Default.INSTALLFOLDER != SettingsFile.Default.ProductName)
                    {
                        string s = SettingsFile.Default.INSTALLFOLDER;
                        s = s.Replace(".", "");
                        s = s.Replace(SettingsFile.Default.ProductName, "");
                        caption = caption + "." + s;
                    }
                    var shortcutAddress = Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDesktopDirectory) + "\\" + caption + ".lnk";
                    shortcutAddress = shortcutAddress.Replace("\\\\", "\\");
                    //Create shortcut on desktop if User chooses so
                    if (!File.Exists(shortcutAddress))
                    {
                        LogManager.AddLine("shortcutAddress " + shortcutAddress);
                        IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(shortcutAddress);
                        shortcut.Description = file.Shortcut.GetDescription();
                        shortcut.TargetPath = destFile;
                        LogManager.AddLine("destFile " + destFile);
                        shortcut.WorkingDirectory = file.Directory.GetFullPath();
                        shortcut.Save();
                    }
                }

                if (file.Shortcut.ProgramMenu)
                {
                    String appName = "\\" + SettingsFile.Default.INSTALLFOLDER;
                    IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShell();
                    var shortcutAddress = Environment.GetFolderPath(System.Environment.SpecialFolder.CommonPrograms) + appName + "\\" + file.Shortcut.GetCaption() + ".lnk";
                    shortcutAddress = shortcutAddress.Replace("\\\\", "\\");
                    //Create shortcut into start menu
                    if (!File.Exists(shortcutAddress))
                    {
                        LogManager.AddLine("shortcutAddress " + shortcutAddress);
                        IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(shortcutAddress);
                        shortcut.Description = file.Shortcut.GetDescription();
                        shortcut.TargetPath = destFile;
                        LogManager.AddLine("destFile " + destFile);
                        shortcut.WorkingDirectory = file.Directory.GetFullPath();
                        shortcut.Save();
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.AddLine(ex.Message + System.Environment.NewLine + ex.StackTrace);
                bw.ReportProgress(0, new SetupProcessTag("Ошибка создания ярлыка " + file.Shortcut.Caption + ": " + ex.Message, SetupProcessTagType.ErrorMessage) { ToolTip = ex.StackTrace });
            }
        }
        /// <summary>
        /// Unlike the other overloads, this one does not check for an existing .lnk, so each run
        /// saves the shortcut again over any earlier one.
        /// </summary>
        public static void CreateShortcut(Setup.Elements.Directory dir)
        {
            try
            {
                var destFile = dir.GetFullPath();
                destFile = destFile.Replace("\\\\", "\\");
                if (dir.Shortcut.Desctop)
                {
                    IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShell();
                    string caption = dir.Shortcut.GetCaption();
                    if (SettingsFile.Default.INSTALLFOLDER != SettingsFile.Default.ProductName)
                    {
                        string s = SettingsFile.Default.INSTALLFOLDER;
                        s = s.Replace(".", "");
                        s = s.Replace(SettingsFile.Default.ProductName, "");
                        caption = caption + "." + s;
                    }
                    var shortcutAddress = Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDesktopDirectory) + "\\" + caption + ".lnk";
                    shortcutAddress = shortcutAddress.Replace("\\\\", "\\");
                    //Create shortcut on desktop if User chooses so
                    IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(shortcutAddress);
                    shortcut.Description = dir.Shortcut.GetDescription();
                    shortcut.TargetPath = destFile;
                    shortcut.WorkingDirectory = dir.GetFullPath();
                    shortcut.Save();
                }

                if (dir.Shortcut.ProgramMenu)
                {
                    String appName = "\\" + SettingsFile.Default.INSTALLFOLDER;
                    IWshRuntimeLibrary.WshShell shell = new IWshRuntimeLibrary.WshShell();
                    var shortcutAddress = Environment.GetFolderPath(System.Environment.SpecialFolder.CommonPrograms) + appName + "\\" + dir.Shortcut.GetCaption() + ".lnk";
                    shortcutAddress = shortcutAddress.Replace("\\\\", "\\");
                    //Create shortcut into start menu
                    IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(shortcutAddress);
                    shortcut.Description = dir.Shortcut.GetDescription();
                    shortcut.TargetPath = destFile;
                    shortcut.WorkingDirectory = dir.GetFullPath();
                    shortcut.Save();
                }
            }
            catch (Exception ex)
            {
                LogManager.AddLine(ex.Message + System.Environment.NewLine + ex.StackTrace);
                bw.ReportProgress(0, new SetupProcessTag("Ошибка создания ярлыка " + dir.Shortcut.Caption + ": " + ex.Message, SetupProcessTagType.ErrorMessage) { ToolTip = ex.StackTrace });
            }
        }
        /// <summary>
        /// Registers a COM assembly from the Plugins folder in two ways. regasm.exe runs in a child
        /// process with /codebase and a type library, while this process loads the same file and
        /// calls RegisterAssembly with SetCodeBase. Output lines go to the log through the handlers
        /// below, and the result is shown in the main form.
        /// </summary>
        public static void RegistryComServer(String serverFile)
        {
            try
            {
                String appName = SettingsFile.Default.INSTALLLOCATION + "Plugins\\";
                ProcessStartInfo startInfo = new ProcessStartInfo(appName + "regasm.exe", string.Format("{0}{1} /codebase  /tlb:{2}.tlb", "", serverFile, serverFile));
                startInfo.RedirectStandardOutput = true;
                startInfo.RedirectStandardError = true;
                startInfo.RedirectStandardInput = true;
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;

                Process process = new Process();
                process.StartInfo = startInfo;
                process.ErrorDataReceived += new DataReceivedEventHandler(cmd_Error);
                process.OutputDataReceived += new DataReceivedEventHandler(cmd_DataReceived);
                process.EnableRaisingEvents = true;
                process.Start();
                // Asynchronous reads drain both redirected streams, so a full output buffer cannot
                // block regasm while this thread waits for it.
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();

                var proxy = new System.Runtime.InteropServices.RegistrationServices();
                System.Reflection.Assembly a = System.Reflection.Assembly.LoadFile(appName + serverFile);
                proxy.RegisterAssembly(a, AssemblyRegistrationFlags.SetCodeBase);
                process.WaitForExit();

                MainForm.Instance.ShowMessage(new SetupProcessTag("Сервер " + serverFile + " зарегистрирован ", SetupProcessTagType.CompletedMessage));

            }
            catch (Exception ex)
            {
                LogManager.AddLine(ex.Message + System.Environment.NewLine + ex.StackTrace);
                MainForm.Instance.ShowMessage(new SetupProcessTag("Не удалось зарегистрировать сервер " + serverFile, SetupProcessTagType.ErrorMessage));
            }
        }

        /// <summary>
        /// Called once per output line; when the stream closes the handler gets null data, which is
        /// written as an empty line.
        /// </summary>
        static void cmd_DataReceived(object sender, DataReceivedEventArgs e)
        {
            Console.WriteLine(e.Data);
            LogManager.AddLine(e.Data);
        }

        static void cmd_Error(object sender, DataReceivedEventArgs e)
        {
            Console.WriteLine(e.Data);
            LogManager.AddLine("ОШИБКА РЕГИСТРАЦИИ COM Объекта" + e.Data);
        }

        public static void CreateRegistryKeys(Fragment fr, BackgroundWorker bw)
        {
            // Registry values are written on manual runs and new installs; an automatic update of
            // an existing install leaves them unchanged.
            if ((!SettingsFile.Default.AutomaticUpdate) || (SettingsFile.Default.INSTALL_NEW))
            {
                bw.ReportProgress(0, new SetupProcessTag("Создание записей реестра", SetupProcessTagType.StatusMessage));
                RegistryKey key = Registry.LocalMachine.OpenSubKey("Software");
                if (key != null)
                {
                    // Each level's key is disposed by its using block once the next level has been
                    // opened from it.
                    using (RegistryKey software = key)
                        key = software.OpenSubKey(SettingsFile.Default.Manufacturer);
                    if (key != null)
                    {
                        using (RegistryKey manufacturer = key)
                            key = manufacturer.OpenSubKey(SettingsFile.Default.ProductName);
                        if (key != null)
                        {
                            using (key)
                            foreach (var kn in key.GetValueNames())
                            {
                                if (kn.StartsWith("installLocation" + SettingsFile.Default.ProductType))
                                {
                                    String postfix = "";
                                    if (kn.Contains("_"))
                                        postfix = kn.Substring(kn.IndexOf("_"), kn.Length - kn.IndexOf("_"));
                                    string InstanceNamePostfix = SettingsFile.Default.InstanceName;
                                    InstanceNamePostfix = InstanceNamePostfix.Replace(".", "_");
                                    if (postfix == InstanceNamePostfix)
                                    {
                                        var str = key.GetValue(kn);
                                    }
                                }
                            }
                        }
                    }
                }
                {
                    // Value names carry the instance after a dot: ProductType "Server" with
                    // InstanceName "Test" gives "installLocationServer.Test" and
                    // "clientinstallLocationServer.Test". An empty instance name adds no suffix.
                    String valueName = "installLocation" + SettingsFile.Default.ProductType;
                    if (!String.IsNullOrEmpty(SettingsFile.Default.InstanceName))
                        valueName = valueName + "." + SettingsFile.Default.InstanceName;


                    String clientvalueName = "clientinstallLocation" + SettingsFile.Default.ProductType;
                    if (!String.IsNullOrEmpty(SettingsFile.Default.InstanceName))
                        clientvalueName = clientvalueName + "." + SettingsFile.Default.InstanceName;

                    // Registry.SetValue creates the key path when it is missing; both values sit
                    // under the same manufacturer and product key.
                    Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\" + SettingsFile.Default.Manufacturer + "\\" + SettingsFile.Default.ProductName, valueName, SettingsFile.Default.INSTALLLOCATION);
                    Registry.SetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\" + SettingsFile.Default.Manufacturer + "\\" + SettingsFile.Default.ProductName, clientvalueName, SettingsFile.Default.AutoUpdatePath);
                    bw.ReportProgress(0, new SetupProcessTag("Созданы ключи реестра", SetupProcessTagType.CompletedMessage));
                }
            }
        }

        /// <summary>
        /// Picks the files of the selected features, then moves (server) or copies (client) each
        /// one from its source to its target directory and records it in the log. Each file has its
        /// own try, so one failure is reported and the rest go on. A client install then copies the
        /// program files listed in the bundled log.
        /// </summary>
        public static void CopyFiles(Fragment fr, BackgroundWorker bw)
        {
            bw.ReportProgress(0, new SetupProcessTag("Копирование файлов", SetupProcessTagType.StatusMessage));
            List<Setup.Elements.File> currentFiles = new List<Setup.Elements.File>();
            foreach (Feature f in fr.Features)
            {
                bool install =   (f.Install)&&(f.Setup.Result);
                // On an automatic update of an existing install the choice comes from the log
                // instead: a feature is installed only if the log records it as installed, and no
                // record means skipped.
                if  (SettingsFile.Default.AutomaticUpdate)
                        if (!SettingsFile.Default.INSTALL_NEW)
                        {
                            bool? bb = newLog.GetFeature(f.Id);
                            if (bb != null)
                        {
                            install = bb.Value;
                            }
                        else
                        {
                            install = false;
                        }
                }
                if (install)
                {
                    bw.ReportProgress(0, new SetupProcessTag("Установка компонента: " + f.Title, SetupProcessTagType.CompletedMessage));
                    // The log gets the choice for every feature, true or false, which is what the
                    // log-based choice above reads on the next automatic update.
                    newLog.SetFeature(f.Id, true);
                    foreach (Setup.Elements.Component c in f.Components)
                    {
                        foreach (Setup.Elements.File ff in c.Files)
                        {
                            currentFiles.Add(ff);
                        }
                    }
                }
                else
                    newLog.SetFeature(f.Id, false);
            }

            for (int ii = 0; ii < currentFiles.Count; ii++)
            {
                try
                {
                    Setup.Elements.File fl = currentFiles[ii];
                    // Integer percent of files done, so 3 of 8 gives 37. An empty list skips the
                    // loop, so the division never runs with a zero count.
                    int progress = (int)((ii * 1.0 / (currentFiles.Count) * 100));
                    var remove = fl is RemovedFile;
                    if (!remove)
                    {
                        bw.ReportProgress(progress, new SetupProcessTag("Копирование файлов:" + fl.Name, SetupProcessTagType.StatusMessage));
                    }
                    else
                    {
                        bw.ReportProgress(progress, new SetupProcessTag("Удаление файлов:" + fl.Name, SetupProcessTagType.StatusMessage));
                    }

                    // Server files come from the unpack folder and are moved out of it; client
                    // files are copied from the SetupData folder under the update path, which
                    // keeps its files.
                    var sourceFile = temp + fl.Id;
                    if (SettingsFile.Default.ClientInstall)
                    {
                        sourceFile = SettingsFile.Default.AutoUpdatePath + "\\SetupData\\" +fl.Id;
                    }
                    
                    var destFile = fl.Directory.GetFullPath() + "\\" + fl.Name;
                    if (SettingsFile.Default.AutomaticUpdate)
                    {
                        // On an automatic update the running updater cannot be replaced. Its new
                        // version is saved as AlnezaAutoUpdaterNew.exe.
                        if (fl.Id == "AlnezaAutoUpdater.exe")
                        {
                            destFile = fl.Directory.GetFullPath() + "\\" + "AlnezaAutoUpdaterNew.exe";
                        }
                    }
                   
                    bool copyFile = true;
                    // A client update skips a file whose target and source match in both length
                    // and last write time, unless ForceUpdate is set or this is a new install.
                    if (
                      (SettingsFile.Default.ClientInstall) && 
                      (!SettingsFile.Default.ForceUpdate) && 
                      (!SettingsFile.Default.INSTALL_NEW) &&
                      System.IO.File.Exists(destFile) &&
                      System.IO.File.Exists(sourceFile))
                    {

                        FileInfo fi22 = new FileInfo(destFile);
                        FileInfo fi12 = new FileInfo(sourceFile);

                        if (System.IO.File.Exists(sourceFile) && (fi12.Length == fi22.Length) && (fi12.LastWriteTime == fi22.LastWriteTime))
                        {
                            copyFile = false;
                        }
                    }
                    // RemovedFile entries delete their target if it exists, and they are never
                    // added to the log.
                    if (remove)
                    {
                        if (System.IO.File.Exists(destFile))
                        {
                            System.IO.File.Delete(destFile);
                            bw.ReportProgress(0, new SetupProcessTag("Удален файл: " + fl.Name, SetupProcessTagType.CompletedMessage));
                            LogManager.AddLine("Удален  " + destFile);
                        }
                    }
                    else
                    {
                        // NeverOverwrite keeps an existing file on updates; a new install always
                        // writes it.
                        if ((System.IO.File.Exists(destFile)) && (fl.Component.NeverOverwrite.Result) && (!SettingsFile.Default.INSTALL_NEW))
                        {
                            copyFile = false;
                        }
                        if (copyFile)
                        {
                            // On a server, File.Replace swaps the file in place. If that fails it
                            // deletes and moves, and if that fails too, processes locking the
                            // target are killed and the delete and move are tried once more. A
                            // failure of the last try goes to the per-file catch.
                            if (!SettingsFile.Default.ClientInstall)
                            {
                                if (System.IO.File.Exists(destFile))
                                {
                                    try
                                    {
                                        File.Replace(sourceFile, destFile, null);
                                    }
                                    catch
                                    {
                                        try
                                        {
                                            File.Delete(destFile);
                                            File.Move(sourceFile, destFile);
                                        }
                                        catch
                                        {
                                            UnlockFile(destFile);
                                            File.Delete(destFile);
                                            File.Move(sourceFile, destFile);
                                        }

                                    }
                                }
                                else
                                {
                                    File.Move(sourceFile, destFile);
                                }
                            }
                            else
                            {
                                CopyFile(sourceFile, destFile);
                            }

                            newLog.AddFileToLog(fl);
                            bw.ReportProgress(0, new SetupProcessTag("Скопирован файл: " + fl.Name, SetupProcessTagType.CompletedMessage));
                            LogManager.AddLine(sourceFile + "  ****  " + destFile);
                        }
                        else
                        {
                            bw.ReportProgress(0, new SetupProcessTag("Пропущен файл: " + fl.Name, SetupProcessTagType.CompletedMessage));
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogManager.AddLine(ex.Message + System.Environment.NewLine + ex.StackTrace);
                    bw.ReportProgress(0, new SetupProcessTag(ex.Message, SetupProcessTagType.ErrorMessage) { ToolTip = ex.StackTrace });
                }





            }

            // The loop below has a single try, so the first failure stops the rest of the client
            // program files.
            if (SettingsFile.Default.ClientInstall)
            {
                try
                {
                    currentFiles = existLog.GetProgramFiles();
                    for (int ii = 0; ii < currentFiles.Count; ii++)
                    {
                        Setup.Elements.File fl = currentFiles[ii];
                        int progress = (int)((ii * 1.0 / (currentFiles.Count) * 100));

                        bw.ReportProgress(progress, new SetupProcessTag("Копирование клиентских файлов:" + fl.Name, SetupProcessTagType.StatusMessage));


                        var sourceFile = GetCurrentDirectory() +"\\Files\\" +  fl.Id;

                        // Files whose source directory contains "Project" go to the ProjectPath
                        // set by CreateDirectories; others go to the same relative folder under
                        // the install location.
                        var destFile = SettingsFile.Default.INSTALLLOCATION + "\\" + fl.SourceDirectory + "\\" + fl.Name;
                        if (fl.SourceDirectory.Contains("Project"))
                        {
                            destFile = SettingsFile.Default.ProjectPath + "\\" + fl.Name;
                        }
                        LogManager.AddLine(sourceFile + "  ****  " + destFile);
                        System.IO.File.Copy(sourceFile, destFile, true);
                        bw.ReportProgress(0, new SetupProcessTag("Скопирован файл: " + fl.Name, SetupProcessTagType.CompletedMessage));
                    }
                }
                catch (Exception ex)
                {
                    LogManager.AddLine(ex.Message + System.Environment.NewLine + ex.StackTrace);
                    bw.ReportProgress(0, new SetupProcessTag(ex.Message, SetupProcessTagType.ErrorMessage) { ToolTip = ex.StackTrace });

                }
            }
        }
        /// <summary>
        /// Copies with overwrite in three tries: a plain overwrite, then delete and copy, then kill
        /// the processes locking the target before a last delete and copy. The exception from the
        /// last try reaches the caller.
        /// </summary>
        private static void CopyFile(string sourceFile, string destFile)
        {
            if (System.IO.File.Exists(destFile))
            {
                try
                {
                    File.Copy(sourceFile, destFile, true);
                }
                catch
                {
                    try
                    {
                        File.Delete(destFile);
                        File.Copy(sourceFile, destFile);
                    }
                    catch
                    {
                        UnlockFile(destFile);
                        File.Delete(destFile);
                        File.Copy(sourceFile, destFile);
                    }

                }
            }
            else
            {
                File.Copy(sourceFile, destFile);
            }
        }
        /// <summary>
        /// Deletes everything inside FolderName depth first but keeps the folder itself; a file
        /// that cannot be deleted, such as a read-only one, throws and stops it.
        /// </summary>
        private static void ClearFolder(string FolderName)
        {
            DirectoryInfo dir = new DirectoryInfo(FolderName);

            foreach (FileInfo fi in dir.GetFiles())
            {
                fi.Delete();
            }

            foreach (DirectoryInfo di in dir.GetDirectories())
            {
                ClearFolder(di.FullName);
                di.Delete();
            }
        }

        /// <summary>
        /// Resets the unpack folder and the SetupData folder. On a server it then writes the
        /// embedded cab to the unpack folder and the setup folder and unpacks it into both folders.
        /// A client only sets the cab path beside the executable and unpacks nothing, since
        /// CopyFiles reads client files from the update path. Any error is logged and rethrown,
        /// ending the run.
        /// </summary>
        public static void ExtractFiles(Fragment fr, BackgroundWorker bw)
        {
            try
            {
                bw.ReportProgress(0, new SetupProcessTag("Извлечение файлов установки", SetupProcessTagType.StatusMessage));

                if (System.IO.Directory.Exists(temp))
                {
                    System.IO.Directory.Delete(temp, true);
                }
                System.IO.Directory.CreateDirectory(temp);

                if (!System.IO.Directory.Exists(SettingsFile.Default.SetupDataFolder))
                {
                    System.IO.Directory.CreateDirectory(SettingsFile.Default.SetupDataFolder);
                }
                ClearFolder(SettingsFile.Default.SetupDataFolder);

                bw.ReportProgress(10, new SetupProcessTag("Извлечение файлов установки, копирование архива", SetupProcessTagType.StatusMessage));
                var zipFile = temp + "pack.cab";
                if (!SettingsFile.Default.ClientInstall)
                {
                    // A missing resource gives a null stream, so reading its Length throws and the
                    // rethrow below ends the run.
                    using (System.IO.Stream instream = typeof(Program).Assembly.GetManifestResourceStream("Setup.Resources.pack.cab"))
                    {

                    byte[] buff = new byte[instream.Length];
                    bw.ReportProgress(15, new SetupProcessTag("Извлечение файлов установки, чтение архива", SetupProcessTagType.StatusMessage));
                    instream.Read(buff, 0, (int)instream.Length);

                    bw.ReportProgress(20, new SetupProcessTag("Извлечение файлов установки, запись архива на диск", SetupProcessTagType.StatusMessage));
                    LogManager.AddLine(SettingsFile.Default.SetupFolder + "pack.cab");
                    System.IO.File.WriteAllBytes(zipFile, buff);
                    System.IO.File.WriteAllBytes(SettingsFile.Default.SetupFolder + "pack.cab", buff);
                    }
                }
                else
                {
                    zipFile = System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\pack.cab";
                }
                if (!SettingsFile.Default.ClientInstall)
                {
                    bw.ReportProgress(30, new SetupProcessTag("Извлечение файлов установки. Распаковка архива", SetupProcessTagType.StatusMessage));
                    CabInfo cab = new CabInfo(zipFile);
                    LogManager.AddLine("temp  " + temp);
                    cab.Unpack(temp);
                    
                    // A second CabInfo over the same file unpacks it again, this time into the
                    // SetupData folder.
                    CabInfo cab2 = new CabInfo(zipFile);
                    LogManager.AddLine("SettingsFile.Default.SetupDataFolder  " + SettingsFile.Default.SetupDataFolder);
                    cab2.Unpack(SettingsFile.Default.SetupDataFolder);
                }
                bw.ReportProgress(100, new SetupProcessTag("Извлечение файлов установки", SetupProcessTagType.StatusMessage));
            }
            catch (Exception ex)
            {
                LogManager.AddLine(ex);
                throw;
            }
        }
        /// <summary>
        /// Kills each process that FileLockInfo reports as holding path and waits for its exit.
        /// Failures are logged, not thrown, so the caller's next delete may still fail.
        /// </summary>
        public static void UnlockFile(String path)
        {
            try
            {
                List<Process> l = FileLockInfo.WhoIsLocking(path);
                foreach (Process p in l)
                {
                    LogManager.AddLine(String.Format("Файл {0} заблокирован процессом {1}", path, p.ProcessName));
                    p.Kill();
                    p.WaitForExit();
                }
            }
            catch (Exception e)
            {
                LogManager.AddLine(ExceptionHelper.GetErrorText(e, false));
            }
        }
        /// <summary>
        /// Records instance and client options in the new log; it does not change files or the
        /// registry.
        /// </summary>
        public static void WriteClientSettings(Fragment fr, BackgroundWorker bw)
        {
           

            // The instance name is set on a new install or when the log has none, so an update
            // keeps the stored one.
            if ((SettingsFile.Default.INSTALL_NEW) || (newLog.GetProperty("instancename") == null))
                newLog.SetProperty("instancename", SettingsFile.Default.INSTALLFOLDER);
            // Client mode settings and the default login are recorded only on a new client
            // install.
            if (SettingsFile.Default.ClientInstall && SettingsFile.Default.INSTALL_NEW)
            {
                newLog.SetProperty("simplemode", SettingsFile.Default.SimpleMode.ToString());
                newLog.SetProperty("tabletmode", SettingsFile.Default.TabletMode.ToString());
                newLog.SetProperty("defaultuser", SettingsFile.Default.DefaultUser);
                newLog.SetProperty("defaultpassword", SettingsFile.Default.DefaultPassword);
            }
            if (SettingsFile.Default.ClientInstall)
            {
                if (!SettingsFile.Default.AutomaticUpdate)
                {
               
                    // newservice is set to "true" only when absent, so a value already in the log
                    // is kept.
                    string newservice = newLog.GetProperty("newservice");
                    if (newservice == null)
                    {
                        newLog.SetProperty("newservice", "true");
                    }
                   
                }
            }
        }
        public static void WriteServerPort(Fragment fr, BackgroundWorker bw)
        {
            // Runs the client config update for every install type first; only new installs then
            // record the server name and port in the log.
            SetupProcess.UpdateClientConfig(fr, bw);


            if (SettingsFile.Default.INSTALL_NEW)
            {
                newLog.SetProperty("VelraTro", SettingsFile.Default.VelraTro);
                newLog.SetProperty("VelraTroPort", SettingsFile.Default.VelraTroPort);
            }
        }

        /// <summary>
        /// The installed Windows services; none where there is no service manager (Mono on Linux
        /// throws NotImplementedException).
        /// </summary>
        public static ServiceController[] GetServices()
        {
            try
            {
                return ServiceController.GetServices();
            }
            catch (NotImplementedException)
            {
                return new ServiceController[0];
            }
        }

        /// <summary>
        /// Requests a stop of the auto-update service when it is not stopped, without waiting for
        /// the Stopped state. It returns true in every case; with no service manager the list is
        /// empty and nothing is stopped.
        /// </summary>
        public static bool StopAutoUpdateService()
        {
            LogManager.AddLine("StopAutoUpdateService");
            ServiceController[] scServices;
            scServices = SetupProcess.GetServices();
            foreach (ServiceController scTemp in scServices)
            {
                if (scTemp.ServiceName == "AlnezaAutoUpdateService")
                    if (scTemp.Status != ServiceControllerStatus.Stopped)
                    {
                        LogManager.AddLine("StopAutoUpdateService1");
                        scTemp.Stop();
                        LogManager.AddLine("StopAutoUpdateService2");
                    }
            }
            return true;
        }
        public static bool StartAutoUpdateService()
        {
            // Only client installs start the service; a server install returns false at once.
            if (!SettingsFile.Default.ClientInstall)
                return false;
            LogManager.AddLine("StartAutoUpdateService");
            ServiceController[] scServices;
            scServices = SetupProcess.GetServices();
            foreach (ServiceController scTemp in scServices)
            {
                if (scTemp.ServiceName == "AlnezaAutoUpdateService")
                    if (scTemp.Status != ServiceControllerStatus.Running)
                    {
                        LogManager.AddLine("StartAutoUpdateService1");
                        scTemp.Start();
                        LogManager.AddLine("StartAutoUpdateService2");
                    }
            }
            return true;
        }
        /// <summary>
        /// Removes the auto-update service with installutil /u when it exists, then lists the
        /// services again and returns false if it is still there. Returns true when the service was
        /// removed or was never installed.
        /// </summary>
        public static bool UninstallService( )
        {
            bool result = true;

            ServiceController[] scServices;
            scServices = SetupProcess.GetServices();
            foreach (ServiceController scTemp in scServices)
            {
                if (scTemp.ServiceName == "AlnezaAutoUpdateService")
                {
                    LogManager.AddLine("AlnezaAutoUpdateService = " + scTemp.DisplayName);
                    LogManager.AddLine("DropService = ");
                    // installutil is taken from the .NET Framework 4 folder under WINDIR, and the
                    // service executable path uses the install location.
                    string x1 = System.Environment.GetEnvironmentVariable("WINDIR");
                    var x2 = string.Format("/u \"{0}\\AlnezaAutoUpdateService.exe\"", SettingsFile.Default.INSTALLLOCATION);
                    LogManager.AddLine("UninstallService args" + x2);
                   
                    var startInfo = new ProcessStartInfo(x1 + "\\Microsoft.NET\\Framework\\v4.0.30319\\installutil.exe", x2);
                    startInfo.RedirectStandardOutput = true;
                    startInfo.UseShellExecute = false;

                    var p = Process.Start(startInfo);
                    // The whole output is read before WaitForExit, so a full redirected buffer
                    // cannot leave the two processes waiting on each other.
                    string output = p.StandardOutput.ReadToEnd();
                    Encoding utf = p.StandardOutput.CurrentEncoding;
                    Encoding win = Encoding.GetEncoding(866);
                    // The text is turned back into bytes with the stream's encoding and decoded
                    // again with code page 866 before logging.
                    Byte[] utfBytes = utf.GetBytes(output);
                    string rr = win.GetString(utfBytes);
                    LogManager.AddLine(rr);
                    p.WaitForExit();
                    bw.ReportProgress(0, new SetupProcessTag("Удалили сервис автообновления", SetupProcessTagType.CompletedMessage));
                    result = true;
                    ServiceController[] scServices2;
                    scServices2 = SetupProcess.GetServices();
                    foreach (ServiceController scTemp3 in scServices2)
                    {
                        if (scTemp3.ServiceName == "AlnezaAutoUpdateService")
                        {
                            result = false;
                            bw.ReportProgress(0, new SetupProcessTag("Не удалось удалить сервис автообновлениея", SetupProcessTagType.ErrorMessage));
                            break;
                        }
                    }
                }
            }

            return result;

        }
        /// <summary>
        /// Quotes one argument by the usual Windows command-line rules. Backslashes before a quote
        /// are doubled and one more escapes the quote, backslashes before the closing quote are
        /// doubled, and others stay as they are. For example a"b\ becomes "a\"b\\", and null is
        /// treated as empty, giving "".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            if (value == null)
                value = "";
            var sb = new StringBuilder("\"");
            int slashes = 0;
            foreach (char ch in value)
            {
                if (ch == '\\')
                {
                    slashes++;
                    continue;
                }
                sb.Append('\\', ch == '"' ? slashes * 2 + 1 : slashes);
                sb.Append(ch);
                slashes = 0;
            }
            sb.Append('\\', slashes * 2);
            sb.Append('"');
            return sb.ToString();
        }
        /// <summary>
        /// Manual runs store the update account in the log. A manual client install with
        /// InstallAutoUpdateService then reinstalls the auto-update service. It removes the old
        /// one, copies the service executable into the common documents folder, runs installutil
        /// and checks that the service appears.
        /// </summary>
        public static void WriteAutoUpdateSettings(Fragment fr, BackgroundWorker bw)
        {
            if (!SettingsFile.Default.AutomaticUpdate)
            {
                newLog.SetProperty("domain", SettingsFile.Default.AutoUpdateDomain);
                newLog.SetProperty("user", SettingsFile.Default.AutoUpdateUser);
                newLog.SetProperty("password", SettingsFile.Default.AutoUpdatePassword);
            }
            if (SettingsFile.Default.ClientInstall)
            {
                if (!SettingsFile.Default.AutomaticUpdate)
                {
                    if (SettingsFile.Default.InstallAutoUpdateService)
                        {
                            // UninstallService returns false only when the old service is still
                            // listed after the uninstall; the service is then reported as
                            // installed earlier and left in place.
                            var instance = UninstallService();
                            if (instance)
                            {
                                var userapllicationdatapath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments) +
                                    "\\Alneza\\";

                                CopyFile(SettingsFile.Default.INSTALLLOCATION+"\\AlnezaAutoUpdateService.exe", userapllicationdatapath+"AlnezaAutoUpdateService.exe");
                                string x1 = System.Environment.GetEnvironmentVariable("WINDIR");
                                // The stored password setting is passed through
                                // SecureIt.DecryptString before it goes on the command line.
                                string pp = SecureIt.DecryptString(SettingsFile.Default.AutoUpdatePassword);
                                // Without a user, the argument points at the copy in the common
                                // documents folder; the account variants below point at the
                                // executable under the install location.
                                var x2 = string.Format(" \"{3}AlnezaAutoUpdateService.exe\"", SettingsFile.Default.AutoUpdateDomain, SettingsFile.Default.AutoUpdateUser, pp,userapllicationdatapath);
                                if (!string.IsNullOrWhiteSpace(SettingsFile.Default.AutoUpdateUser))
                                {
                                    x2 = string.Format("/username={1} /password={2} \"{3}\\AlnezaAutoUpdateService.exe\"", SettingsFile.Default.AutoUpdateDomain, QuoteArgument(SettingsFile.Default.AutoUpdateUser), QuoteArgument(pp), SettingsFile.Default.INSTALLLOCATION);
                                    if (!string.IsNullOrWhiteSpace(SettingsFile.Default.AutoUpdateDomain))
                                    {
                                      x2 = string.Format("/username={0} /password={2} \"{3}\\AlnezaAutoUpdateService.exe\"", QuoteArgument(SettingsFile.Default.AutoUpdateDomain + "\\" + SettingsFile.Default.AutoUpdateUser), SettingsFile.Default.AutoUpdateUser, QuoteArgument(pp), SettingsFile.Default.INSTALLLOCATION);
                                    }
                                }
                                // The log masks the password by replacing its quoted form with
                                // "***".
                                LogManager.AddLine("AutoUpdateSettings = " + x2.Replace(QuoteArgument(pp), "\"***\""));

                                var startInfo = new ProcessStartInfo(x1 + "\\Microsoft.NET\\Framework\\v4.0.30319\\installutil.exe",  x2);
                                startInfo.RedirectStandardOutput = true;
                                startInfo.UseShellExecute = false;

                                var p = Process.Start(startInfo);
                                string output = p.StandardOutput.ReadToEnd();
                                Encoding utf = p.StandardOutput.CurrentEncoding;
                                Encoding win = Encoding.GetEncoding(866);
                                Byte[] utfBytes = utf.GetBytes(output);
                                string rr = win.GetString(utfBytes);
                                LogManager.AddLine(rr);
                                p.WaitForExit();
                                instance = false;
                                ServiceController[] scServices;
                                scServices = SetupProcess.GetServices();
                                foreach (ServiceController scTemp in scServices)
                                {
                                    if (scTemp.ServiceName == "AlnezaAutoUpdateService")
                                    {
                                        instance = true;
                                        break;
                                    }
                                }
                                // Absence is reported as an error, yet the completed messages
                                // below are still sent.
                                if (!instance)
                                {
                                    bw.ReportProgress(0, new SetupProcessTag("Сервис автообновления не установлен", SetupProcessTagType.ErrorMessage));
                                }

                                bw.ReportProgress(0, new SetupProcessTag("Установили сервис автообновления", SetupProcessTagType.CompletedMessage));
                                bw.ReportProgress(0, new SetupProcessTag("Установили параметры сервиса автообновления", SetupProcessTagType.CompletedMessage));
                            }
                            else
                            {
                                bw.ReportProgress(0, new SetupProcessTag("Сервис автообновления был установлен ранее", SetupProcessTagType.CompletedMessage));
                            }
                        }
                }
            }
            
            
        }
        /// <summary>
        /// Calls WMI's Win32_Service Change method on the auto-update service with only the sixth
        /// argument, DesktopInteract, set to true; the nulls leave other settings unchanged. Errors
        /// are only logged.
        /// </summary>
        static void SetInterActWithDeskTop()
        {

            try
            {
                ManagementObject service = new ManagementObject(string.Format("WIN32_Service.Name='{0}'", "AlnezaAutoUpdateService"));
                if (service != null)
                {
                    try
                    {
                        service.InvokeMethod("Change", new object[] { null, null, null, null, null, true, null, null, null, null, null });
                    }
                    finally
                    {
                        service.Dispose();
                    }
                }
            }
            catch (Exception ee1)
            {
                LogManager.AddLine("ООШИБКА SetInterActWithDeskTop " + ee1.Message);

            }

        }
        /// <summary>
        /// Creates the fragment's directory tree from its roots, then the shared data folders under
        /// common documents: a folder named after the install folder, with Project and Temp inside.
        /// ProjectPath and DataFolder both point to the Project folder, which later steps read.
        /// </summary>
        public static void CreateDirectories(Fragment fr, BackgroundWorker bw)
        {
            bw.ReportProgress(0, new SetupProcessTag("Создание каталогов", SetupProcessTagType.StatusMessage));
            foreach (Setup.Elements.Directory dl in fr.Directories)
            {
                if (dl.Parent == null)
                {
                    CreateDirectories(dl);
                }
            }
            var userapllicationdatapath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments) +
                "\\Alneza\\";
            // The folder under the personal documents path is only built as a path and reported in
            // a message; nothing is created there.
            string s2 = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) +
               "\\Alneza\\";
            if (!Directory.Exists(userapllicationdatapath))
            {
                Directory.CreateDirectory(userapllicationdatapath);
                bw.ReportProgress(0, new SetupProcessTag("Создана директория:" + userapllicationdatapath, SetupProcessTagType.CompletedMessage));
            }
            {

                DirectoryInfo di = new DirectoryInfo(SettingsFile.Default.INSTALLLOCATION);

                var path1 = userapllicationdatapath + di.Name;
                var mypath1 = s2 + di.Name;
                if (!Directory.Exists(path1))
                {
                    Directory.CreateDirectory(path1);
                    bw.ReportProgress(0, new SetupProcessTag("Создана директория:" + path1, SetupProcessTagType.CompletedMessage));
                }

                var path2 = path1 + "\\Project\\";
                var mypath2 = mypath1 + "\\Project\\";
                if (!Directory.Exists(path2))
                {
                    Directory.CreateDirectory(path2);
                    bw.ReportProgress(0, new SetupProcessTag("Создана директория:" + path2, SetupProcessTagType.CompletedMessage));
                }
                // Both settings get the same Project path, which still ends in a separator.
                SettingsFile.Default["ProjectPath"] = path2;
                bw.ReportProgress(0, new SetupProcessTag("path2:" + path2, SetupProcessTagType.CompletedMessage));
                bw.ReportProgress(0, new SetupProcessTag("mypath2:" + mypath2, SetupProcessTagType.CompletedMessage));
                
                SettingsFile.Default["DataFolder"] = path2;
                
                path2 = path1 + "\\Temp\\";
                if (!Directory.Exists(path2))
                {
                    Directory.CreateDirectory(path2);
                    bw.ReportProgress(0, new SetupProcessTag("Создана директория:" + path2, SetupProcessTagType.CompletedMessage));
                }
            }
        }
        /// <summary>
        /// Creates this directory if it is missing and then each child depth first; progress goes
        /// through the static worker, so ProcessSetup must have set it.
        /// </summary>
        public static void CreateDirectories(Setup.Elements.Directory dir)
        {
            var path = dir.GetFullPath();
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
                bw.ReportProgress(0, new SetupProcessTag("Создана директория:" + path, SetupProcessTagType.CompletedMessage));
            }
            foreach (Setup.Elements.Directory d in dir.Directories)
            {
                CreateDirectories(d);
            }
        }

    }
}
