using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Setup
{
    static class Program
    {
        /// <summary>
        /// Arguments Name=Value set the setup's settings (as Props.txt does), "u" uninstalls (the
        /// uninstall shortcut passes it), "build" builds the setup data from SourceDir. Otherwise the
        /// wizard runs; with AutomaticUpdate=True it installs at once and closes.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // As LocalSetup.exe in the install's Setup folder (the uninstaller), the libraries lie in the install folder above it.
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(file) ? Assembly.LoadFrom(file) : null;
            };
            Run(args);
        }

        static void Run(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            ApplyArguments(args);
            if (args.Contains("u"))
            {
                new Uninstaller().Uninstall();
                return;
            }
            if (args.Contains("build"))
            {
                Application.Run(new BuildForm());
                return;
            }
            MainForm.Instance = new MainForm();
            // Given again: the wizard's start sets its defaults (database type, server name and port) over them.
            ApplyArguments(args);
            Application.Run(MainForm.Instance);
        }

        static void ApplyArguments(string[] args)
        {
            foreach (string arg in args)
            {
                string[] propVal = arg.Split(new char[] { '=' }, 2);
                if (propVal.Length == 2)
                {
                    SettingsFile.Default[propVal[0]] = Convert.ChangeType(propVal[1], SettingsFile.Default.Properties[propVal[0]].PropertyType);
                }
            }
        }
    }
}
