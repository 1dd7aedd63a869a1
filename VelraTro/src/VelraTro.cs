using System;
using Calculation.Database;
using Calculation.Database.Interfaces;
using Calculation.Interfaces;
using Calculation.Service;
using CalculationServer.Properties;
using Service;

namespace CalculationServer
{
    /// <summary>
    /// The server's own session on the database: opening it, creating or updating its schema and
    /// the patches that Setup runs around an update.
    /// </summary>
    public static class VelraTro
    {
        private static LocalConnector connector;

        /// <summary>
        /// Receives the messages of an update (Setup shows them).
        /// </summary>
        public static Action<string, MessageType> Log;

        /// <summary>
        /// The server's own connector; null before Connect.
        /// </summary>
        internal static LocalConnector Connector
        {
            get { return connector; }
        }

        public static void LogToDelegate(string text, MessageType messageType)
        {
            LogManager.Add(text, false);
            if (Log != null)
                Log(text, messageType);
        }

        /// <summary>
        /// Opens the database as Admin (creating the system tables and the Admin user in a new
        /// database), loads the parts and brings the tables in line with the configuration. In setup
        /// mode nothing is published for remote clients.
        /// </summary>
        public static void Connect(bool setupMode)
        {
            CalculationServerForm.SetupMode = setupMode;
            // The plugins register their data types before the parts, which may hold chapters of those types, load
            // (at the server's start and in the setup's database update); once per process.
            if (CalculationServerForm.Plugins.Count == 0 && System.IO.Directory.Exists(ApplicationOptions.PluginsPath))
                CalculationServerForm.LoadPlugins();
            DataTypesRegister.RegisterTypes();
            // Controls.dll's services (form and row class builders, connector builder) and the
            // settings branches the server reads (backup, server); registered once per process.
            if (ServiceProvider.GetService<IDBWrapperCreator>() == null)
                global::Controls.ControlsRegister.Init();

            connector = new LocalConnector();
            DataSchema.Instance = new DataSchema();
            DataSchema.Instance.Server = true;
            DataSchema.Instance.Connector = connector;
            DatabaseHelper.Connector = connector;

            // The password is the Admin's MD5 hash kept in the settings; without one the Admin's
            // default applies, as LocalConnector checks it.
            string password = Settings.Default.UserPassword;
            if (string.IsNullOrEmpty(password))
                password = "<default-admin-password>";
            ConnectData connectData = new ConnectData("Admin", password);
            connectData.MachineName = Environment.MachineName;
            connectData.Platform = ApplicationOptions.Platform;

            // The system tables must exist before the first user is read.
            connector.Connect(connectData);
            DBUpdater updater = new DBUpdater(connector);
            updater.UpdateMainTables();

            DataSchema.Instance.Load();
            if (DataSchema.Instance.Parts.FindById(SystemConsts.ProizvodstvoPart) == null)
            {
                LogToDelegate("Создание конфигурации по умолчанию", MessageType.StatusMessage);
                Part part = new Part();
                part.Id = SystemConsts.ProizvodstvoPart;
                part.ObjectId = Guid.NewGuid();
                part.Caption = "Производство";
                part.IsNew = true;
                part.Connector = connector;
                connector.SavePart(part);
                part.Load();
                part.Config.CreateDefaultChapters();
                part.SaveConfig();
                // The system chapters made by the update link to the users' chapter, so it comes first.
                updater.UpdateUsersChapter(part);
            }
            UpdateDatabase();
            LogToDelegate("Подключение к базе данных " + Settings.Default.DatabaseName, MessageType.StatusMessage1);
        }

        /// <summary>
        /// Closes the server's session.
        /// </summary>
        public static void DisConnect()
        {
            if (connector != null)
            {
                connector.Disconnect();
                connector = null;
            }
        }

        /// <summary>
        /// Creates and updates the tables of every part after its configuration.
        /// </summary>
        public static void UpdateDatabase()
        {
            LogToDelegate("Обновление структуры базы данных", MessageType.StatusMessage);
            DBUpdater updater = new DBUpdater(connector);
            updater.UpdateConfiguration(null);
            // The row classes of each part (Part_<id>.dll), which the clients fetch through IGetAssembies.
            foreach (Part part in DataSchema.Instance.Parts)
                DBWrapperCreator.UpdateData(part);
        }

        /// <summary>
        /// Runs before the metadata of an update is imported: the system tables of both databases
        /// must be current.
        /// </summary>
        public static void PatchDatabaseBeforeUpdate()
        {
            DBUpdater updater = new DBUpdater(connector);
            updater.UpdateMainTables();
        }

        /// <summary>
        /// Runs after the metadata of an update: the built-in chapters the new configuration lacks
        /// are added to every part.
        /// </summary>
        public static void PatchDatabaseAfterUpdateMetaData(Version version)
        {
            DBUpdater updater = new DBUpdater(connector);
            foreach (Part part in DataSchema.Instance.Parts)
            {
                if (part.Config != null && part.Config.AllChapters != null)
                    updater.UpdateSystemChapters(part);
            }
        }

        /// <summary>
        /// Runs after the data of an update: the stored database version is raised to the current one.
        /// </summary>
        public static void PatchDatabaseAfterUpdateData(Version version)
        {
            IUserPropertiesService properties = connector.Services.GetService<IUserPropertiesService>();
            properties.SetProperty(0, "DatabaseVersion", DBUpdater.DatabaseVersion.ToString());
        }
    }
}
