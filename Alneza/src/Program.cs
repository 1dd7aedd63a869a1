/*
 * Starts the desktop client and decides whether to run it in this process or hand the command line
 * to a copy that is already running. A first copy reads "/name=value" switches, sets up the
 * program, data, temp and file folders, and may replace or launch the auto-updater. It then merges
 * in defaults from the install log and opens a main form, or runs a windowless client context. A
 * later copy started with a "/user…" switch instead sends its first argument to the running copy
 * over .NET remoting on the client port. The mutex, the FirstInstance and Closed flags, and the
 * assembly resolver's cached file list are shared state across these steps.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using Calculation.BaseControls;
using Calculation.Controls;
using Calculation.Controls.Service;
using Calculation.Database;
using Calculation.Dialogs;
using Calculation.Properties;
using Calculation.Service;
using Calculation.Forms;
using DevExpress.UserSkins;
using Service;
using System.IO;
using System.Reflection;
using DevExpress.Skins;
using System.Runtime.InteropServices;

namespace Calculation
{
    static class Program
    {
        /// <summary>
        /// Win32 call that marks the process as DPI aware, so Windows does not bitmap-scale its
        /// windows; it has to run before the first window is created, which is why it is the first
        /// step of Main.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool SetProcessDPIAware();
        [STAThread]
        static void Main(string[] args)
        {
            try
            {                       
                // user32 exists only on Windows.
                if(System.Environment.OSVersion.Platform == PlatformID.Win32NT && System.Environment.OSVersion.Version.Major >= 6)
                    SetProcessDPIAware();
                // Each argument is passed through MaskSecretArg before logging, so a "/password=…"
                // switch appears as "/password=***" in the log.
                string tmpargs = "";
                if (args != null)
                {
                    foreach (var item in args)
                    {
                        tmpargs += MaskSecretArg(item) + " ";
                    }
                }
                LogManager.Add("arg = " + tmpargs, false);

                var localPath = System.Windows.Forms.Application.LocalUserAppDataPath;
                // The out flag is true only when this call created the named mutex, meaning no
                // other copy of the program holds it; the mutex object is kept reachable until the
                // end of Main by GC.KeepAlive so the name stays held while this copy runs.
                System.Threading.Mutex mutex = new System.Threading.Mutex(false, "CalcMutexUniqueName", out FirstInstance);
                // Under Mono a named mutex stays inside its process; there a running client is found by
                // its IClientRemote port.
                if (FirstInstance && Environment.OSVersion.Platform != PlatformID.Win32NT)
                    FirstInstance = !ClientRemote.IsRunning(new ConnectOptions().PortClient);
                // Full startup runs when this is the first copy, when there are no arguments, or
                // when no argument starts with "/user" other than "/username". For example,
                // "/user=7" while a copy is running goes to the remote branch, but "/username=Ann"
                // starts a full second copy.
                if (FirstInstance || args.Length == 0 || args.FindIndex(x => x.StartsWith("/user") && !x.StartsWith("/username")) == -1)
                {
                    LogManager.Add("ERR1", false);
                    // Each switch below is found with the first argument that starts with its name
                    // and is read as the text after '='. A value that does not parse leaves the
                    // default in place, so "/showui=yes" keeps showui true.
                    var showui = true;
                    var task = args.FirstOrDefault(x => x.StartsWith("/showui"));
                    if (!string.IsNullOrWhiteSpace(task))
                    {
                        // Split on every '=' and take the second piece, so "/formname=A=B" yields
                        // "A"; a switch with no '=' is ignored.
                        var part = task.Split('=');
                        if (part != null && part.Length > 1)
                        {
                            var r = false;
                            if (Boolean.TryParse(part[1], out r))
                            {
                                showui = r;
                            }
                        }
                    }

                    bool serverprocess = false;
                    task = args.FirstOrDefault(x => x.StartsWith("/serverprocess"));
                    if (!string.IsNullOrWhiteSpace(task))
                    {
                        var part = task.Split('=');
                        if (part != null && part.Length > 1)
                        {
                            var r = false;
                            if (Boolean.TryParse(part[1], out r))
                            {
                                serverprocess = r;
                            }
                        }
                    }

                    string formname = "";
                    task = args.FirstOrDefault(x => x.StartsWith("/formname"));
                    if (!string.IsNullOrWhiteSpace(task))
                    {
                        var part = task.Split('=');
                        if (part != null && part.Length > 1)
                        {
                            formname = part[1];
                        }
                    }

                    // Nullable so that a missing switch can later be filled from the install log,
                    // while an explicit command-line value takes priority over it.
                    bool? simplemode = null;
                    task = args.FirstOrDefault(x => x.StartsWith("/simplemode"));
                    if (!string.IsNullOrWhiteSpace(task))
                    {
                        var part = task.Split('=');
                        if (part != null && part.Length > 1)
                        {
                            var r = false;
                            if (Boolean.TryParse(part[1], out r))
                            {
                                simplemode = r;
                            }
                        }
                    }
                    bool? tabletmode = null;
                    task = args.FirstOrDefault(x => x.StartsWith("/tabletmode"));
                    if (!string.IsNullOrWhiteSpace(task))
                    {
                        var part = task.Split('=');
                        if (part != null && part.Length > 1)
                        {
                            var r = false;
                            if (Boolean.TryParse(part[1], out r))
                            {
                                tabletmode = r;
                            }
                        }
                    }

                    // Read from "/username"; the "/user" check above deliberately excludes this
                    // switch.
                    string userCaption = null;
                    task = args.FirstOrDefault(x => x.StartsWith("/username"));
                    if (!string.IsNullOrWhiteSpace(task))
                    {
                        var part = task.Split('=');
                        if (part != null && part.Length > 1)
                        {
                            userCaption = part[1];
                        }
                    }

                    string password = null;
                    task = args.FirstOrDefault(x => x.StartsWith("/password"));
                    if (!string.IsNullOrWhiteSpace(task))
                    {
                        var part = task.Split('=');
                        if (part != null && part.Length > 1)
                        {
                            password = part[1];
                        }
                    }

                    bool ismd5 = false;
                    task = args.FirstOrDefault(x => x.StartsWith("/md5"));
                    if (!string.IsNullOrWhiteSpace(task))
                    {
                        var part = task.Split('=');
                        if (part != null && part.Length > 1)
                        {
                            var r = false;
                            if (Boolean.TryParse(part[1], out r))
                            {
                                ismd5 = r;
                            }
                        }
                    }

                    // Stays -1 when "/partid" is absent or not an integer; only values above zero
                    // open a part in the windowed path.
                    var partId = -1;
                    task = args.FirstOrDefault(x => x.StartsWith("/partid"));
                    if (!string.IsNullOrWhiteSpace(task))
                    {
                        var part = task.Split('=');
                        if (part != null && part.Length > 1)
                        {
                            int r = 0;
                            if (Int32.TryParse(part[1], out r))
                            {
                                partId = r;
                            }
                        }
                    }


                    // The message and wait providers are registered before the wait form is shown,
                    // because the wait form is looked up through the service provider.
                    if (showui)
                    {
                        ServiceProvider.AddService(typeof(IIxsafenMessageProvider), new IxsafenXtraMessageBox());
                        ServiceProvider.AddService(typeof(IWaitProvider), new WaitProvider());
                        Wait.ShowWaitForm();
                    }
                    LogManager.Add("ERR2", false);
                    AppDomain currentDomain = AppDomain.CurrentDomain;
                    // "Plugins" is added to the probing path and the resolve handler is hooked
                    // before any plugin or part type is touched, so later loads can find
                    // assemblies outside the program folder.
                    AppDomain.CurrentDomain.AppendPrivatePath("Plugins");
                    AppDomain.CurrentDomain.AssemblyLoad += CurrentDomain_AssemblyLoad;
                    AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
                    // All default folders hang off the executable's base directory with a trailing
                    // backslash, e.g. "C:\App\" gives "C:\App\Project\" and "C:\App\Plugins\".
                    ApplicationOptions.ProgramPath = AppDomain.CurrentDomain.BaseDirectory + "\\";
                    ApplicationOptions.ProjectPath = ApplicationOptions.ProgramPath + "Project\\";
                    ApplicationOptions.PluginsPath = ApplicationOptions.ProgramPath + "Plugins\\";
                    ApplicationOptions.DatabasePath = ApplicationOptions.ProgramPath + "DataBase\\"; 
                    ApplicationOptions.SetupPath = ApplicationOptions.ProgramPath + "Setup\\";
                    LogManager.Add("ERR3", false);
                    // These three start in the program folder and are replaced below only for an
                    // installed copy.
                    string pathDoc = ApplicationOptions.ProjectPath;
                    var tempPath = ApplicationOptions.ProgramPath + "Temp\\";
                    var filepath = ApplicationOptions.ProgramPath + "Files\\";
                    // In an installed copy the project, temp and files folders move to Common
                    // Documents under "Alneza\<program folder name>", so several installs stay
                    // apart and users share the same data.
                    if (Options.IsInstalled)
                    {
                        // The program folder's own name is used as the subfolder, e.g. a program
                        // in "C:\Apps\Main" stores projects in "<Common
                        // Documents>\Alneza\Main\Project\".
                        DirectoryInfo localdi = new DirectoryInfo(ApplicationOptions.ProgramPath);
                        pathDoc = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\Alneza\\" + localdi.Name + "\\Project\\";
                        // On a client machine, project files from an older per-user Documents
                        // location are copied (overwriting) into the shared folder, and the old
                        // folder is renamed to ProjectOld so the copy happens only while the old
                        // folder still exists; any failure is swallowed and startup continues.
                        if (Options.IsClientMachine)
                        {
                            try
                            {
                                var prOld = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Alneza\\" + localdi.Name + "\\Project\\";
                                var pathDocOld = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Alneza\\" + localdi.Name + "\\ProjectOld\\";
                                if (Directory.Exists(prOld))
                                {
                                    Directory.CreateDirectory(pathDoc);
                                    var allfiles = Directory.GetFiles(prOld);
                                    foreach (var item in allfiles)
                                        File.Copy(item, Path.Combine(pathDoc, Path.GetFileName(item)), true);

                                    Directory.Move(prOld, pathDocOld);

                                }
                            }
                            catch
                            {
                            }
                        }
                        else
                            LogManager.Instance.FileName = "alneza_" + Environment.UserName + ".log";
                        // On an installed copy temp and file paths move with the project path; on
                        // a non-installed copy all three stay under the program folder.
                        tempPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\Alneza\\" + localdi.Name + "\\Temp\\";
                        filepath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\Alneza\\" + localdi.Name + "\\Files\\";
                    }
                    LogManager.Add("ERR4 " + pathDoc, false);

                    LogManager.Add("path " + pathDoc, false);
                    LogManager.Add("tempPath " + tempPath, false);
                    ApplicationOptions.DataPath = pathDoc;
                    ApplicationOptions.TempPath = tempPath;
                    ApplicationOptions.FilePath = filepath;
                    // The three folders are created before anything writes to them, so later file
                    // copies into DataPath do not fail on a missing directory.
                    if (!Directory.Exists(pathDoc))
                        Directory.CreateDirectory(pathDoc);
                    if (!Directory.Exists(tempPath))
                        Directory.CreateDirectory(tempPath);
                    if (!Directory.Exists(filepath))
                        Directory.CreateDirectory(filepath);
                    // An empty SetupFolder setting leaves SetupPathServer untouched.
                    if (!string.IsNullOrEmpty(Settings.Default.SetupFolder))
                        ApplicationOptions.SetupPathServer = Settings.Default.SetupFolder + "\\";
                    // The server the install names (Alneza.exe.config, written by the setup).
                    ApplicationOptions.Address = Settings.Default.Server;
                    ApplicationOptions.Port = Settings.Default.Port;

                    // Handler for unhandled exceptions on the UI thread; it has to be attached
                    // before Application.Run to take effect.
                    Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);
                    Thread.CurrentThread.Name = "MainThread";

                    if ((args != null) && (args.Length > 0))
                    {
                       var tmpa = string.Concat(args.Select(MaskSecretArg));
                        LogManager.Add("args " + tmpa, false);
                    }
                    else
                    {
                        LogManager.Add("args ", false);
                    }

                    LogManager.Add("Options.IsInstalled " + Options.IsInstalled, true);
                    LogManager.Add("Options.IsClientMachine " + Options.IsClientMachine, true);
                    LogManager.Add("ApplicationOptions.ProgramPath " + ApplicationOptions.ProgramPath, true);
                    LogManager.Add("ApplicationOptions.DataPath " + ApplicationOptions.DataPath, true);
                    LogManager.Add("ApplicationOptions.TempPath " + ApplicationOptions.TempPath, true);
                    LogManager.Add("ApplicationOptions.ProjectPath " + ApplicationOptions.ProjectPath, true);
                    LogManager.Add("Load", true);
                    
                    
                    // Becomes true only if a Windows service with the exact name
                    // AlnezaAutoUpdateService is installed; on other platforms the list is empty
                    // and this stays false.
                    bool isInstallAutoupdaterService = false;
                    // Windows services exist only on Windows (Mono throws NotImplementedException).
                    ServiceController[] scServices = Environment.OSVersion.Platform == PlatformID.Win32NT ? ServiceController.GetServices() : new ServiceController[0];
                    foreach (ServiceController scTemp in scServices)
                    {
                        if (scTemp.ServiceName == "AlnezaAutoUpdateService")
                        {
                            isInstallAutoupdaterService = true;
                            break;
                        }
                    }
                    try
                    {
                        //ЗАМЕНА AlnezaAutoUpdater
                        if (System.IO.File.Exists(ApplicationOptions.ProgramPath+"AlnezaAutoUpdaterNew.exe"))
                        {
                            //устанавливаем время обновления в 0
                            Settings.Default["LastUpdateTime"] = IxsafenDateTime.MinValue;
                            // Resetting LastUpdateTime to the minimum makes the later
                            // minutes-since-update check huge, so a pending client update starts
                            // without asking the user.
                            Settings.Default.Save();

                            // With the updater service installed, the running service replaces the
                            // updater via a shared file; without it, this process swaps the
                            // executables itself.
                            if (isInstallAutoupdaterService)
                            {
                                LogManager.Add("Replace AlnezaAutoUpdaterNew", true);
                                ServiceController scAutoupdater = new ServiceController();
                                scAutoupdater.ServiceName = "AlnezaAutoUpdateService";
                                // The display-name comparison is only logged and does not change
                                // which path is taken.
                                var isNewService = scAutoupdater.DisplayName == "Сервис автообновления клиента Alneza";

                                LogManager.Add("isNewService = " + isNewService, true);
                                var svcStatus = scAutoupdater.Status;
                                LogManager.Add("svcStatus  " + svcStatus, true);
                                svcStatus = scAutoupdater.Status;
                                // Nothing is written to the shared file unless the service reports
                                // Running.
                                if (svcStatus == ServiceControllerStatus.Running)
                                {
                                    // The shared file sits at "<Common Documents>\Alneza\D.data"
                                    // and is opened with ReadWrite sharing so the service can read
                                    // it while this process writes.
                                    var fileName = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\" + "Alneza" + "\\" + "D.data";
                                    FileStream fTE1 = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                                    BinaryReader brTE1 = new BinaryReader(fTE1);
                                    BinaryWriter bwTE1 = new BinaryWriter(fTE1);

                                    // Ten thousand zero bytes are written from offset 0 to clear
                                    // any earlier message, then the int at offset 0 is set to 0
                                    // before the service command is sent.
                                    byte[] arTE1 = new byte[10000];

                                    WriteArray(bwTE1, 0, arTE1);

                                    Write(bwTE1, 0, 0);

                                    try
                                    {
                                        //Останавливаем автообновление пока заменяем файл
                                        scAutoupdater.ExecuteCommand(141);
                                    }
                                    catch (Exception ex)
                                    {
                                        LogManager.Add("ExecuteCommandERROR " + ExceptionHelper.GetErrorText(ex, false),false);
                                    }

                                    // The two-second pause gives the service time to act on the
                                    // command before the message is written.
                                    Thread.Sleep(2000);

                                    string message = "Alneza;autoupdater;" + AppDomain.CurrentDomain.BaseDirectory;
                                    LogManager.Add("sendmessage", true);
                                    byte[] byt1 = System.Text.Encoding.Unicode.GetBytes(message);
                                    // The message is UTF-16, two bytes per character: a 2-byte
                                    // length at offset 50 and the bytes from offset 52, e.g. a
                                    // 40-character message puts 80 at offset 50 and fills offsets
                                    // 52 to 131.
                                    Write(bwTE1, 50, (UInt16)byt1.Length);
                                    WriteArray(bwTE1, 52, byt1);
                                    int dd = 123456789;
                                    // The int at offset 0 is written last, after the length and
                                    // text, so by the time it changes from 0 the message is
                                    // already complete in the file.
                                    Write(bwTE1, 0, dd);
                                    bwTE1.Close();
                                }
                            }
                            else
                            {
                                LogManager.Add("replace autoupdater", true);
                                var newAutoupdater = AppDomain.CurrentDomain.BaseDirectory + "\\AlnezaAutoUpdaterNew.exe";
                                var oldAutoupdater = AppDomain.CurrentDomain.BaseDirectory + "\\AlnezaAutoUpdater.exe";
                                // The old executable is deleted first because File.Move fails when
                                // the target file exists.
                                if (System.IO.File.Exists(newAutoupdater))
                                {
                                    LogManager.Add("delete autoupdater", true);
                                    if (System.IO.File.Exists(oldAutoupdater))
                                        System.IO.File.Delete(oldAutoupdater);
                                    LogManager.Add("move autoupdater", true);
                                    System.IO.File.Move(newAutoupdater, oldAutoupdater);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogManager.Add("ОШИБКА " + ex.Message, true);
                    }


                    // Visual styles and text rendering have to be set before the first form is
                    // created.
                    if (showui)
                    {
                        Application.EnableVisualStyles();
                        Application.SetCompatibleTextRenderingDefault(false);
                    }
                    LogManager.Add("Options.IsClientMachine = " + Options.IsClientMachine, true);
                    if (Options.IsClientMachine)
                    {
                        // The local install log gives the installed version and the install
                        // directory; the server copy of InstallLog.xml in that directory gives the
                        // version it expects.
                        string ver = SetupLog.Instance.GetProperty("installversion");
                        var spath = SetupLog.Instance.GetProperty("installdirectory");
                        string installLogPath = spath + "\\InstallLog.xml";
                        if (System.IO.File.Exists(installLogPath))
                        {
                            var sl = new SetupLog(installLogPath);
                            var mainver = sl.GetProperty("installversion");
                            LogManager.Add("mainver = " + mainver, true);
                            LogManager.Add("ver = " + ver, true);
                            // Versions are compared as plain strings, so any difference, not only
                            // a newer one, triggers an update.
                            if (mainver != ver)
                            {
                                LogManager.Add("DateTime.Now = " + DateTime.Now, true);
                                LogManager.Add("Settings.Default.LastUpdateTime = " + Settings.Default.LastUpdateTime, true);
                                // Minutes since the last update started; e.g. an update 10 minutes
                                // ago gives 10, which is under 30, so the user is asked, while 45
                                // minutes or the reset minimum value starts the update directly.
                                double min = (DateTime.Now - Settings.Default.LastUpdateTime).TotalMinutes;
                                LogManager.Add("min = " + min, true);
                                bool goupdate = true;
                                if (min < 30)
                                {
                                    goupdate = false;
                                    if (IxsafenMessage.ShowQuestion("Необходимо обновить клиент. Запустить обновление?") == MessageResult.Yes)
                                    {
                                        goupdate = true;
                                    }
                                }
                                if (goupdate)
                                {
                                    // The time is saved before starting the updater so that a
                                    // restart within 30 minutes asks instead of updating again.
                                    Settings.Default["LastUpdateTime"] = DateTime.Now;
                                    Settings.Default.Save();

                                    TempCleaner.Clean();

                                    System.Threading.Thread.Sleep(2000);
                                    System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo();
                                    var pathUpdater = ApplicationOptions.ProgramPath + @"\AlnezaAutoUpdater.exe";
                                    startInfo.FileName = pathUpdater;
                                    LogManager.Add("FileName = " + startInfo.FileName, true);
                                    startInfo.WorkingDirectory = ApplicationOptions.ProgramPath;
                                    startInfo.Verb = "runas";
                                    startInfo.UseShellExecute = false;
                                    // The updater gets one quoted argument: install directory,
                                    // program path and log directory joined by semicolons.
                                    startInfo.Arguments = string.Format(@"""{0};{1};{2}\""",spath,ApplicationOptions.ProgramPath,LogManager.Instance.Directory + "\\");
                                    LogManager.Add("installDirectory = " + spath, true);
                                    LogManager.Add("startInfo.Arguments = " + startInfo.Arguments, true);
                                    Process.Start(startInfo);


                                    // The process ends right after starting the updater; the
                                    // return after it is not reached.
                                    Environment.Exit(0);
                                    return;
                                }
                            }

                            // Reached only when versions match or the user declined the update.
                            // Each server program file whose path contains "Project" is copied
                            // from "<install dir>\Files\<Id>" to DataPath under its Name,
                            // overwriting; a failed copy is skipped.
                            foreach (var item in sl.GetProgramFiles())
                            {
                                if (item.Path.Contains("Project"))
                                {
                                    try
                                    {
                                        LogManager.Instance.AddLine("installDirectory = " + spath + "  item.Id = " + item.Id, true);
                                        var fpath = spath + "\\Files\\" + item.Id;
                                        var tp = ApplicationOptions.DataPath + item.Name;
                                        File.Copy(fpath, tp, true);
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }
                        else
                        {
                            IxsafenMessage.ShowWarning("Не найден файл настроек на сервере '" + installLogPath + "', возможно проблемы с сетью");
                            LogManager.Add("installLogPath = " + installLogPath + " Не найден", true);
                        }

                        // Install-log values are only defaults: simple mode, tablet mode and the
                        // user are taken from them only when the command line left them unset.
                        var defaultUser = SetupLog.Instance.GetProperty("defaultuser");
                        var defaultPassword = SetupLog.Instance.GetProperty("defaultpassword");

                        var sm = SetupLog.Instance.GetProperty("simplemode");

                        if (!string.IsNullOrWhiteSpace(sm) && simplemode == null)
                        {
                            bool res = false;
                            if (Boolean.TryParse(sm, out res))
                            {
                                simplemode = res;
                            }
                        }

                        var isTabletMode = SetupLog.Instance.GetProperty("tabletmode");
                        // With no tablet mode on the command line or in the install log, tablet
                        // mode follows simple mode, which may itself still be null and become
                        // false below.
                        if (tabletmode == null)
                        {
                            if (!string.IsNullOrWhiteSpace(isTabletMode))
                            {
                                bool res = false;
                                if (Boolean.TryParse(isTabletMode, out res))
                                {
                                    tabletmode = res;
                                }
                            }
                            else
                                tabletmode = simplemode;
                        }
                        // A default user from the install log brings its stored password, and
                        // ismd5 is forced to true for it.
                        if (userCaption == null)
                        {
                            if (!string.IsNullOrWhiteSpace(defaultUser))
                            {
                                userCaption = defaultUser;
                                password = defaultPassword;
                                ismd5 = true;
                            }
                        }
                    }
                    else
                    {
                        // On a non-client installed copy, files in the program's Project folder
                        // are copied to DataPath only when the target is missing or older; e.g. a
                        // target saved at the same time or later is left alone.
                        if (Options.IsInstalled)
                        {
                           var pathNew = ApplicationOptions.ProgramPath + "Project\\";
                            if (Directory.Exists(pathNew)
                                && ApplicationOptions.DataPath != pathNew)
                            {
                                if (Directory.Exists(pathNew))
                                {
                                    foreach (string tmpf in Directory.GetFiles(pathNew))
                                    {
                                        string fpath = System.IO.Path.Combine(ApplicationOptions.DataPath, Path.GetFileName(tmpf));
                                        if (File.Exists(fpath))
                                        {
                                            if (File.GetLastWriteTime(fpath) >= File.GetLastWriteTime(tmpf))
                                                continue;
                                        }

                                        File.Copy(tmpf, fpath, true);
                                    }
                                }
                            }
                        }
                    }
                    // Any setting still unset after the command line and install log gets its
                    // plain default here, so the .Value reads below cannot throw.
                    if (simplemode == null)
                        simplemode = false;
                    if (tabletmode == null)
                        tabletmode = false;
                    if (userCaption == null)
                        userCaption = "";
                    if (password == null)
                        password = "";
                    // These ApplicationOptions values are set before any form is created, which is
                    // when the client code reads them.
                    var instanceName = SetupLog.Instance.GetProperty("instancename");
                    ApplicationOptions.InstanceName = instanceName;
                    ApplicationOptions.ServerProcess = serverprocess;
                    ApplicationOptions.SimpleMode = simplemode.Value;
                    ApplicationOptions.TabletMode = tabletmode.Value;
                    ApplicationOptions.ShowUI = showui;
                    ApplicationOptions.StartFormName = formname;
                    ApplicationOptions.PartId = partId;
                    // Skins are registered before the main form is created so the form picks them
                    // up; the wait form is hidden first so it does not stay over the main window.
                    if (showui)
                    {
                        DevExpress.UserSkins.BonusSkins.Register();
                        SkinManager.EnableFormSkins();
                        Wait.HideWaitForm();
                        LogManager.Add("Run", true);

                        MainForm form = new MainForm();
                        Wait.Form = form;

                        // In simple mode the project is opened before the message loop starts;
                        // otherwise the form is only loaded by Application.Run.
                        if (simplemode.Value)
                        {
                            // In simple mode a second copy kills other "Alneza" processes that
                            // have no main window title, since those are windowless clients. If
                            // one with a title is found, it shows a notice and quits.
                            if (!FirstInstance)
                            {
                                // Becomes true when another "Alneza" process has a window title,
                                // in which case this copy shows a notice and returns without
                                // running.
                                bool isSingle = false;

                                Process[] processes = Process.GetProcesses();
                                foreach (Process p in processes)
                                {
                                    // Each check is wrapped because reading a foreign process's
                                    // window title or killing it can throw; errors are logged and
                                    // the scan goes on.
                                    if (p.ProcessName == "Alneza")
                                    {
                                        try
                                        {
                                            LogManager.Add("p.MainWindowTitle " + p.MainWindowTitle, true);
                                            if (string.IsNullOrEmpty(p.MainWindowTitle))
                                            {
                                                //Это процесс клиента kill it
                                                if (Process.GetCurrentProcess().Id != p.Id)
                                                    p.Kill();
                                            }
                                            else
                                            {
                                                if (Process.GetCurrentProcess().Id != p.Id)
                                                    isSingle = true;
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            LogManager.Add(ex);
                                        }
                                    }
                                }

                                if (isSingle)
                                {
                                    LogManager.Add("Уже запущено, выходим", true);
                                    IxsafenMessage.ShowInformation("Приложение уже запущено");
                                    return;

                                }

                            }

                            // Order matters: load the form, open the project with the credentials,
                            // optionally open the part, then run the after-open step.
                            form.Load();
                            form.OpenProject(userCaption, password, ismd5);
                            if (partId > 0)
                                AlnezaClient.OpenPart(partId);
                            form.AfterOpenProject();
                        }
                        Application.Run(form);
                    }
                    else
                    {
                        // Without UI the windowless context below opens the project itself and
                        // keeps the message loop alive.
                        Application.Run(new AlnezaClientApplicationContext(userCaption, password, ismd5,partId));
                    }
                }
                else
                {
                    LogManager.Add("ERR  IClientRemote", false);
                    // Activator.GetObject only builds a remoting proxy; a missing server shows up
                    // when ExecuteArg is called and lands in the catch below.
                    Calculation.Service.IClientRemote iRemoteUIObject = GetMyService();
                    if (iRemoteUIObject != null)
                    {
                        if ((args != null) && (args.Length > 0))
                        {
                            // Only the first argument is forwarded to the running copy; the rest
                            // are dropped.
                            iRemoteUIObject.ExecuteArg(args[0]);
                        }
                    }
                }
                // Keeps the mutex reachable until here, so the garbage collector cannot free it,
                // and release the name, while the program is still running.
                GC.KeepAlive(mutex);
            }
            catch (Exception ex)
            {
                // Any startup error is logged and shown, then Main returns; the finally block
                // still hides the wait form.
                LogManager.Add(CommonErrorDialog.GetErrorText(ex), true);
                ex.Show("");
                return;
            }
            finally
            {
                Wait.HideWaitForm();
            }

        }

        /// <summary>
        /// Any argument beginning with "/password" is replaced as a whole, whatever follows, e.g.
        /// "/password=abc" and "/passwordX" both log as "/password=***"; null passes through
        /// unchanged.
        /// </summary>
        private static string MaskSecretArg(string item)
        {
            if (item != null && item.StartsWith("/password"))
                return "/password=***";
            return item;
        }

        /// <summary>
        /// Joins the arguments with a semicolon after each one, e.g. {"a","b"} gives "a;b;"; null
        /// or empty input gives "".
        /// </summary>
        private static string GetArgsString(string[] args)
        {
            string tmp = "";
            if (args != null)
            {
                foreach (var item in args)
                {
                    tmp = tmp + item + ";";
                }

            }
            return tmp;
        }

        /// <summary>
        /// Seeks to an absolute offset from the file start, writes the 4-byte little-endian int and
        /// flushes, so another process reading the file sees the value at once.
        /// </summary>
        static void Write(BinaryWriter bw, int pos, int value)
        {
            bw.Seek(pos, SeekOrigin.Begin);
            bw.Write(value);
            bw.Flush();
        }

        /// <summary>
        /// Same as the int overload but writes a 2-byte little-endian value.
        /// </summary>
        static void Write(BinaryWriter bw, int pos, UInt16 value)
        {
            bw.Seek(pos, SeekOrigin.Begin);
            bw.Write(value);
            bw.Flush();
        }

        /// <summary>
        /// Writes the whole array at the given absolute offset and flushes it.
        /// </summary>
        static void WriteArray(BinaryWriter bw, int pos, Byte[] ar)
        {
            bw.Seek(pos, SeekOrigin.Begin);
            bw.Write(ar);
            bw.Flush();
        }

        /// <summary>
        /// Reads through the reader's base stream at an absolute offset; BinaryReader decodes it as
        /// little-endian.
        /// </summary>
        private static UInt16 ReadUInt16(BinaryReader br, int pos)
        {
            br.BaseStream.Seek(pos, SeekOrigin.Begin);
            return br.ReadUInt16();
        }

        private static int ReadInt32(BinaryReader br, int pos)
        {
            br.BaseStream.Seek(pos, SeekOrigin.Begin);
            return br.ReadInt32();
        }

        /// <summary>
        /// Returns fewer than count bytes when the stream ends first.
        /// </summary>
        private static Byte[] ReadArray(BinaryReader br, int pos, int count)
        {
            br.BaseStream.Seek(pos, SeekOrigin.Begin);
            return br.ReadBytes(count);
        }

        static void CurrentDomain_AssemblyLoad(object sender, AssemblyLoadEventArgs args)
        {

        }

        /// <summary>
        /// Maps a part DLL's file name without extension to its full path; null until the first
        /// failed resolve, then filled once.
        /// </summary>
        static System.Collections.Generic.Dictionary<string, string> sfiles;
        /// <summary>
        /// Assemblies the runtime cannot find are looked up by simple name among the parts' row classes
        /// (Part_&lt;id&gt;.dll) the client keeps in the data folder. The list is built on the first miss and
        /// never rebuilt, so DLLs added later are not seen.
        /// </summary>
        static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            AssemblyName an = new AssemblyName(args.Name);

            string str = null;
            // If the data folder does not exist yet, the cache is not built and the handler
            // returns null, so it can still be built on a later miss once the folder exists.
            if (Directory.Exists(ApplicationOptions.DataPath))
            {
                if (sfiles == null)
                {
                    sfiles = new System.Collections.Generic.Dictionary<string, string>();
                    var files = Directory.GetFiles(ApplicationOptions.DataPath, "Part_*.dll", System.IO.SearchOption.TopDirectoryOnly);
                    if (files != null && files.Length > 0)
                    {
                        foreach (var item in files)
                        {
                            var fname = System.IO.Path.GetFileNameWithoutExtension(item);
                            sfiles[fname] = item;
                        }
                    }
                }

                // The dictionary uses the default case-sensitive comparer, so "part_12" does not
                // match a file named "Part_12.dll".
                if (sfiles.ContainsKey(an.Name))
                    str = sfiles[an.Name];
            }
            if (str != null && str.Length > 0)
            {
                LogManager.Add("CUSTOMLOAD ASSSEMBLY " + an.Name + ".dll " + ApplicationOptions.DataPath, true);
                // Returning null tells the runtime this handler could not supply the assembly, so
                // the normal load failure follows.
                return DBWrapperCreator.GetAssembly(an.Name + ".dll", str, true);
            }
            else
                return null;
        }

        #region Instance handling code.
        /// <summary>
        /// Subclassing WindowsFormsApplicationBase provides
        /// methods and events for handling startup,
        /// the splash screen, and single-instance applications.
        /// </summary>
        public class SingleInstanceApplication : Microsoft.VisualBasic.ApplicationServices.WindowsFormsApplicationBase
        {
            private SingleInstanceApplication()
            {
                // Set whether the application is single instance.
                // This causes the StartupNextInstance handler to fire when a
                // subsequent instance is launched and not shut down.
                IsSingleInstance = true;
            }

            /// <summary>
            /// Creates and runs the single-instance application with the given main form.
            /// </summary>
            public static void Run(Form f, Microsoft.VisualBasic.ApplicationServices.StartupNextInstanceEventHandler startupHandler)
            {
                // The main form has to be set before Run, because the base class shows it once
                // startup completes.
                SingleInstanceApplication application = new SingleInstanceApplication()
                {
                    MainForm = f,
                };

                // Attach the StartupNextInstance handler
                application.StartupNextInstance += startupHandler;
                application.Run(System.Environment.GetCommandLineArgs());

            }
        }
        #endregion

        /// <summary>
        /// Treats the second entry of the next copy's command line as a file to import into the
        /// briefcase after bringing the main form forward; with one entry or none it does nothing.
        /// </summary>
        static void StartupNextInstanceHandler(object sender,
            Microsoft.VisualBasic.ApplicationServices.StartupNextInstanceEventArgs e)
        {
            string[] args = new string[e.CommandLine.Count];
            e.CommandLine.CopyTo(args, 0); ;
            if (args.Length > 1)
            {
                //Добавление файла проекта при вызове второго файла
                ((Form)ServiceManager.Instance.MainForm).Activate();
                BriefcaseManager.Instance.Import(args[1], true);
            }
        }

        private static Calculation.Service.IClientRemote GetMyService()
        {
            return Activator.GetObject(
                   typeof(Calculation.Service.IClientRemote),
                   String.Format("tcp://{0}:{1}/IClientRemote", "localhost", Options.Instance.ConnectOptions.PortClient)) as Calculation.Service.IClientRemote;
        }

        /// <summary>
        /// Once Closed is set, UI-thread exceptions are ignored, which keeps errors during shutdown
        /// from opening dialogs.
        /// </summary>
        static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            if (Closed)
                return;

            // The option chooses between the full error dialog and printing only the innermost
            // exception's message, which is also logged.
            if (Options.Instance.ViewOptions.ShowCustomError)
                e.Exception.Show("");
            else
            {
                API.PrintError(e.Exception.GetBaseException().Message, "", null);
                LogManager.Add(e.Exception);
            }
        }

        /// <summary>
        /// Set from the mutex and, off Windows, from the client-port check; it tells later code
        /// whether another copy is running.
        /// </summary>
        internal static bool FirstInstance = false;
        /// <summary>
        /// When true, the thread-exception handler does nothing.
        /// </summary>
        internal static bool Closed = false;


        /// <summary>
        /// This context runs a client with no visible window. When started as a server process, it
        /// polls every 2 seconds and exits once no VelraTro process is found or the one it
        /// found has exited.
        /// </summary>
        public class AlnezaClientApplicationContext : ApplicationContext
        {
            
            
            /// <summary>
            /// A Windows Forms timer ticks on the UI thread, so Application.Exit runs from inside
            /// the message loop.
            /// </summary>
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            /// <summary>
            /// Null when no matching server process was found, in which case the first tick exits
            /// the application.
            /// </summary>
            Process serverProc = null;
            /// <summary>
            /// Runs the same open sequence as the windowed simple mode, but without showing the
            /// form and with OpenPart called even when partId is -1.
            /// </summary>
            public AlnezaClientApplicationContext(string userCaption, string password, bool ismd5, int partId)
            {
                MainForm mf = new MainForm();
                Wait.Form = mf;
                mf.Load();
                mf.OpenProject(userCaption, password, ismd5);
                AlnezaClient.OpenPart(partId);
                mf.AfterOpenProject();
                mf.UpdateCaption();
                LogManager.Add(mf.Text, false);
                // Hooked so that closing the application always goes through OnApplicationExit and
                // closes the client.
                Application.ApplicationExit += new EventHandler(this.ApplicationExitHandler);
                if (ApplicationOptions.ServerProcess)
                {
                    // The scan runs once at startup; a server started later is not picked up.
                    Process[] processes = Process.GetProcesses();
                    foreach (Process p in processes)
                    {
                        // Under Mono the server is a mono process; its command line names VelraTro.exe.
                        if (p.ProcessName == "VelraTro" || (Type.GetType("Mono.Runtime") != null && File.Exists("/proc/" + p.Id + "/cmdline") && File.ReadAllText("/proc/" + p.Id + "/cmdline").Contains("VelraTro.exe")))
                        {
                            // If several VelraTro processes exist, the last one listed is the
                            // one watched.
                            serverProc = p;
                        }
                    }
                    // With a 2000 ms interval, the client exits at most about two seconds after
                    // the watched server ends.
                    timer.Interval = 2000;
                    timer.Tick += timer_Tick;
                    timer.Start();
                }
            }


            void timer_Tick(object sender, EventArgs e)
            {
                // HasExited is checked on the Process object captured at startup, so a restarted
                // server with a new process is not followed.
                if(serverProc == null || serverProc.HasExited)
                {
                    Application.Exit();
                }
            }

            /// <summary>
            /// Virtual so a subclass can add shutdown work; here it closes the client connection.
            /// </summary>
            protected virtual void OnApplicationExit(EventArgs e)
            {
                AlnezaClient.Close();
            }

            private void ApplicationExitHandler(object sender, EventArgs e)
            {
                OnApplicationExit(e);
            }

            /// <summary>
            /// Only defers to the base class, which ends the message loop on this thread.
            /// </summary>
            protected override void ExitThreadCore()
            {
                base.ExitThreadCore();
            }

        }
    }

}
