/*
 * Starts the server process. Main first registers exception and assembly-resolve handlers and
 * fills ApplicationOptions with program, project, temp, file, plugin, database and setup folders,
 * creating the temp and file folders and cleaning temporary data. It then runs either a visible
 * CalculationServerForm or, when the first argument is "-silent", the windowless
 * VelraTroApplicationContext. That context creates and initializes a VelraTroObject, closes it
 * when the application exits, and logs the connection settings. Failures in Main and unhandled
 * exceptions on any thread are written through the shared LogManager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using Calculation.Dialogs;
using System.Runtime.InteropServices;
using Calculation.Database;
using Calculation.Service;
using Calculation.BaseControls;
using System.Threading;
using CalculationServer.Services;
using Service;

namespace CalculationServer
{
    static class Program
    {
        /// <summary>
        /// Message-loop context with no form, used only in silent mode; the loop lives until
        /// something exits the application.
        /// </summary>
        public class VelraTroApplicationContext : ApplicationContext
        {
            private VelraTroObject VelraTroObject;

            /// <summary>
            /// Init runs before ApplicationExit is hooked, so an exception from Init propagates out
            /// of the constructor into Main's catch, which logs and rethrows it.
            /// </summary>
            public VelraTroApplicationContext()
            {
                VelraTroObject = new VelraTroObject();
                VelraTroObject.Init();

                // This subscription to the static ApplicationExit event is the only route by which
                // VelraTroObject.Close gets called.
                Application.ApplicationExit += new EventHandler(ApplicationExitHandler);
                StartClient();
                // Records server, database, recycle database and port from the user settings.
                string log = "Запустили сервер " + CalculationServer.Properties.Settings.Default.Server + " " + CalculationServer.Properties.Settings.Default.DatabaseName + 
                     "  " + CalculationServer.Properties.Settings.Default.RecycleDatabaseName + "  " + CalculationServer.Properties.Settings.Default.Port;
                Program.LogManager.AddLine(log);
            }



            public static void StartClient()
            {
            }

            /// <summary>
            /// Virtual so a derived context can extend shutdown; reached only through
            /// ApplicationExitHandler.
            /// </summary>
            protected virtual void OnApplicationExit(EventArgs e)
            {
                VelraTroObject.Close();
            }

            private void ApplicationExitHandler(object sender, EventArgs e)
            {
                OnApplicationExit(e);
            }

            protected override void ExitThreadCore()
            {
                base.ExitThreadCore();
            }
        }

        /// <summary>
        /// Main calls this only on Windows NT version 6 or later, because earlier user32 builds
        /// lack the function.
        /// </summary>
        [DllImport("user32.dll")]
        static extern bool SetProcessDPIAware();

        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                if (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6)
                    SetProcessDPIAware();
                Application.ThreadException += Application_ThreadException;
                // Makes the runtime probe the Plugins subfolder of the base directory for
                // dependent assemblies.
                AppDomain.CurrentDomain.AppendPrivatePath("Plugins");
                Calculation.Service.Options.IsServer = true;
                Calculation.Service.LogManager.Instance.FileName = "velratro.log";
                // Runs only after normal probing, including Plugins, fails to find an assembly.
                AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;

                // The local dataPath keeps this documents location for the temp and file folders
                // even after ApplicationOptions.DataPath is replaced by the project folder below.
                string dataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
                // Mono has no shared documents folder; the user's documents folder stands in for it.
                if (dataPath == string.Empty)
                    dataPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                global::Service.ApplicationOptions.DataPath = dataPath;
                LogManager.Add("path " + dataPath, false);
                // All derived folders are built by appending backslash-terminated names, so each
                // path ends in a separator.
                global::Service.ApplicationOptions.ProgramPath = AppDomain.CurrentDomain.BaseDirectory + "\\";

                global::Service.ApplicationOptions.ProjectPath = global::Service.ApplicationOptions.ProgramPath + "Project\\";
                // From here on the assembly resolver searches the Project folder, not the
                // documents folder.
                global::Service.ApplicationOptions.DataPath = global::Service.ApplicationOptions.ProjectPath;
                DirectoryInfo progDir = new DirectoryInfo(global::Service.ApplicationOptions.ProgramPath);
                
                    // For example, with progDir.Name equal to Calc, the temp folder ends in
                    // Calc.Server\Temp\ under a fixed subfolder of dataPath.
                    string tempPath = dataPath + "\\Alneza\\" +progDir.Name + ".Server\\Temp\\";

                    global::Service.ApplicationOptions.TempPath = tempPath;

                string filePath = dataPath + "\\Alneza\\" + progDir.Name + ".Server\\Files\\";

                global::Service.ApplicationOptions.FilePath = filePath;

                LogManager.Add("filepath " + filePath);
                // CreateDirectory also creates any missing parent folders.
                if (!Directory.Exists(filePath))
                        Directory.CreateDirectory(filePath);

                global::Service.ApplicationOptions.PluginsPath = global::Service.ApplicationOptions.ProgramPath + "Plugins\\";
                global::Service.ApplicationOptions.DatabasePath = global::Service.ApplicationOptions.ProgramPath + "DataBase\\";
                
                global::Service.ApplicationOptions.SetupPath = global::Service.ApplicationOptions.ProgramPath + "Setup\\";

                // A non-empty SetupFolder setting replaces the default Setup folder.
                if (!string.IsNullOrEmpty(CalculationServer.Properties.Settings.Default.SetupFolder)) global::Service.ApplicationOptions.SetupPath = CalculationServer.Properties.Settings.Default.SetupFolder + "\\";

                LogManager.Add("SetupPath " + global::Service.ApplicationOptions.SetupPath, false);
                LogManager.Add("tempPath " + tempPath);
                if (!Directory.Exists(tempPath))
                    Directory.CreateDirectory(tempPath);
                // CatchException sends UI-thread exceptions to Application_ThreadException; this
                // and the text-rendering default must be set before any window is created, or they
                // throw.
                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                AppDomain currentDomain = AppDomain.CurrentDomain;
                // Handler for exceptions on other threads; it only logs them and cannot keep the
                // process alive.
                currentDomain.UnhandledException += currentDomain_UnhandledException;

                LoadProjectDlls();

                // Only an exact "-silent" first argument selects windowless mode; null, empty or
                // other arguments leave the form mode.
                bool loadHided = false;
                if(args!=null)
                if (args.Length > 0)
                    {
                        if (args[0] == "-silent") {
                            loadHided = true;
                            // no window, so no message boxes either
                            global::Service.ApplicationOptions.ShowUI = false;
                        }
                    }
                LogManager.Add("loadHided " + loadHided.ToString(), false);
                
                String instName = SetupLog.Instance.GetProperty("instancename");
                global::Service.ApplicationOptions.InstanceName = instName;
                LogManager.Add("instName " + instName);
                // When installed, also cleans a Temp folder whose name lacks the ".Server" suffix,
                // in addition to the parameterless clean.
                if (Options.IsInstalled)
                {
                    var dirName = dataPath + "\\Alneza\\" + progDir.Name 
                    + "\\Temp\\";
                    LogManager.Add("tempPath1 " + dirName);
                    TempCleaner.Clean(dirName);
                }
                TempCleaner.Clean();
                if (loadHided)
                {
                    Application.Run(new VelraTroApplicationContext());
                }
                else
                {
                    CalculationServerForm form = new CalculationServerForm();
                    // Wait receives the form before its message loop starts.
                    Wait.Form = form;
                    Application.Run(form);
                }
            }
            catch (Exception ex)
            {
                // Logs the formatted error and rethrows with the original stack, so startup
                // failures still end the process.
                LogManager.AddLine(CommonErrorDialog.GetErrorText(ex));
                throw;
            }
        }


        private static void LoadProjectDlls()
        {
        }


        private static  Dictionary<string,Assembly>  assemblies = new Dictionary<string, Assembly>();
        static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            System.Reflection.AssemblyName asmName = new System.Reflection.AssemblyName(args.Name);
            string[] assemblyFiles = null;
            if (Directory.Exists(ApplicationOptions.DataPath))
                assemblyFiles = Directory.GetFiles(ApplicationOptions.DataPath, asmName.Name + ".dll", SearchOption.AllDirectories);
            if (assemblyFiles != null && assemblyFiles.Length > 0)
            {
                LogManager.Add("CUSTOMLOAD ASSSEMBLY " + asmName.Name + ".dll " + ApplicationOptions.DataPath, true);
                return DBWrapperCreator.GetAssembly(asmName.Name + ".dll", assemblyFiles[0], true);
            }
            return null;
        }

        static void currentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            {
                // ExceptionObject need not be an Exception; Convert.ToString accepts any object,
                // including null.
                LogManager.AddLine("COMMONEXCEPTION " + Convert.ToString(e.ExceptionObject));
            }
        }

        public static LogManager LogManager
        {
            get
            {
                // Because the property and its type share a name, LogManager.Instance here
                // resolves to the type's static member, not to this property, so there is no
                // recursion.
                return LogManager.Instance;
            }
        }

        static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            // Logs without rethrowing, so the message loop keeps running after a UI-thread
            // exception.
            LogManager.AddLine(CommonErrorDialog.GetErrorText(e.Exception));
        }
    }

}
