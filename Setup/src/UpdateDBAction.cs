/*
 * Runs the database step of setup on a BackgroundWorker. It points the server's paths at the
 * install folder, connects the server, and applies import files from the temp Data folder in two
 * passes: metadata first, ordinary data second. Each pass is followed by UpdateDatabase and a
 * patch call that gets the configuration version read before any import. Progress goes to the
 * worker as SetupProcessTag objects, while server and import messages go through the two callbacks
 * to LogManager or the main form. Once connected, the server is disconnected and the old current
 * directory restored even when a step throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CalculationServer;
using Calculation.Database;
using Service;
using CalculationServer.Service;
using System.ComponentModel;
using Setup.Elements;
using File = System.IO.File;
using Directory = System.IO.Directory;

namespace Setup
{
    class UpdateDBAction
    {
        public static void UpdateDB(Fragment fr, BackgroundWorker bw)
        {
            // With only INSTALL_NEW set, both import passes are skipped, but the server is still
            // connected and all three patch calls still run.
            if (!SettingsFile.Default.UpdateMetaData && !SettingsFile.Default.UpdateData && !SettingsFile.Default.INSTALL_NEW)
                return;
            // Запоминаем текущую директорию
            String oldDirectory = Environment.CurrentDirectory;
            // The import and server code run with the install folder as the current directory; the
            // old value is put back at the end, even if a step throws.
            Environment.CurrentDirectory = SettingsFile.Default.INSTALLLOCATION;
            try
            {
            // The server's code finds its settings (VelraTro.exe.config), its row classes, its plugins and
            // the install log in the folders the server's own start names.
            ApplicationOptions.ProgramPath = SettingsFile.Default.INSTALLLOCATION;
            // ProgramPath is joined without adding a separator, so INSTALLLOCATION must end in a
            // backslash; e.g. C:\Apps\Prod\ gives C:\Apps\Prod\Project\ and C:\Apps\Prod\Setup\,
            // and data shares the project folder.
            ApplicationOptions.ProjectPath = ApplicationOptions.ProgramPath + "Project\\";
            ApplicationOptions.DataPath = ApplicationOptions.ProjectPath;
            ApplicationOptions.SetupPath = ApplicationOptions.ProgramPath + "Setup\\";
            ApplicationOptions.PluginsPath = ApplicationOptions.ProgramPath + "Plugins\\";


            // These two messages record the current directory and the path the server assembly was
            // loaded from.
            bw.ReportProgress(0, new SetupProcessTag("CurrentDirectory " + Environment.CurrentDirectory, SetupProcessTagType.CompletedMessage));
            bw.ReportProgress(0, new SetupProcessTag("CurrentDirectory1 " + typeof(CalculationServer.VelraTro).Assembly.Location, SetupProcessTagType.CompletedMessage));
            // Подключаем сервер            
            CalculationServer.VelraTro.Connect(true);
            try
            {
            // The server callback is set only after Connect, so server messages reach the setup
            // window from this point on.
            VelraTro.Log = VelraTroLogFuction;

            // Запоминаем версию до обновления
            System.Version version = DataSchema.Instance.Version;

            // The DataSchema version is replaced by the config version of the part with id
            // ProizvodstvoPart, and that value goes to both after-update patches. If FindById
            // returns null or an object that is not a Part, part is null and the next line throws.
            Part part = DataSchema.Instance.Parts.FindById(Service.SystemConsts.ProizvodstvoPart) as Part;
            version = part.Config.AllChapters.ConfigVersion;

            bw.ReportProgress(0, new SetupProcessTag("Патч БД перед обновлением метаданных", SetupProcessTagType.StatusMessage));
            CalculationServer.VelraTro.PatchDatabaseBeforeUpdate();

            String dir = SettingsFile.Default.SetupTempFolder + "\\Data\\";
            String[] allImportFile = null;
            List<String> metaList = new List<String>();
            List<String> dataList = new List<String>();

            // If the Data folder does not exist, both lists stay empty and only the UpdateDatabase
            // and patch steps run.
            if (Directory.Exists(dir))
                allImportFile = Directory.GetFiles(dir);

            bw.ReportProgress(0, new SetupProcessTag("Обновление метаданных БД", SetupProcessTagType.StatusMessage));
            if (allImportFile != null)
            {
                foreach (String s in allImportFile)
                {
                    FileInfo fsd = new FileInfo(s);
                    String fsds = fsd.Name;
                    // A name that starts with meta in any letter case, e.g. Meta_units.xml, goes
                    // to the metadata list, and any other name, e.g. orders.xml, goes to the data
                    // list. Each list keeps the order that GetFiles returned.
                    if (!fsds.ToLower().StartsWith("meta"))
                        dataList.Add(s);
                    else
                        metaList.Add(s);
                }
            }

            int percent = 0;
            int j = 0;

            // Обновляем метаданные
            if (SettingsFile.Default.UpdateMetaData)
            {
                foreach (String filename in metaList)
                {
                    // The percentage is computed before j is incremented, so it counts files
                    // already done: with 4 files it reports 0, 25, 50 and 75, never 100.
                    percent = (int)(((double)j / (double)metaList.Count) * 100);
                    bw.ReportProgress(percent, new SetupProcessTag("Обновление метаданных БД", SetupProcessTagType.StatusMessage));
                    j++;
                    // A new import manager is created for each file, and DelegateFunction receives
                    // its messages.
                    ObjectsIEManagerServer oIEM = new ObjectsIEManagerServer();
                    oIEM.Import(filename, false, DelegateFunction);
                }
                if (metaList.Count > 0)
                    bw.ReportProgress(0, new SetupProcessTag("Метаданные обновлены", SetupProcessTagType.CompletedMessage));
                // Fixed values 30 and 70 mark the progress before and after UpdateDatabase instead
                // of continuing the per-file count.
                bw.ReportProgress(30, new SetupProcessTag("Обновление БД", SetupProcessTagType.StatusMessage));
                // Обновляем базу данных 
                CalculationServer.VelraTro.UpdateDatabase();
                bw.ReportProgress(70, new SetupProcessTag("Обновление БД", SetupProcessTagType.StatusMessage));
            }
            bw.ReportProgress(70, new SetupProcessTag("Патч БД после обновления", SetupProcessTagType.StatusMessage));
            // This patch runs even when UpdateMetaData is off, and it receives the version
            // captured before any import.
            CalculationServer.VelraTro.PatchDatabaseAfterUpdateMetaData(version);

            percent = 0;
            // The counters are reset so the data pass reports its own 0 to 100 range.
            j = 0;
            if (SettingsFile.Default.UpdateData)
            {
                foreach (String filename in dataList)
                {
                    percent = (int)(((double)j / (double)dataList.Count) * 100);
                    bw.ReportProgress(percent, new SetupProcessTag("Обновление данных БД", SetupProcessTagType.StatusMessage));
                    j++;
                    ObjectsIEManagerServer oIEM = new ObjectsIEManagerServer();
                    oIEM.Import(filename, false, DelegateFunction);
                }
                if (dataList.Count > 0)
                    bw.ReportProgress(0, new SetupProcessTag("Данные обновлены", SetupProcessTagType.CompletedMessage));
                bw.ReportProgress(30, new SetupProcessTag("Обновление БД после обновления данных", SetupProcessTagType.StatusMessage));
                // Обновляем базу данных 
                CalculationServer.VelraTro.UpdateDatabase();
                bw.ReportProgress(70, new SetupProcessTag("Обновление БД", SetupProcessTagType.StatusMessage));
            }
            // This patch runs whether or not UpdateData is set, and the disconnect below runs
            // even if an earlier step throws.
            CalculationServer.VelraTro.PatchDatabaseAfterUpdateData(version);
            }
            finally
            {
            CalculationServer.VelraTro.DisConnect();
            }
            }
            finally
            {
            // Восстанавливаем текущую директорию
            Environment.CurrentDirectory = oldDirectory;
            }
        }

        /// <summary>
        /// DebugMessage text goes only to LogManager. ErrorMessage, StatusMessage and
        /// StatusMessage1 map to the tag types of those names, and any other type is shown as
        /// CompletedMessage. Nothing is shown while MainForm.Instance is null.
        /// </summary>
        public static void VelraTroLogFuction(String text, MessageType messageType)
        {
            if (messageType == MessageType.DebugMessage)
            {
                LogManager.AddLine(text);
                return;
            }
            SetupProcessTagType stt = SetupProcessTagType.CompletedMessage;
            if (messageType == MessageType.ErrorMessage)
                stt = SetupProcessTagType.ErrorMessage;
            if (messageType == MessageType.StatusMessage)
                stt = SetupProcessTagType.StatusMessage;
            if (messageType == MessageType.StatusMessage1)
                stt = SetupProcessTagType.StatusMessage1;

            // The message goes straight to the form rather than through the BackgroundWorker's
            // ReportProgress.
            if (MainForm.Instance != null)
                MainForm.Instance.ShowMessage(new SetupProcessTag(text, stt));
        }

        /// <summary>
        /// This is the import callback and uses the same mapping as VelraTroLogFuction.
        /// </summary>
        public static void DelegateFunction(String text, MessageType messageType)
        {
            // Debug text returns early, so it goes to LogManager only and is never shown on the
            // form.
            if (messageType == MessageType.DebugMessage)
            {
                LogManager.AddLine(text);
                return;
            }

            SetupProcessTagType stt = SetupProcessTagType.CompletedMessage;
            if (messageType == MessageType.ErrorMessage)
                stt = SetupProcessTagType.ErrorMessage;
            if (messageType == MessageType.StatusMessage)
                stt = SetupProcessTagType.StatusMessage;
            if (messageType == MessageType.StatusMessage1)
                stt = SetupProcessTagType.StatusMessage1;
            if (MainForm.Instance != null)
                MainForm.Instance.ShowMessage(new SetupProcessTag(text, stt));
        }
    }
}
