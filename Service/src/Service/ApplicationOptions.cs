using System;

namespace Service
{
    /// <summary>
    /// Настройки приложения 
    /// </summary>
	public class ApplicationOptions
	{
		static string programPath;
		static string dataPath;
		static string projectPath;
		static string tempPath;
		static string filePath;
		static string setupPath;
        static string setupPathServer;
		static string pluginsPath;
        static string databasePath;

        static string instanceName = null;
        
		/// <summary>
        /// Имя текущей базы
        /// </summary>
        public static string InstanceName
        {
            get 
            {
                // The folder name is taken from the directory holding ProgramPath, so ProgramPath
                // must end with a separator: for "C:\Apps\Alneza.Main\" this gives
                // "Alneza.Main", and then "Main" after the removals below.
                string dir = System.IO.Path.GetFileName(System.IO.Path.GetDirectoryName(ProgramPath));
                // A non-blank explicit name wins over the folder name, but it still has its dots
                // and the "Alneza" text removed below.
                if (!string.IsNullOrWhiteSpace(instanceName))
                    dir = instanceName;
                // GetFileName returns null for a null path, so this keeps the Replace calls from
                // throwing when ProgramPath is unset.
                if (dir == null) dir = "";
                dir=dir.Replace(".", "");
                dir = dir.Replace("Alneza", "");
                return dir;
            }
            set { instanceName = value; }
        }

		static bool checkPing = false;
		/// <summary>
		/// Ping
		/// </summary>
		public static bool CheckPing
		{
			get {return checkPing;}
			set {checkPing = value;}
		}

        static bool testMode = false;
        /// <summary>
        /// Если мы запускаем приложение для проверки при установки
        /// </summary>
        public static bool TestMode
        {
            get { return testMode; }
            set { testMode = value; }
        }
        static bool debugMode = false;
        /// <summary>
        /// Отладка
        /// </summary>
        public static bool DebugMode
        {
            get { return debugMode; }
            set { debugMode = value; }
        }

        static bool simpleMode = false;
		/// <summary>
		/// Простой режим
		/// </summary>
		public static bool SimpleMode
		{
			get {return simpleMode;} 
			set 
            {
                simpleMode = value;
                // Switching simple mode also swaps desktop and tablet platforms in both
                // directions; any other platform value is left unchanged.
                if (simpleMode && Platform == Platform.WindowsDesktop) Platform = Service.Platform.WindowsTablet;
                if (!simpleMode && Platform == Platform.WindowsTablet) Platform = Service.Platform.WindowsDesktop;
            }
		}

        static bool isServer = false;
        public static bool IsServer
        {
            get { return isServer; }
            set { isServer = value; }
        }

        public static bool IsClientMachine
        {
            // Plain concatenation, so ProgramPath must end with a separator; the machine counts as
            // a server only when the server executable is present.
            get { return !System.IO.File.Exists(ApplicationOptions.ProgramPath + "VelraTro.exe"); }
        }

        static bool isSystemDatabase = true;
        public static bool IsSystemDatabase
        {
            get { return isSystemDatabase; }
            set { isSystemDatabase = value; }
        }

        static string folderSeparator = @"\";
        public static string FolderSeparator
        {
            get => folderSeparator;
            set => folderSeparator = value;
        }

        public static bool IsInstalled
        {
            get 
            {
                // Any of four marker files in either setup folder counts as installed; both setup
                // paths need a trailing separator for these checks.
                return System.IO.File.Exists(ApplicationOptions.SetupPath + "InstallLog.xml") || System.IO.File.Exists(ApplicationOptions.SetupPathServer + "InstallLog.xml") || System.IO.File.Exists(ApplicationOptions.SetupPath + "SetupLog.log") || System.IO.File.Exists(ApplicationOptions.SetupPathServer + "SetupLog.log"); 
            }
        }

		/// <summary>
		/// Платформа
		/// </summary>
		static Platform platform = Platform.WindowsDesktop;
		public static Platform Platform
		{
			get {return platform;} 
			set {platform = value;}
		}

		static bool tabletMode = false;
		/// <summary>
		/// Формат таблетного режима
		/// </summary>
		public static bool TabletMode
		{
			get{return tabletMode;}
			set {tabletMode = value;}
		}

		static int partId = -1;
		/// <summary>
		/// Деталь для редактирования скрипта
		/// </summary>
		public static int PartId
		{
			get {return partId;}
			set {partId = value;}
		}

		static string scriptCode = "";
		/// <summary>
		/// Код редактируемого скрипта
		/// </summary>
		public static string ScriptCode
		{
			get {return scriptCode;}
			set {scriptCode = value;}
		}

		static bool showUI = true;
		/// <summary>
		/// Показывать UI
		/// </summary>
		public static bool ShowUI
		{
			get {return showUI;}
			set {showUI = value;}
		}

		static string startFormName = "";
		public static string StartFormName
		{
			get {return startFormName;}
			set {startFormName = value;}
		}

		static string externaldocumentsFilesPath = ""; //Путь для внешних файлов
		public static string ExternalDocumentsFilesPath
		{
			get {return externaldocumentsFilesPath;}
			set {externaldocumentsFilesPath = value;}
		}

		static string documentsFilesPath = ""; //Путь для файлов
		public static string DocumentsFilesPath
		{
			get {return documentsFilesPath;}
			set {documentsFilesPath = value;}
		}

		static bool serverprocess = false;
        public static bool ServerProcess
		{
			get {return serverprocess;}
			set 
            {
                serverprocess = value;
                // Turning this on also sets the log file name and forces debug mode, and turning
                // it off afterwards restores neither.
                if (serverprocess)
                {
                    Calculation.Service.LogManager.Instance.FileName = "velratroclient.log";
                    DebugMode = true;
                }
            }
		}

		/// <summary>
		/// Установить пути к конфигурации и настройкам
		/// </summary>
		public static string ProgramPath
		{
			get {return programPath;}
			set
			{
				// Stored paths are always absolute; a relative value resolves against the current
				// directory at the time it is set, and a null value throws.
				value = System.IO.Path.GetFullPath(value);
				programPath = value;
			}
		}
		public static string DataPath
		{
			get {return dataPath;}
			set
			{
                value = System.IO.Path.GetFullPath(value);
				dataPath = value;
			}
		}

		public static string ProjectPath
		{
			get {return projectPath;}
			set
			{
                value = System.IO.Path.GetFullPath(value);
				projectPath = value;
			}
		}
		public static string TempPath
		{
			get {return tempPath;}
			set
			{
                value = System.IO.Path.GetFullPath(value);
				tempPath = value;
			}
		}
        public static string FilePath
        {
            get { return filePath; }
            set
            {
                value = System.IO.Path.GetFullPath(value);
                filePath = value;
            }
        }
        public static string SetupPath
        {
            get { return setupPath; }
            set
            {
                value = System.IO.Path.GetFullPath(value);
                setupPath = value;
            }
        }
        public static string SetupPathServer
        {
            get { return setupPathServer; }
            set
            {
                value = System.IO.Path.GetFullPath(value);
                setupPathServer = value;
            }
        }
        public static string PluginsPath
        {
            get { return pluginsPath; }
            set
            {
                value = System.IO.Path.GetFullPath(value);
                pluginsPath = value;
            }
        }

        static int port = 33000;
        public static int Port
        {
            get { return port; }
            set { port = value; }
        }
        static string address = "localhost";
        public static string Address
        {
            get { return address; }
            set { address = value; }
        }
        static bool localAccess = false;
        public static bool LocalAccess
        {
            get { return localAccess; }
            set { localAccess = value; }
        }
        public static string DatabasePath
        {
            get { return databasePath; }
            set
            {
                value = System.IO.Path.GetFullPath(value);
                databasePath = value;
            }
        }
        
        /// <summary>
		/// Путь кодировать в понятный человеку
		/// </summary>
		public static string CodePath(string path)
		{
			// Order matters: the plugins folder is replaced first, so a plugins folder nested
			// under the program folder keeps its own token.
			string result = path.Replace(PluginsPath, "%PluginsPath%");
			// The data, project and program folders all collapse to the same token, so decoding
			// always maps them back to ProgramPath.
			result = result.Replace(DataPath, "%ProgramPath%");
            result = result.Replace(ProjectPath, "%ProgramPath%");
            result = result.Replace(ProgramPath, "%ProgramPath%");
			return result;
		}

		/// <summary>
		/// Путь декодировать в реальный
		/// </summary>
		public static string EncodePath(string path)
		{			
			// Decoding restores only two tokens, so a path encoded from DataPath or ProjectPath
			// comes back under ProgramPath.
			string result = path.Replace("%ProgramPath%", ProgramPath);
			result = result.Replace("%PluginsPath%", PluginsPath);
			return result;
		}

        public static string CurrentUser = "";

		public static string GetFrameworkDirectory()
		{
			string subKeyFrameWork = @"Software\Microsoft\.NetFramework";
			Microsoft.Win32.RegistryKey hkcu = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subKeyFrameWork, false);
			// Without the machine-wide key (Mono on Linux) the folder of the running runtime is used.
			if (hkcu == null)
				return System.Runtime.InteropServices.RuntimeEnvironment.GetRuntimeDirectory();
			string strNETInstallDir = hkcu.GetValue("InstallRoot").ToString();
			// Builds a folder such as "v4.0.30319\" from the running runtime version.
			string strVersionDir = String.Format("v{0}.{1}.{2}\\",
				Environment.Version.Major,
				Environment.Version.Minor,
				Environment.Version.Build);
			return (System.IO.Path.Combine(strNETInstallDir, strVersionDir));
		}
	}
}
