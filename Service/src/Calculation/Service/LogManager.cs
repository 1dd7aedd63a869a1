using System;
using System.IO;
using System.Text;
using System.Threading;
using Service;

namespace Calculation.Service
{
    /// <summary>
    /// Журнал программы: строки дописываются в файл FileName в папке Directory
    /// </summary>
    public class LogManager
    {
        private static LogManager instance;
        private static readonly object sync = new object();

        private string fileName = "alneza.log";
        private string directory;
        private bool traceMode;

        public LogManager()
        {
        }

        public LogManager(string fileName)
        {
            this.fileName = fileName;
        }

        /// <summary>
        /// Общий журнал программы
        /// </summary>
        public static LogManager Instance
        {
            get
            {
                lock (sync)
                {
                    if (instance == null) instance = new LogManager();
                    return instance;
                }
            }
        }

        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }

        /// <summary>
        /// Папка журнала; пока не задана, это DataPath программы, а без него папка программы
        /// </summary>
        public string Directory
        {
            get
            {
                if (!string.IsNullOrEmpty(directory)) return directory;
                if (!string.IsNullOrEmpty(ApplicationOptions.DataPath)) return ApplicationOptions.DataPath;
                return AppDomain.CurrentDomain.BaseDirectory;
            }
            set { directory = value; }
        }

        /// <summary>
        /// Писать строки AddTrace
        /// </summary>
        public bool TraceMode
        {
            get { return traceMode; }
            set { traceMode = value; }
        }

        public string FullPath
        {
            get { return Path.Combine(Directory, FileName); }
        }

        public void AddLine(string text)
        {
            AddLine(text, true);
        }

        /// <summary>
        /// A line that is not forced is written only in debug mode.
        /// </summary>
        public void AddLine(string text, bool force)
        {
            if (!force && !ApplicationOptions.DebugMode) return;
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}", DateTime.Now, Thread.CurrentThread.ManagedThreadId, text, Environment.NewLine);
            lock (sync)
            {
                try
                {
                    System.IO.Directory.CreateDirectory(Directory);
                    File.AppendAllText(FullPath, line, Encoding.UTF8);
                }
                catch (IOException e)
                {
                    System.Diagnostics.Debug.WriteLine(e.Message);
                }
                catch (UnauthorizedAccessException e)
                {
                    System.Diagnostics.Debug.WriteLine(e.Message);
                }
            }
        }

        public static void Add(string text)
        {
            Instance.AddLine(text, true);
        }

        public static void Add(string text, bool force)
        {
            Instance.AddLine(text, force);
        }

        public static void Add(Exception e)
        {
            Instance.AddLine(e.GetErrorText(true), true);
        }

        public static void AddTrace(string text)
        {
            if (Instance.TraceMode) Instance.AddLine(text, true);
        }
    }
}
