/*
 * Serves one client session against the object database: it logs the user in, builds connection
 * strings from the application settings, and writes, versions, clones, deletes and restores
 * objects, links, properties, users and configuration parts. A stored object can exist twice: a
 * base record under a positive Id, and a working copy held by the editing user under the negative
 * of that Id. CheckOut builds the working copy, CheckIn folds it back through
 * SaveNewCheckedObject, and UndoCheckOut drops it. Connection1 receives deleted objects and
 * history copies wherever ObjectType.Deleted is passed. Row saves pass through BeforeSaveRow and
 * AfterSaveRow, either at once or queued until EndBatchSave runs them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Calculation.Database;
using System.Data.SqlClient;
using System.Security.Principal;
using Calculation.Dialogs;
using Calculation.Database.Service;
using System.Data.Common;
using Service;
using Calculation.Service;
using Calculation.BaseControls;
using Calculation.Controls.Service;
using System.Data.SqlTypes;
using ICustomTableChapter = Calculation.Interfaces.ICustomTableChapter;
namespace CalculationServer
{
    /// <summary>
    /// Загрузчик объектов
    /// </summary>
    public partial class LocalConnector : LocalConnectorBase
    {
        /// <summary>
        /// Folder prefix read once from the application options. File-based connection strings
        /// append the file name to it by plain concatenation, so a non-empty value has to end with
        /// a path separator.
        /// </summary>
        public string DatabasePath;
        /// <summary>
        /// Writes the journal entries after creates, saves, check-outs, locks and deletes. Methods
        /// that make several writes call LockSave first and UnlockSave in a finally block. The same
        /// instance is registered in Services as IHistory.
        /// </summary>
        internal CalculationServer.Services.HistoryService historyService;
        /// <summary>
        /// Holds queued row saves while a batch is open. SaveRow asks it for pending data per table
        /// type, and EndBatchSave executes the blocks it collected. The same instance is registered
        /// in Services as IBatchSaveService.
        /// </summary>
        internal CalculationServer.Services.BatchSaveService batchSaveService;        
        /// <summary>
        /// The logged-in user, set by Connect and cleared by Disconnect. CurrentUser returns it and
        /// its setter discards assignments, so no other path changes it.
        /// </summary>
        private User user = null;
        /// <summary>
        /// Open transactions keyed by the Guid that BeginTransaction returns. Commit and Rollback
        /// read it with the indexer, so an unknown or already finished Guid throws
        /// KeyNotFoundException. The dictionary has no lock of its own.
        /// </summary>
        Dictionary<Guid, System.Data.IDbTransaction> transactions = new Dictionary<Guid, System.Data.IDbTransaction>();
        /// <summary>
        /// When true, the write paths skip journal entries, history copies, document numbers,
        /// counters and barcodes. DeleteObjectInternal then also leaves loaded custom chapters and
        /// child objects in place and removes only the properties.
        /// </summary>
        internal bool moveData = false;        
        /// <summary>
        /// Lock target for CheckOut. It holds a string literal, which the runtime interns, so every
        /// LocalConnector in the process locks the same object and no two sessions run a check-out
        /// at the same time.
        /// </summary>
        private string checkOutObj = "checkOutObj";
        /// <summary>
        /// Registry filled in the constructor. GetService resolves through it, and AfterSaveRow and
        /// DeleteObjectInternal fetch the DataCollectorManager from it.
        /// </summary>
        internal ServerServices Services = null;

        /// <summary>
        /// Конструктор
        /// </summary>
        public LocalConnector()
        {
            // Each new connector gets its own session Guid. The public setter can still replace it
            // later.
            this.ConnectionGuid = System.Guid.NewGuid();            
            // The path is copied here once, so a later change to ApplicationOptions.DatabasePath
            // does not reach a connector that already exists.
            DatabasePath = global::Service.ApplicationOptions.DatabasePath;
            // The history service gets this connector through a property before it is registered.
            // The batch service gets it through its constructor instead.
            historyService = new CalculationServer.Services.HistoryService();
            historyService.Connector = this;
            batchSaveService = new CalculationServer.Services.BatchSaveService(this);
            // Services are registered under their interface type. Most are new instances per
            // connector, several receive this connector as Connector, and
            // ServerQueryService.Instance is one shared object registered in every connector.
            Services = new ServerServices(this);
            Services.AddService<Calculation.Interfaces.IHistory, CalculationServer.Services.HistoryService>(historyService);
            Services.AddService<Calculation.Interfaces.IBatchSaveService, CalculationServer.Services.BatchSaveService>(batchSaveService);
            Services.AddService<Calculation.Interfaces.IServerQueryService, CalculationServer.Services.ServerQueryService>(CalculationServer.Services.ServerQueryService.Instance);
            Services.AddService<Calculation.Interfaces.IUserPropertiesService, CalculationServer.Services.UserPropertiesService>(new CalculationServer.Services.UserPropertiesService { Connector = this });
            Services.AddService<Calculation.Database.Interfaces.IBarCodeNumberService, CalculationServer.Services.BarCodeNumberService>(new CalculationServer.Services.BarCodeNumberService { Connector = this });
            Services.AddService<Calculation.Database.Interfaces.ICounterGenerator, CalculationServer.Services.CounterGenerator>(new CalculationServer.Services.CounterGenerator());
            Services.AddService<Calculation.Interfaces.IBackUpService, CalculationServer.Services.BackUpService>(new CalculationServer.Services.BackUpService());
            Services.AddService<Calculation.Interfaces.IClientServerService, CalculationServer.Services.ClientServerService>(new CalculationServer.Services.ClientServerService(this));
            Services.AddService<Calculation.Database.Interfaces.IFilePropertyService, CalculationServer.Services.FilePropertyService>(new CalculationServer.Services.FilePropertyService { Connector = this });
            Services.AddService<Calculation.Interfaces.IServerTimeService, CalculationServer.Services.ServerTimeService>(new CalculationServer.Services.ServerTimeService());
            Services.AddService<Calculation.Database.Interfaces.ICurrentVersionService, CalculationServer.Services.CurrentVersionService>(new CalculationServer.Services.CurrentVersionService());
            Services.AddService<Calculation.Interfaces.IGetAssembies, CalculationServer.Services.GetAssembiesService>(new CalculationServer.Services.GetAssembiesService { Connector = this });
            Services.AddService<Calculation.Interfaces.IUpdateMobileApplication, CalculationServer.Services.UpdateMobileApplicationService>(new CalculationServer.Services.UpdateMobileApplicationService());            
            Services.AddService<Calculation.Interfaces.IClientServerScriptService, CalculationServer.Services.ClientServerScriptService>(new CalculationServer.Services.ClientServerScriptService{  Connector = this});
            Services.AddService<Calculation.Interfaces.IConnectorProperties, CalculationServer.Services.ConnectorPropertiesService>(new CalculationServer.Services.ConnectorPropertiesService { Connector = this });

            Services.AddService<Calculation.Interfaces.IDBUpdaterService, CalculationServer.Services.DBUpdaterService>(new CalculationServer.Services.DBUpdaterService { Connector = this });
            // DataCollectorManager is registered under its own class, and that class is the key
            // the save and delete paths use to look it up.
            Services.AddService<DataCollectorManager, DataCollectorManager>(new DataCollectorManager {Connector = this });
        }

        Guid connectionGuid;
        /// <summary>
        /// GUID соединения с сервером
        /// </summary>
        public Guid ConnectionGuid 
        {
            get => connectionGuid;
            set => connectionGuid = value;
        }

        /// <summary>
        /// Подключиться к базе данных
        /// </summary>
        /// <param name="connectData">Информация о подключении</param>
        /// <returns>True - при успешном завершении, False в случае ошибки</returns>
        public override bool Connect(ConnectData connectData)
        { 
            foreach (System.Configuration.Provider.ProviderBase item in CalculationServer.Properties.Settings.Default.Providers)
            {
            
            
            }


            // The log line names the login exactly as the client sent it, before any domain name
            // is mapped to a user name.
            LogManager.Add("Подключается пользователь " + connectData.UserName,true);
            // Base setup runs before the first query. Every command below uses Connection.
            base.Connect(connectData);
            string caption = connectData.UserName;
            bool CheckPassword = true;

            // A login of the form "&domainName.X" names a domain account. X is looked up in the
            // DomainName column of CH_2_Users and replaced by that row's UserName, and the
            // password check is switched off. For example, "&domainName.user1" logs in as the user
            // stored against user1, or throws NotifyException if no row matches.
            if (connectData.UserName.StartsWith("&domainName."))
            {
                CheckPassword = false;
                caption = caption.Replace("&domainName.", "");
                using (DbCommand command = LC.CreateCommand())
                {
                    string textCommand = "";
                    command.Parameters.Add(LocalConnectorBase.CreateParam(DbType.AnsiStringFixedLength, "@caption", caption));
                    textCommand = "SELECT * FROM CH_2_Users WHERE DomainName = @caption";
                    command.Connection = Connection;
                    command.CommandText = LC.SetCommandText(textCommand);
                    using (DbDataReader reader = command.ExecuteReader1())
                    {
                        if (reader.Read())
                        {
                            // If the table has no UserName column, the domain name itself stays as
                            // the caption.
                            int columnIndex = ColumnIndexByReaderName(reader, "UserName");
                            if (columnIndex != -1)
                            {
                                caption = reader.GetString(columnIndex);
                            }
                            reader.Close();                            
                        }                        
                        else
                            throw new Calculation.Service.NotifyException(String.Format("Пользователь для доменного имени {0} не найден", caption));
                    }
                }
            }

            
            try
            {
                
                try
                {
                    
                    // The updater is created before the lookup, so that a missing Admin account
                    // can be created with CreateSystemUser on either failure path below.
                    DBUpdater DU = new DBUpdater(this);
                    try
                    {
                        
                        // This lookup only matches rows whose GroupId is not 0, so the name of a
                        // group can never be used to log in.
                        user = LoadUser(caption, connectData.Password, false);
                    }
                    catch
                    {                     
                        // For Admin, a failed lookup is answered by creating the system user and
                        // trying once more. For any other caption, the exception goes on to the
                        // outer handlers.
                        if (caption == "Admin")
                        {
                            DU.CreateSystemUser(Connection);
                            user = LoadUser(caption, connectData.Password, false);
                        }
                        else
                            throw;
                    }

                    // The same repair runs when the lookup succeeds but finds no Admin row.
                    if (user == null && caption == "Admin")
                    {
                        DU.CreateSystemUser(Connection);
                        user = LoadUser(caption, connectData.Password, false);
                    }
                    
                    // GroupId 0 marks a group record in LoadUser(DbDataReader), so such a record
                    // is reported as a user that was not found.
                    if (user == null || user.GroupId == 0)
                    {
                        throw new Calculation.Service.NotifyException(String.Format("Пользователь {0} не найден", caption));                    
                    }
                    // For ordinary users, an empty or blank stored password lets any password
                    // through. Domain logins skip this check altogether.
                    if(CheckPassword && user.Password != null && user.Password.Trim() != string.Empty && user.Password != connectData.Password)
                    {
                        throw new Calculation.Service.NotifyException("Неверный пароль");                    
                    }

                    // Admin gets a stricter check. An empty stored password is replaced by a fixed
                    // built-in value before the comparison, so Admin must always supply a matching
                    // password. Domain logins skip this check as well.
                    if (CheckPassword && caption == "Admin")
                    {
                        string pass = user.Password;
                        if (pass == "") pass = "<default-admin-password>";
                        if (pass != connectData.Password)
                        {
                            throw new Calculation.Service.NotifyException("Неверный пароль системного администратора");                       
                        }
                    }
                    // The account is flagged Active and saved with check false, which skips the
                    // administrator and permission rules in SaveUser. IsUserActive reads the
                    // connector's CurrentUser, and Disconnect clears the flag again.
                    user.Active = true;
                    SaveUser(user, false);
                    // ConnectData is stored only after every check has passed, so a failed login
                    // keeps the previous value.
                    ConnectData = connectData;
                }
                catch
                {
                    // Any failure during the login closes both connections before rethrowing, so a
                    // rejected login leaves no connection open.
                    Connection.Close();
                    if (Connection1 != null) Connection1.Close();
                    throw;
                }
                // The answer goes into a static application option shared by the whole process, so
                // each successful login rewrites it.
                var clientSrv= base.GetService<Calculation.Interfaces.IClientServerService>();
                global::Service.ApplicationOptions.IsSystemDatabase = clientSrv.IsSystemDatabase();
                return true;
            }
            catch (Exception ex)
            {
                // Every error, including a wrong password, is written to the program log and then
                // rethrown unchanged.
                Program.LogManager.AddLine(CommonErrorDialog.GetErrorText(ex), true);
                throw;
            }
        }

        public override bool ReConnect()
        {
            return base.ReConnect();
        }

        /// <summary>
        /// Строка подключения к БД
        /// </summary>
        public override string ConnectionString
        {
            get
            {
                string res = null;
                // The extension of the DatabaseName setting picks the provider. It is Jet for
                // .mdb, ACE for .accdb, SQL Server for .mdf, a plain Data Source path for .sdf,
                // and MySqlConnectionString when there is no extension. Any other extension
                // returns null. The default name "velratro" has no extension, so it takes the last
                // branch.
                if (Properties.Settings.Default.DatabaseName.EndsWith(".mdb"))
                {
                    res = "Provider=Microsoft.Jet.OLEDB.4.0";
                    res += ";Data Source=" + DatabasePath + Properties.Settings.Default.DatabaseName;
                    res += ";User Id=admin;Password=;";
                }
                else if (Properties.Settings.Default.DatabaseName.EndsWith(".accdb"))
                {
                    // For .accdb, the Server setting is tried first as a folder prefix, and
                    // DatabasePath is used only if no file exists there. For example, Server
                    // "C:\db\" with "calc.accdb" gives "C:\db\calc.accdb" when that file exists.
                    var DataBase = Properties.Settings.Default.Server + Properties.Settings.Default.DatabaseName;
                    if (!File.Exists(DataBase))
                        DataBase = DatabasePath + Properties.Settings.Default.DatabaseName; 
                    res = "Provider=Microsoft.ACE.OLEDB.12.0";
                    res += ";Data Source=" + DataBase;
                    res += ";User Id=admin;Password=;Persist Security Info=False;";
                }
                else if (Properties.Settings.Default.DatabaseName.EndsWith(".mdf"))
                {
                    // A non-blank DatabaseUserName selects a SQL login with the decrypted stored
                    // password. Otherwise Windows integrated security is used. The database name
                    // is the file name without its extension, so "calc.mdf" gives database=calc.
                    if (Properties.Settings.Default.DatabaseUserName.Trim() != string.Empty)
                        res = string.Format("server={0};uid={1};pwd={2};database={3};MultipleActiveResultSets=True;Max Pool Size=400",
                        Properties.Settings.Default.Server,
                        Properties.Settings.Default.DatabaseUserName,
                        Calculation.Service.SecureIt.DecryptString( Properties.Settings.Default.DataBasePassword),
                        Path.GetFileNameWithoutExtension(Properties.Settings.Default.DatabaseName));
                    else
                        res = string.Format("server={0};database={1};MultipleActiveResultSets=True;Integrated Security=SSPI;Max Pool Size=400",
                        Properties.Settings.Default.Server,
                        Path.GetFileNameWithoutExtension(Properties.Settings.Default.DatabaseName));
                }
                else if (Properties.Settings.Default.DatabaseName.EndsWith(".sdf"))
                {
                    res = string.Format("Data Source={0};Persist Security Info=False;", DatabasePath + Properties.Settings.Default.DatabaseName);
                }
                else if (Path.GetExtension(Properties.Settings.Default.DatabaseName) == string.Empty)
                {
                    res = MySqlConnectionString(Properties.Settings.Default.DatabaseName);
                }
                return res;
            }
            set
            {
                // The getter rebuilds the string from the settings on every read and never returns
                // what this setter stored in the base.
                base.ConnectionString = value;
            }
        }

        public override DBType DataBaseType
        {
            get
            {
                // The getter writes the type through its own setter into the base and then returns
                // the base value, so each read also updates the stored type. .mdb and .accdb stay
                // OleDb, while .mdf, .sdf and an extensionless name map to MSSQLExpress,
                // SQLCompact and MySql.
                DataBaseType = DBType.OleDb;
                if (Properties.Settings.Default.DatabaseName.EndsWith(".mdf"))
                {
                    DataBaseType = DBType.MSSQLExpress;
                }
                else if (Properties.Settings.Default.DatabaseName.EndsWith(".sdf"))
                {
                    DataBaseType = DBType.SQLCompact;
                }
                else if (Path.GetExtension(Properties.Settings.Default.DatabaseName) == string.Empty)
                {
                    DataBaseType = DBType.MySql;
                }
                return base.DataBaseType;
            }
            set
            {
                base.DataBaseType = value;
            }
        }

        public override string ConnectionStringDeleted
        {
            get
            {
                string res = null;
                // An empty RecycleDatabaseName yields null. The branches mirror ConnectionString,
                // with two differences: .accdb is always looked for under DatabasePath, and the
                // SQL user and password are the main database's.
                if (Properties.Settings.Default.RecycleDatabaseName != string.Empty)
                {
                    if (Properties.Settings.Default.RecycleDatabaseName.EndsWith(".mdb"))
                    {
                        res = "Provider=Microsoft.Jet.OLEDB.4.0";
                        res += ";Data Source=" + DatabasePath + Properties.Settings.Default.RecycleDatabaseName;
                        res += ";User Id=admin;Password=;";
                    }
                    else if (Properties.Settings.Default.RecycleDatabaseName.EndsWith(".accdb"))
                    {
                        res = "Provider=Microsoft.ACE.OLEDB.12.0";
                        res += ";Data Source=" + DatabasePath + Properties.Settings.Default.RecycleDatabaseName;
                        res += ";User Id=admin;Password=;Persist Security Info=False;";
                    }
                    else if (Properties.Settings.Default.RecycleDatabaseName.EndsWith(".mdf"))
                    {                        
                        if (Properties.Settings.Default.DatabaseUserName.Trim() != string.Empty)
                            res = string.Format("server={0};uid={1};pwd={2};database={3};MultipleActiveResultSets=True;Max Pool Size=400",
                            Properties.Settings.Default.Server, 
                            Properties.Settings.Default.DatabaseUserName,
                            Calculation.Service.SecureIt.DecryptString(Properties.Settings.Default.DataBasePassword),
                            Path.GetFileNameWithoutExtension(Properties.Settings.Default.RecycleDatabaseName));
                        else
                            res = string.Format("server={0};database={1};MultipleActiveResultSets=True;Integrated Security=SSPI;Max Pool Size=400",
                            Properties.Settings.Default.Server,
                            Path.GetFileNameWithoutExtension(Properties.Settings.Default.RecycleDatabaseName));

                    }
                    else if (Properties.Settings.Default.RecycleDatabaseName.EndsWith(".sdf"))
                    {
                        res = string.Format("Data Source={0};Persist Security Info=False;", DatabasePath + Properties.Settings.Default.RecycleDatabaseName);
                    }
                    else if (Path.GetExtension(Properties.Settings.Default.RecycleDatabaseName) == string.Empty)
                    {
                        res = MySqlConnectionString(Properties.Settings.Default.RecycleDatabaseName);
                    }
                }
                return res;
            }
            set
            {
                base.ConnectionStringDeleted = value;
            }
        }

        /// <summary>
        /// A database name without a file extension is a MariaDB database on the server of the settings.
        /// </summary>
        private static string MySqlConnectionString(string databaseName)
        {
            // Uses the same DatabaseUserName and decrypted DataBasePassword as the SQL Server
            // branch, and sets Default Command Timeout to 6000 in the string.
            return string.Format("Server={0};Database={1};User ID={2};Password={3};Default Command Timeout=6000",
                Properties.Settings.Default.Server,
                databaseName,
                Properties.Settings.Default.DatabaseUserName,
                Calculation.Service.SecureIt.DecryptString(Properties.Settings.Default.DataBasePassword));
        }

        /// <summary>
        /// Отключиться от БД
        /// </summary>
        /// <returns>True - при успешном завершении, False в случае ошибки</returns>
        public override bool Disconnect()
        {
            // Connected is false without a CurrentUser, so user.Id is only read when a user is
            // logged in. The stored record is reloaded by Id, and its Active flag is cleared and
            // saved.
            if (Connected)
            {
                var loaduser = LoadUser(user.Id, "", false);
                if (loaduser != null)
                {
                    loaduser.Active = false;
                    SaveUser(loaduser, false);
                    // The user field is cleared only when the stored record was found. Otherwise
                    // it stays set while the base disconnects.
                    user = null;
                }
            }
            // The base disconnect runs whether or not the user record was updated, and the method
            // always reports true.
            base.Disconnect();
            return true;
        }

        /// <summary>
        /// Состояние подключения
        /// </summary>
        public override bool Connected
        {
            get
            {
                // An open connection is not enough: an open connection without a logged-in user
                // counts as disconnected and logs an error. Every false result writes a log line,
                // so each poll while disconnected adds one.
                bool res = Connection != null && Connection.State == ConnectionState.Open;
                if (res && CurrentUser == null)
                {
                    LogManager.Add("ERROR текущий пользователь отсутствует",true);
                    return false;
                }
                if (!res)
                {
                    if (Connection != null)
                        LogManager.Add("Подключение не установлено " + Connection.State.ToString(),true);
                    else
                        LogManager.Add("Подключение не найдено ",true);
                }
                return res;
            }
        }

        /// <summary>
        /// Writes only the UserId column of one row, found by Id, and always returns true without
        /// looking at the affected row count. CheckOut uses it to mark the base record with the
        /// editing user, and UndoCheckOut uses it with 0 to free the record.
        /// </summary>
        private bool SetUserId(int rowId, int userId, string tableName, DbConnection connection)
        {
            string SQL = "UPDATE " + tableName + " SET `UserId` = @UserId WHERE ((`Id` = @Id))";
            DbCommand command = LC.CreateCommand(SQL, connection);
            int rId = rowId;
            command.Parameters.Add(CreateParam(DbType.Int32, "@UserId", userId));
            command.Parameters.Add(CreateParam(DbType.Int32, "@Id", rId));
            command.ExecuteNonQuery1();
            return true;
        }

        /// <summary>
        /// Начать транзакцию в БД
        /// </summary>
        /// <returns><см. cref="Guid"/>Код объекта управляющего транзакцией</returns>
        public override Guid BeginTransaction()
        {
            // Public transactions always start on the main Connection, never on Connection1.
            return BeginTransaction(Connection);
        }

        #region Client connection methods

        private Guid BeginTransaction(DbConnection connection)
        {
            // The new transaction becomes ActiveTransaction, replacing any earlier one. It is kept
            // under a new Guid that the caller passes back to Commit or Rollback.
            System.Data.IDbTransaction transaction = connection.BeginTransaction();            
            Guid guid = Guid.NewGuid();
            transactions[guid] = transaction;
            ActiveTransaction = transaction;
            return guid;
        }

        internal void AddToLog1(string text)
        {
        }

        /// <summary>
        /// Завершить транзакцию в БД
        /// </summary>
        /// <param name="trans"><см. cref="Guid"/> объекта управляющего транзакцией</param>
        public override void Commit(Guid trans)
        {
            // ActiveTransaction is cleared before committing, even when a transaction started
            // later is the active one. The entry is removed and disposed only after Commit
            // returns, so an exception from Commit leaves it in the dictionary.
            IDbTransaction transaction = transactions[trans];
            ActiveTransaction = null;
            transaction.Commit();
            transactions.Remove(trans);
            transaction.Dispose();
        }

        /// <summary>
        /// Отменить транзакцию в БД
        /// </summary>
        /// <param name="trans"><см. cref="Guid"/> объекта управляющего транзакцией</param>
        public override void Rollback(Guid trans)
        {
            // Same order as Commit: the entry is removed and disposed only after Rollback returns.
            IDbTransaction transaction = transactions[trans];
            ActiveTransaction = null;
            transaction.Rollback();
            transactions.Remove(trans);
            transaction.Dispose();
        }

        /// <summary>
        /// Создать версию объекта
        /// </summary>
        /// <param name="obj">Объект</param>
        /// <param name="createOptions">Параметры создания версии</param>
        /// <returns>Новая версия объекта</returns>
        public override ObjectBase CreateVersion(ObjectBase obj, ObjectCreateOptions createOptions)
        {
            BeforeQuery();
            // LockSave here is paired with UnlockSave in the finally block, so the history service
            // is unlocked on every exit, including each exception thrown below.
            historyService.LockSave();
            try
            {
                // The object is reloaded from the main database by Id, so the rules below check
                // stored values and not the caller's copy.
                obj = LoadObjectInternalId(obj.Id, typeof(ObjectBase), true, true, ObjectType.Normal, obj.Chapter.IChapter) as ObjectBase;
                if (obj == null)
                    throw new Exception("Не найден объект для создания версии");
                try
                {
                    // A version is only made from a versionable, editable, latest (NextId empty),
                    // top-level object. Each broken rule throws.
                    if (!obj.Versionable)
                        throw new Exception("Невозможно создать версию неверсионного объекта");
                    if (!obj.Permission.Edit)
                        throw new AccessDeniedException(obj, AccessDeniedType.Edit, "Настройка разрешений запрещает редактирование");
                    if (obj.NextId != Guid.Empty)
                        throw new Exception("Невозможно создать версию неактуального объекта");
                    if (obj.ParentObjId != 0)
                        throw new Exception("Невозможно создать версию объекта принадлежащего другому объекту");
                    // The new version is a fresh instance of the same class with the schema fields
                    // copied. Its new VersionId doubles as its ObjectId.
                    ObjectBase newDBObj = (ObjectBase)obj.GetType().NewInstance();
                    newDBObj.ChapterId = obj.ChapterId;
                    newDBObj.CopyDataFields(obj, CopyFieldsMode.UseSchemaFieldList);
                    newDBObj.VersionId = Guid.NewGuid();
                    newDBObj.ObjectId = newDBObj.VersionId;
                    ObjectBase newParentObj = null;
                    if (createOptions.SetAsParent)
                        newParentObj = obj;
                    if (newParentObj != null)
                        newDBObj.SetParent(newParentObj);
                    if (createOptions.Time != DateTime.MinValue)
                        newDBObj.CreationTime = createOptions.Time;
                    newDBObj.PrevId = obj.ObjectId;
                    newDBObj.PrevId = System.Guid.Empty;
                    newDBObj.ChangedTime = DateTime.Now;
                    newDBObj.Version = VersionType.New;
                    // A new id from the object's id table, negated. SaveNewCheckedObject makes it
                    // positive with UserId 0 unless the options ask for Edit on an object not in
                    // Edit mode. In that case it stays negative and belongs to the current user.
                    newDBObj.Id = -NewId(obj);
                    newDBObj.Locked = 0;
                    var oldId = obj.Id;
                    // newObject is true, so the child rows and links read under the source's id
                    // get fresh ids and Guids in the copy instead of being moved over.
                    SaveNewCheckedObject(newDBObj, oldId, createOptions, true, true, ObjectType.Normal, ObjectType.Normal, 0);
                    // The journal entry is written against the source's ObjectId, not the new
                    // version's.
                    if (!moveData && !(obj is RegistrRow))
                        historyService.AddToHistory(obj.ObjectId, "Создание новой версии", "CreateVersion", true);
                    return newDBObj;
                }
                catch
                {
                    throw;
                }
            }
            finally 
            { 
                historyService.UnlockSave(); 
            }
        }

        /// <summary>
        /// Создать клон объекта
        /// </summary>
        /// <param name="obj">Объект</param>
        /// <param name="createOptions">Параметры создания клона</param>
        /// <returns>Новый клон объекта</returns>
        public override DBObject CreateClone(DBObject obj, ObjectCreateOptions createOptions)
        {
            BeforeQuery();
            try
            {
                // Only ObjectBase instances are cloned. Anything else falls through to the final
                // return null.
                if (obj is ObjectBase)
                {
                    ObjectBase testObj = obj as ObjectBase;
                    testObj.Connector = this;             
                    // The stored record is loaded as the base and every field of the caller's
                    // object is then copied over it, so unsaved changes in obj end up in the
                    // clone.
                    ObjectBase dbObj = (ObjectBase)LoadObjectInternalId(obj.Id, typeof(ObjectBase), true, true, obj.ObjectType, testObj.Chapter.IChapter);
                    dbObj.Connector = this;
                    dbObj.ChapterId = testObj.ChapterId;
                    dbObj.CopyDataFields(obj, CopyFieldsMode.AllFields);
                    ObjectBase parentDbObj = null;
                    if (createOptions.SetAsParent)
                        parentDbObj = obj as ObjectBase;
                    if (parentDbObj != null)
                        dbObj.SetParent(parentDbObj);
                    // A clone starts a new product. ProductId, VersionId and ObjectId all get the
                    // same new Guid, and PrevId and NextId are cleared, so the clone has no tie to
                    // the source's version chain.
                    dbObj.ProductId = Guid.NewGuid();
                    dbObj.VersionId = dbObj.ProductId; 
                    dbObj.ObjectId = dbObj.VersionId;
                    dbObj.PrevId = Guid.Empty;
                    if (createOptions.Time != DateTime.MinValue)
                        dbObj.CreationTime = createOptions.Time;
                    // With CreateClone set, SaveNewCheckedObject clones attached files instead of
                    // copying them. The flag stays set on the caller's options object after this
                    // method returns.
                    createOptions.CreateClone = true;                   
                    dbObj.ChangedTime = DateTime.Now;
                    dbObj.Version = VersionType.Clone;
                    dbObj.NextId = Guid.Empty;
                    dbObj.Locked = 0;
                    dbObj.Id = -NewId(obj); 
                    // A new permission list bound to the clone replaces the one copied from the
                    // stored record.
                    dbObj.Permissions = new ObjectPermissionsList(dbObj);
                    // obj.Id is passed as the old id, so properties, links and child rows are read
                    // from the source and written under the clone's new id.
                    SaveNewCheckedObject(dbObj, obj.Id, createOptions, true, true, ObjectType.Normal, ObjectType.Normal, 0);
                    return dbObj;
                }
            }
            catch
            {
                throw;
            }
            return null;
        }

        public override ObjectBase CreateRow(ObjectBase row, bool edit)
        {
            BeforeQuery();
            historyService.LockSave();
            try
            {
                if(row.Connector == null )
                    row.Connector = this;
                bool check = true;
                // Rows of chapter type "Zakaz" are counted when the license status is not Active,
                // by reading every row of CH_2_Zakaz. The count is taken before the insert, so
                // with 10 stored rows the new row is still created, and from 11 on it is refused.
                // Only the NotActive and Expired statuses throw; any other non-active status
                // passes.
                if ((row is Row) && (((Row)row).ChapterElement).Type == "Zakaz")
                {
                    var licenseStatus = CalculationServer.Services.LicenseService.Instance.GetLicenseStatus();
                    if (licenseStatus != Calculation.Interfaces.LicenseStatus.Active)
                    {
                        int count = 0;
                        using (DbCommand command = LC.CreateCommand())
                        {
                            string textCommand = "";
                            textCommand = "SELECT * FROM CH_2_Zakaz";
                            command.Connection = Connection;
                            command.CommandText = LC.SetCommandText(textCommand);
                            using (DbDataReader reader = command.ExecuteReader1())
                            {
                                while (reader.Read())
                                {
                                    count++;
                                }
                                reader.Close();
                            }
                        }
                        if (count > 10)
                        {
                            if (licenseStatus == Calculation.Interfaces.LicenseStatus.NotActive)
                                throw new AccessDeniedException(row, AccessDeniedType.Other, "Не активирована лицензия. Максимальное количество заказов 10 шт");
                            if (licenseStatus == Calculation.Interfaces.LicenseStatus.Expired)
                                throw new AccessDeniedException(row, AccessDeniedType.Other, "Лицензия недействительна. Максимальное количество заказов 10 шт");
                        }
                    }
                }
                // A chapter that turns off existence checks also skips the parent rule, the
                // duplicate VersionId rule and the permission rule below.
                if (row is Row && !(row as Row).ChapterElement.OptimizationOptions.CheckExistance)
                    check = false;
                // A child row may only be created while its parent is taken for change. For a Row,
                // the parent is looked up in the first of its parent chapters.
                if (row.ParentObjId > 0 && check)
                {
                    BaseChapter parentChapter = null;
                    if(row is Row)
                    {
                        parentChapter = (row as Row).ChapterElement.ParentObjectChapters.First;
                    }
                    ObjectBase parentObj = LoadObject(row.ParentObjId, typeof(ObjectBase), false, parentChapter) as ObjectBase;
                    if (parentObj != null && parentObj.EditMode == EditMode.DontEdit)
                        throw new Exception("Нельзя создать объект, у которого родительский объект не взят на изменения");
                }
                // The edit mode sets the sign of the id. DontEdit makes the row a negative-id
                // working copy owned by the current user; any other mode makes it a positive base
                // row with UserId 0. For example, Id 57 becomes -57 with the user's id, or 57 with
                // 0.
                if (row.EditMode == EditMode.DontEdit)
                {
                    row.UserId = this.CurrentUser.Id;
                    row.Id = -Math.Abs(row.Id);
                }
                else
                {
                    row.UserId = 0;
                    row.Id = Math.Abs(row.Id);
                }
                if (check)
                {
                    // A stored object with the same VersionId means the create is a duplicate, so
                    // it is refused.
                    ObjectBase dbObj = LoadObjectInternal(row.VersionId, typeof(ObjectBase), false, row.ObjectType, row.Chapter, null) as ObjectBase;
                    if (dbObj != null)
                        throw new Exception("Объект с данным идентификатором версии уже существует");
                    if (!row.Permission.Edit)
                        throw new AccessDeniedException(row, AccessDeniedType.Edit, "Настройка разрешений запрещает редактирование");
                }
                // ObjectId is forced to equal VersionId, which BeforeSaveRow requires of rows that
                // are not deleted.
                row.ObjectId = row.VersionId;

                // check is false because the row is not stored yet, and newObject true lets
                // document numbers, counters and barcodes be generated for it.
                SaveRow(row, false, Connection, row.Id, true);
                row.IsNew = false;
                if (!moveData && !(row is RegistrRow))
                    historyService.AddToHistory(row.ObjectId, "Создание объекта", "CreateRow", true);
                // A top-level row created as a working copy is checked in at once unless edit is
                // true, so by default the caller gets the positive base row back. With edit true,
                // a positive base record carrying the current user's id is written through
                // SaveNewCheckedObject. The returned row keeps its negative id so editing can
                // continue.
                if (row.EditMode == EditMode.DontEdit && row.ParentObjId == 0)
                {
                    ObjectBase checkInRow = row;
                    if (!edit)
                    {
                        checkInRow = CheckIn(row, false, false);
                    }
                    else
                    {
                        checkInRow.Id = Math.Abs(checkInRow.Id);
                        SaveNewCheckedObject(checkInRow, checkInRow.Id, new ObjectCreateOptions(), false, false, ObjectType.Normal, ObjectType.Normal, 0);
                        checkInRow.Id = -Math.Abs(checkInRow.Id);
                    }
                    return checkInRow;
                }
                else return row;
            }
            catch
            {
                throw;
            }
            finally
            {
                historyService.UnlockSave();
            }
        }
        /// <summary>
        /// Отменить удаление объекта
        /// </summary>
        /// <param name="dbobj">Объект</param>
        /// <param name="createOptions">Параметры отмены удаления объекта</param>
        /// <returns>Объект с отмененным удалением</returns>
        public override DBObject UndoDelete(DBObject dbobj, ObjectCreateOptions createOptions)
        {
            BeforeQuery();
            // Only objects and links can be restored; any other DBObject returns null.
            ObjectBase newDBObj = dbobj as ObjectBase;
            if (newDBObj != null)
            {
                // The restore is refused when an object with the same positive id already exists
                // in the main database.
                ObjectBase check = LoadObjectInternalId(Math.Abs(newDBObj.Id), typeof(ObjectBase), true, true, ObjectType.Normal, newDBObj.Chapter.IChapter) as ObjectBase;
                if (check != null)
                    throw new Exception("Объект с данным идентификатором присутствует в базе данных");
                if (newDBObj == null)
                    throw new Exception("Не найден объект для отмены удаления");
                try
                {
                    // A fresh instance receives the fields of the deleted copy, with Deleted
                    // cleared, a positive id, and ChangedTime set back to its CreationTime.
                    ObjectBase newDBObj2 = (ObjectBase)newDBObj.GetType().NewInstance();
                    newDBObj2.ChapterId = newDBObj.ChapterId;
                    newDBObj2.CopyDataFields(newDBObj, CopyFieldsMode.None);
                    newDBObj2.Deleted = false;
                    newDBObj2.Id = Math.Abs(newDBObj2.Id);
                    newDBObj2.ChangedTime = newDBObj.CreationTime;
                    // oldType Deleted makes SaveNewCheckedObject read properties, links and child
                    // rows from Connection1 and write them to the main connection. check true
                    // makes the id positive with UserId 0 unless the options ask for Edit.
                    SaveNewCheckedObject(newDBObj2, newDBObj.Id, createOptions, true, false, ObjectType.Normal, ObjectType.Deleted, 0);
                    // The recycle copy is removed from Connection1 only after the restored record
                    // is written. Existence checks are on and rights checks off for this delete.
                    DeleteObjectInternal((DBObject)newDBObj, false, false, true, ObjectType.Deleted);
                    return newDBObj2;
                }
                catch
                {
                    throw;
                }
            }
            else
            {
                BaseLink newDBObj3 = dbobj as BaseLink;
                if (newDBObj3 != null)
                {
                    // A link is cloned, given a positive id and marked live. The public SaveLink
                    // then writes it to the main connection because Deleted is now false, and the
                    // same id is deleted on the recycle side.
                    BaseLink newDBObj4 = newDBObj3.Clone(false, false) as BaseLink;
                    newDBObj4.Id = Math.Abs(newDBObj4.Id);
                    newDBObj4.Deleted = false;
                    SaveLink(newDBObj4);
                    DeleteObjectInternal((DBObject)newDBObj4, false, false, true, ObjectType.Deleted);
                    return newDBObj4;
                }
                else
                    return null;
            }
        }
        /// <summary>
        /// Сохранить строку
        /// </summary>
        /// <param name="row">Строка</param>
        /// <returns>Результат сохранения True - выполнено, False - объект не сохранен</returns>
        public override bool SaveRow(ObjectBase row)
        {
            // Public saves always run the full rules on the main connection, with the row's
            // current id as the old id. They never count as newly created objects, so document
            // numbers and counters are only filled in where the field is still empty.
            return SaveRow(row, true, Connection, row.Id, false);
        }

        private void SetBarCode(DBObject obj, bool isNew)
        {
            // The barcode service is taken from the connector of the shared DataSchema instance,
            // not from this connector's Services. When no such service is registered, nothing
            // happens.
            var service = (DataSchema.Instance.Connector as LocalConnector).Services.GetService<Calculation.Database.Interfaces.IBarCodeNumberService>();
            if (service != null)
            {
                service.SaveBarCode(obj, isNew, true);
            }
        }
     
        private void SetDefaultCounterValues(Row row, bool isNew)
        {
            // A property counts as a counter when its DefaultValue or its ScriptString starts with
            // "$#". When both do, the script wins. A value is generated only when the field is
            // empty or the row is new.
            foreach (PropertyTemplate pt in row.PropertiesTemplates)
            {
                if (pt != null)
                {
                    string sc = "";
                    if (pt.DefaultValue.StartsWith("$#"))
                        sc = pt.DefaultValue;
                    if (pt.ScriptString != null && pt.ScriptString.StartsWith("$#"))
                        sc = pt.ScriptString;
                    if (sc != "")
                    {
                        string value = Convert.ToString(row[pt.Name]);
                        if (((value == null) || (value == String.Empty)) | (isNew))
                        {
                            // The "$#" marker and a trailing "sh.Result = res;" line are stripped
                            // before the generator runs the rest. For example, "$#a+1" followed by
                            // that line leaves "a+1".
                            string script = sc.Replace("$#", "");
                            script = script.Replace(Environment.NewLine + "sh.Result = res;", "");
                            var counter = (DataSchema.Instance.Connector as LocalConnector).Services.GetService<Calculation.Database.Interfaces.ICounterGenerator>();
                            var gvalue = counter.GenerateCounter(script, pt.Name, "DefaultPropValue", row, global::Service.IxsafenDateTime.CurrentTime);
                            // The generated value is converted through the property template
                            // before it is stored in the row.
                            row[pt.Name] = pt.GetValue(gvalue.Value, false);
                        }
                    }
                }
            }
        }

        private void SetDocumentNumber(ObjectBase row, bool isNew)
        {
            // Only rows of chapters with the UseCounter flag get a number, and only when the row's
            // DocNumber value is not null. It is then filled when the value is empty or the row
            // counts as new.
            if (row is Row && FlagsHelper.FlagExist((row as Row).ChapterElement.ChapterElementFlags, ChapterElementFlagsEnum.UseCounter))
            {
                Row rowReal = row as Row;
                if ((rowReal["DocNumber"] != null))
                {
                    string value = Convert.ToString(rowReal["DocNumber"]);
                    if (((value == null) || (value == String.Empty)) | (isNew))
                    {
                        PropertyTemplate pt = rowReal.GetPropertyTemplate("DocNumber");
                        // The DocNumber script is converted to its editor form and passed with the
                        // row to GenerateDocumentNumber. The result is recorded as a change of
                        // DocNumber from the old value to the new one.
                        string script = Calculation.Controls.Converters.ScriptUI.ToEditor(pt.ScriptString);
                        var counter = (DataSchema.Instance.Connector as LocalConnector).Services.GetService<Calculation.Database.Interfaces.ICounterGenerator>();
                        string newValue =counter.GenerateDocumentNumber(script, rowReal);
                        rowReal["DocNumber"] = newValue;
                        ((Calculation.Interfaces.IDBObject)rowReal).SetChangeObject("DocNumber", value, newValue);
                    }
                }
            }
        }

        private string BeforeSaveRow(ObjectBase row, bool check, DbConnection connection, int oldId, bool newObject, List<DbParameter> parameters, out bool isNew)
        {
            BeforeQuery();
            // Chapters are never saved as working copies: a negative id or a set UserId is
            // refused.
            if ((row is BaseChapter) && ((row.Id < 0 || row.UserId != 0)))
                throw new Exception("BaseChapter нельзя брать на редактирование SaveRow");
            if (row.CaptionMode)
                throw new Exception("Запрещено сохранение объекта только для чтения");
            if (row.Connector == null)
                row.Connector = this;
            // AutoLoad is switched off here. AfterSaveRow sets it back to the value SaveRow
            // captured before this call, which in batch mode happens only when EndBatchSave runs.
            bool saveAutoLoad = row.AutoLoad;
            row.AutoLoad = false;
            bool checkExistance = true;
            if (row is Row && !(row as Row).ChapterElement.OptimizationOptions.CheckExistance)
                checkExistance = false;
            string newCommand;
            // GetObjectType maps the connection to the object type used when reading the stored
            // row.
            ObjectType oType = GetObjectType(connection);
            ObjectBase dbObjOld = null;
            if (checkExistance)
            {
                // The stored row is read by oldId, which can differ from row.Id, so every rule
                // below compares against the row as it sits under its old id.
                dbObjOld = LoadObjectInternalId(oldId, typeof(ObjectBase), false, check, oType, row.Chapter) as ObjectBase;
                if (dbObjOld != null)
                    dbObjOld.Connector = this;
            }           

            string tableName = "Objects"; 
            // Without a stored row, a checked save fails. An unchecked save goes on and is treated
            // as new.
            if (dbObjOld == null & checkExistance)
            {
                if (check)
                    throw new Exception("Объект с данным идентификатором не существует");
            }
            else
            {
                if (checkExistance)
                {
                    // For a stored row, a checked save needs edit permission (chapters excepted)
                    // and an unlocked row. A DontEdit row must also be a negative-id copy with a
                    // user, held by the same user as the stored one. The type id must match even
                    // without checks.
                    if (check && !dbObjOld.Permission.Edit && !(dbObjOld is BaseChapter))
                        throw new AccessDeniedException(dbObjOld, AccessDeniedType.Edit, "Настройка разрешений запрещает редактирование");
                    if (check && dbObjOld.Locked != 0)
                        throw new Exception("Попытка сохранить заблокированый объект");
                    if (check && (row.Id > 0 || row.UserId == 0) && row.EditMode == EditMode.DontEdit)
                        throw new Exception("Попытка сохранить объект не взятый на изменение");
                    if (check && (dbObjOld.UserId != row.UserId) && row.EditMode == EditMode.DontEdit)
                        throw new Exception("Попытка сохранить объект взятый на изменение другим пользователем");
                    if (!((dbObjOld as Calculation.Interfaces.IType).TypeId == (row as Calculation.Interfaces.IType).TypeId))
                        throw new Exception("Попытка обновить объект объектом другого типа " + row.Caption);
                }
                else
                {
                    // With existence checks off, only the chapter's edit permission is checked.
                    if (check && !row.Chapter.Permission.Edit)
                        throw new AccessDeniedException(row, AccessDeniedType.Edit, "Настройка разрешений запрещает редактирование");
                }
            }

            // isNew follows the lookup, or row.IsNew when existence checks are off and no lookup
            // ran.
            isNew = (dbObjOld == null);
            if (!checkExistance)
                isNew = row.IsNew;
            ICustomTableChapter customTable = null;
            if (row.Chapter != null)
                customTable = row.Chapter.IChapter as ICustomTableChapter;
            bool isCustom = customTable != null && customTable.IsCustom;

            int olddbid = row.Id;
            // A row that is not deleted must have ObjectId equal to VersionId. An id of 0 is
            // refused, an empty ObjectId gets a new Guid, and a row can neither replace itself nor
            // be its own parent.
            if (row.ObjectId != row.VersionId && !row.Deleted)
            {                
                throw new Exception("Идентификатор объекта не совпадает с идентификатором версии");
            }
            if (olddbid == 0)
            {
                throw new Exception("Не задан идентификатор");
            }
            if (row.ObjectId == Guid.Empty)
                row.ObjectId = Guid.NewGuid();
            Guid objectId = row.ObjectId;


            if (row.ProductId == Guid.Empty)
                throw new Exception("Не задан идентификатор объекта");
            if (row.ObjectId == row.ReplacedId)
                throw new Exception("Невозможно заместить объект этим же объектом");
            if (row.ObjectId == row.ParentId)
                throw new Exception("Невозможно сделать объект своим  родителем");
            // Numbers, counters and barcodes are generated only for writes to the main connection
            // outside data moves. They count as new only when the row was not stored and the
            // caller marks it as a new object.
            if(connection == Connection && !moveData)
            {
                SetDocumentNumber(row, isNew && newObject);
                if (row is Row)
                    SetDefaultCounterValues(row as Row, isNew && newObject);                
                SetBarCode(row, isNew && newObject); 
            }
            // The serialized object data becomes DBNull when it is missing or an empty byte array,
            // so an empty array is never written. The permission blob below follows the same rule.
            object formData = DBNull.Value;
            if (row is Calculation.Interfaces.IObject)
                formData = (row as Calculation.Interfaces.IObject).GetObject();
            if (formData == null || formData == DBNull.Value || ((byte[])formData).Length == 0)
                formData = DBNull.Value;

            // The row's own permissions are written only when the stored permissions allow editing
            // permissions; otherwise the stored blob is written back. A row with no stored record
            // always uses its own.
            object permission = null;
            if (dbObjOld != null)
            {
                if (dbObjOld.Permission.EditPermissions)
                    permission = row.Permissions.GetObject();
                else
                    permission = dbObjOld.Permissions.GetObject();
            }
            else
            {
                permission = row.Permissions.GetObject();
            }
            if (permission == null || permission == DBNull.Value || ((byte[])permission).Length == 0)
                permission = DBNull.Value;
            // With checks on, UserId, PrevId and NextId are taken from the stored row, so an
            // ordinary save cannot change who holds the row or its place in the version chain.
            ObjectBase checkRowForId = row;
            if (check && dbObjOld != null) checkRowForId = dbObjOld;
            int userId = checkRowForId.UserId;
            string rName = "@";
            ObjectLoadFields loadfields = LC.GetObjectLoadFields(customTable);
            int id = Math.Abs(olddbid);
            // For a stored row, only fields whose value differs get a parameter, and
            // LC.GetSaveRowStatement receives that list; object data and permissions are always
            // sent. Id is added only for a new row or when row.Id differs from the stored id.
            if(dbObjOld == null || dbObjOld.Id != olddbid)
            parameters.Add(CreateParam(DbType.Int32, rName + "Id" + id.ToString(), olddbid));
            if (loadfields.MainProductId && (dbObjOld == null || dbObjOld.MainProductId != row.MainProductId))
                parameters.Add(CreateParam(DbType.Guid, rName + "MainProductId" + id.ToString(), row.MainProductId));
            if (loadfields.ObjectId && (dbObjOld == null || dbObjOld.ObjectId != objectId))
                parameters.Add(CreateParam(DbType.Guid, rName + "ObjectId" + id.ToString(), objectId));
            if (loadfields.ProductId && (dbObjOld == null || dbObjOld.ProductId != row.ProductId))
                parameters.Add(CreateParam(DbType.Guid, rName + "ProductId" + id.ToString(), row.ProductId));
            if (loadfields.VersionId && (dbObjOld == null || dbObjOld.VersionId != row.VersionId))
                parameters.Add(CreateParam(DbType.Guid, rName + "VersionId" + id.ToString(), row.VersionId));
            if (loadfields.TypeId && (dbObjOld == null || !((dbObjOld as Calculation.Interfaces.IType).TypeId == (row as Calculation.Interfaces.IType).TypeId)))
                parameters.Add(CreateParam(DbType.Int32, rName + "TypeId" + id.ToString(), (row as Calculation.Interfaces.IType).TypeId));
            if (loadfields.ObjectData)
                parameters.Add(CreateParam(DbType.Binary, rName + "ObjectData" + id.ToString(), formData));
            if (loadfields.ParentObjId && (dbObjOld == null || !(dbObjOld.ParentObjId == row.ParentObjId)))
                parameters.Add(CreateParam(DbType.Int32, rName + "ParentObjId" + id.ToString(), row.ParentObjId));
            if (loadfields.ChapterId && (dbObjOld == null || dbObjOld.ChapterId != row.ChapterId))
                parameters.Add(CreateParam(DbType.Guid, rName + "ChapterId" + id.ToString(), row.ChapterId));
            if (loadfields.ParentId && (dbObjOld == null || dbObjOld.ParentId != row.ParentId))
                parameters.Add(CreateParam(DbType.Guid, rName + "ParentId" + id.ToString(), row.ParentId));
            if (loadfields.ObjectFlags && (dbObjOld == null || !(dbObjOld.ObjectFlags == row.ObjectFlags)))
                parameters.Add(CreateParam(DbType.Int32, rName + "ObjectFlags" + id.ToString(), row.ObjectFlags));
            if (loadfields.PartId && (dbObjOld == null || !(dbObjOld.PartId == row.PartId)))
                parameters.Add(CreateParam(DbType.Int32, rName + "PartId" + id.ToString(), row.PartId));
            if (loadfields.OwnerId && (dbObjOld == null || !(dbObjOld.OwnerId == row.OwnerId)))
                parameters.Add(CreateParam(DbType.Int32, rName + "OwnerId" + id.ToString(), row.OwnerId));
            if (loadfields.UserId && (dbObjOld == null || !(dbObjOld.UserId == userId)))
                parameters.Add(CreateParam(DbType.Int32, rName + "UserId" + id.ToString(), userId));
            // Times earlier than IxsafenDateTime.MinDataBaseValue, such as DateTime.MinValue on an
            // unset field, are raised to that minimum before they are compared and written.
            DateTime creationTime = row.CreationTime > IxsafenDateTime.MinDataBaseValue ? row.CreationTime : IxsafenDateTime.MinDataBaseValue;
            if (loadfields.CreationTime && (dbObjOld == null || dbObjOld.CreationTime != creationTime))
                parameters.Add(CreateParam(DbType.DateTime, rName + "CreationTime" + id.ToString(), creationTime));
            DateTime changedTime = row.ChangedTime > IxsafenDateTime.MinDataBaseValue ? row.ChangedTime : IxsafenDateTime.MinDataBaseValue;
            if (loadfields.ChangedTime && (dbObjOld == null || dbObjOld.ChangedTime != changedTime))
                parameters.Add(CreateParam(DbType.DateTime, rName + "ChangedTime" + id.ToString(), changedTime));
            if (loadfields.PrevId && (dbObjOld == null || dbObjOld.PrevId != row.PrevId))
                parameters.Add(CreateParam(DbType.Guid, rName + "PrevId" + id.ToString(), checkRowForId.PrevId));
            if (loadfields.NextId && (dbObjOld == null || dbObjOld.NextId != row.NextId))
                parameters.Add(CreateParam(DbType.Guid, rName + "NextId" + id.ToString(), checkRowForId.NextId));
            if (loadfields.Version && (dbObjOld == null || !(dbObjOld.Version == row.Version)))
                parameters.Add(CreateParam(DbType.Int32, rName + "Version" + id.ToString(), (int)row.Version));
            if (loadfields.Permission)
                parameters.Add(CreateParam(DbType.Binary, rName + "Permission" + id.ToString(), permission));
            // The Locked value is written through the parameter named Deleted1.
            if (loadfields.Deleted1 && (dbObjOld == null || !(dbObjOld.Locked == row.Locked)))
                parameters.Add(CreateParam(DbType.Int32, rName + "Deleted1" + id.ToString(), row.Locked));
            if (loadfields.ReplacedId && (dbObjOld == null || dbObjOld.ReplacedId != row.ReplacedId))
                parameters.Add(CreateParam(DbType.Guid, rName + "ReplacedId" + id.ToString(), row.ReplacedId));
            if (loadfields.ParentLinkId && (dbObjOld == null || !(dbObjOld.ParentLinkId == row.ParentLinkId)))
                parameters.Add(CreateParam(DbType.Int32, rName + "ParentLinkId" + id.ToString(), row.ParentLinkId));
            if (loadfields.DocumentID && (dbObjOld == null || dbObjOld.DocumentID != row.DocumentID))
                parameters.Add(CreateParam(DbType.Guid, rName + "DocumentID" + id.ToString(), row.DocumentID));
            if (loadfields.DocumentType && (dbObjOld == null || dbObjOld.DocumentType != row.DocumentType))
                parameters.Add(CreateParam(DbType.Guid, rName + "DocumentType" + id.ToString(), row.DocumentType));

            // OldId is always added and carries the id under which the stored row is found.
            parameters.Add(CreateParam(DbType.Int32, rName + "OldId" + id.ToString(), oldId));
            newCommand = LC.GetSaveRowStatement(row, isNew, parameters);
            return newCommand;            
        }


        /// <summary>
        /// Runs the follow-up steps of a save after its statement has executed, either straight
        /// from SaveRow or for each queued row from EndBatchSave.
        /// </summary>
        private void AfterSaveRow(ObjectBase row, bool check, DbConnection connection, bool isNew, bool autoLoad)
        {
            // Objects that save extra data themselves do so only as working copies or in Edit
            // mode, and their errors propagate.
            if (row is IUserSaveLoad && (row.Id < 0 || row.EditMode == EditMode.Edit))
            {
                try
                {
                    (row as IUserSaveLoad).DBSave(this);
                }
                catch
                {
                    throw;
                }
            }
            // Only saves whose connection maps to ObjectType.Normal are journaled. Rows new to the
            // table pass no change list; stored ones pass row.Changes.
            ObjectType oType = GetObjectType(connection);
            if (oType == ObjectType.Normal)
                if (!moveData && !(row is RegistrRow))
                {
                    historyService.AddToHistory(row.ObjectId, "Сохранение объекта", "SaveRow", isNew ? null : row.Changes);
                }
            try
            {
                // For checked saves of ordinary rows in chapters with HistoryMode
                // UseNameInRegisterDelete, a history copy is also written. An error there is only
                // logged, so the save itself still succeeds.
                if (oType == ObjectType.Normal & check)
                    if (!moveData && !(row is RegistrRow) && row is Row)
                    {
                        ChapterElement chapter = (row.Chapter.IChapter as ChapterElement);
                        bool cr = Calculation.Controls.Setting.ServerOptions.Instance.CreateHistory;
                        if (chapter != null && chapter.Options.HistoryMode == HistoryMode.UseNameInRegisterDelete)
                        {
                            ObjectBase obj = row;                            
                            SaveToHistory(obj, new ObjectCreateOptions(false, false, false), null, false);
                        }
                    }
            }
            catch (Exception ex)
            {
                LogManager.Add(ex.Message,false);
            }

            // Every saved Row is reported to the DataCollectorManager.
            if (row is Row)
            {
                DataCollectorManager dm = GetService<DataCollectorManager>();
                dm.AddRowToData(row as Row, false);
            }
            if (row != null)
            {
                // For chapters with Cache on, the cached entry is dropped and the saved row is
                // added back in its place.
                if (row.Chapter is Chapter && (row.Chapter as Chapter).ChapterElement.Cache)
                {
                    DBCache.DeleteObject(row);
                    DBCache.AddObjectToObjects(row);
                }
            }
            // Restores the AutoLoad value that was captured before BeforeSaveRow switched it off.
            row.AutoLoad = autoLoad;
        }

        /// <summary>
        /// Builds the save through BeforeSaveRow, then either executes it at once with
        /// AfterSaveRow, or queues it for EndBatchSave while the batch service has data for this
        /// table type. It always returns true; failures surface only as exceptions.
        /// </summary>
        private bool SaveRow(ObjectBase row, bool check, DbConnection connection, int oldId, bool newObject)
        {
            BeforeQuery();

            // Custom-table chapters are batched under their chapter type, all others under the
            // empty type.
            ICustomTableChapter customTable = row.Chapter != null? row.Chapter.IChapter as ICustomTableChapter : null;
            string TableType = "";
            if (customTable != null && customTable.IsCustom)
            {
                TableType = row.Chapter.IChapter.Type;
            }

            ObjectType oType = GetObjectType(connection);

            // These rules repeat the start of BeforeSaveRow and throw before any batch data is
            // touched.
            if ((row is BaseChapter) && ((row.Id < 0 || row.UserId != 0)))
                throw new Exception("BaseChapter нельзя брать на редактирование SaveRow");
            if (row.CaptionMode)
                throw new Exception("Запрещено сохранение объекта только для чтения");
            if (row.Connector == null)
                row.Connector = this;
            bool saveAutoLoad = row.AutoLoad;
            try
            {
                bool isNew = false;
                List<DbParameter> parameters = new List<DbParameter>();
                string newCommand = BeforeSaveRow(row, check, connection, oldId, newObject, parameters, out isNew);
                var databatch = batchSaveService.GetData(TableType);
                // Only saves whose connection maps to ObjectType.Normal are queued; all others run
                // at once.
                if (oType == ObjectType.Normal && databatch != null)
                {
                    // Rows go into the last queued block. A row whose absolute id is already in
                    // that block is skipped, so a second save of the same row in one batch adds
                    // neither its statement nor its AfterSaveRow.
                    var item = databatch.GetLast();
                    int id = Math.Abs(row.Id);
                    if (!item.SaveRowDatas.ContainsKey(id))
                    {
                        // A block takes up to 2000 parameters. When the new row would pass that, a
                        // fresh block is chained through Next. For example, 1990 queued plus 15
                        // new makes 2005, so the row starts a new block, while 1990 plus 10 stays
                        // in the current one.
                        if (item.Parameters.Count + parameters.Count > 2000)
                        {
                            CalculationServer.Services.SaveRowsData newItem = new CalculationServer.Services.SaveRowsData();
                            item.Next = newItem;
                            item = newItem;
                        }
                        item.Parameters.AddRange(parameters);
                        item.Commands.Add(newCommand);
                        var push = new CalculationServer.Services.SaveRowData();
                        push.AutoLoad = saveAutoLoad;
                        push.Check = check;
                        push.IsNew = isNew;
                        push.Object = row;
                        item.SaveRowDatas.Add(id, push);
                    }
                }
                else
                {
                    // Without a batch, the statement runs at once on the given connection and the
                    // follow-up steps run right after it.
                    DbCommand command = LC.CreateCommand(newCommand, connection);
                    command.Parameters.AddRange(parameters.ToArray());
                    command.ExecuteNonQuery1();
                    AfterSaveRow(row, check, connection, isNew, saveAutoLoad);
                }
            }
            finally
            {
            }
            return true;
        }

        /// <summary>
        /// Runs one queued block as a single command, with the statements joined by newlines and
        /// all parameters together. Then AfterSaveRow runs for each queued row, and the method
        /// recurses into the next block. Everything runs on the main Connection, which matches the
        /// Normal-only queueing in SaveRow.
        /// </summary>
        internal void EndBatchSave(CalculationServer.Services.SaveRowsData data)
        {
            string newCommand = string.Join(Environment.NewLine, data.Commands);
            DbCommand command = LC.CreateCommand(newCommand, Connection);
            command.Parameters.AddRange(data.Parameters.ToArray());
            command.ExecuteNonQuery1();
            foreach (CalculationServer.Services.SaveRowData item in data.SaveRowDatas.Values)
            {
                AfterSaveRow(item.Object, item.Check, Connection, item.IsNew, item.AutoLoad);
            }
            if (data.Next != null)
            {
                EndBatchSave(data.Next);
            }
        }

        /// <summary>
        /// A single-step form of SaveRow with the same rules and parameter scheme as BeforeSaveRow.
        /// It executes at once, swallows errors from the object's own DBSave, writes the property
        /// table itself when the parameter list is empty, and only drops the cache entry.
        /// </summary>
        private bool SaveRowOld(ObjectBase row, bool check, DbConnection connection, int oldId, bool newObject)
        {
            BeforeQuery();
            if ((row is BaseChapter) && ((row.Id < 0 || row.UserId != 0)))
                throw new Exception("BaseChapter нельзя брать на редактирование SaveRow");
            if (row.CaptionMode)
                throw new Exception("Запрещено сохранение объекта только для чтения");
            if (row.Connector == null)
                row.Connector = this;
            bool saveAutoLoad = row.AutoLoad;
            try
            {
                row.AutoLoad = false;
                bool checkExistance = true;
                if (row is Row && !(row as Row).ChapterElement.OptimizationOptions.CheckExistance)
                    checkExistance = false;
                string newCommand;
                ObjectType oType = GetObjectType(connection);
                ObjectBase dbObjOld = null;
                if (checkExistance)
                {
                    // The stored row is read by oldId through the database that the connection
                    // maps to, as in BeforeSaveRow.
                    dbObjOld = LoadObjectInternalId(oldId, typeof(ObjectBase), false, check, oType, row.Chapter) as ObjectBase;
                    if (dbObjOld != null)
                        dbObjOld.Connector = this;
                }
                
                string tableName = "Objects";
                if (dbObjOld == null & checkExistance)
                {
                    if (check)
                        throw new Exception("Объект с данным идентификатором не существует");
                }
                else
                {
                    if (checkExistance)
                    {
                        if (check && !dbObjOld.Permission.Edit && !(dbObjOld is BaseChapter))
                            throw new AccessDeniedException(dbObjOld, AccessDeniedType.Edit, "Настройка разрешений запрещает редактирование");
                        if (check && dbObjOld.Locked != 0)
                            throw new Exception("Попытка сохранить заблокированый объект");
                        if (check && (row.Id > 0 || row.UserId == 0) && row.EditMode == EditMode.DontEdit)
                            throw new Exception("Попытка сохранить объект не взятый на изменение");
                        if (check && (dbObjOld.UserId != row.UserId) && row.EditMode == EditMode.DontEdit)
                            throw new Exception("Попытка сохранить объект взятый на изменение другим пользователем");
                        if (!((dbObjOld as Calculation.Interfaces.IType).TypeId == (row as Calculation.Interfaces.IType).TypeId))
                            throw new Exception("Попытка обновить объект объектом другого типа " + row.Caption);
                    }
                    else
                    {
                        if (check && !row.Chapter.Permission.Edit)
                            throw new AccessDeniedException(row, AccessDeniedType.Edit, "Настройка разрешений запрещает редактирование");
                    }
                }

                List<DbParameter> parameters = new List<DbParameter>();
                bool isNew = (dbObjOld == null);
                if (!checkExistance)
                    isNew = row.IsNew;

                ICustomTableChapter customTable = null;
                if (row.Chapter != null)
                    customTable = row.Chapter.IChapter as ICustomTableChapter;
                bool isCustom = customTable != null && customTable.IsCustom;

                int olddbid = row.Id;
                if (row.ObjectId != row.VersionId && !row.Deleted)
                {                    
                    throw new Exception("Идентификатор объекта не совпадает с идентификатором версии");
                }
                if (olddbid == 0)
                {                    
                    throw new Exception("Не задан идентификатор");
                }
                if (row.ObjectId == Guid.Empty)
                    row.ObjectId = Guid.NewGuid();
                Guid objectId = row.ObjectId;
                

                if (row.ProductId == Guid.Empty)
                    throw new Exception("Не задан идентификатор объекта");
                if (row.ObjectId == row.ReplacedId)
                    throw new Exception("Невозможно заместить объект этим же объектом");
                if (row.ObjectId == row.ParentId)
                    throw new Exception("Невозможно сделать объект своим  родителем");
                if (connection == Connection && !moveData)
                {
                    SetDocumentNumber(row, isNew && newObject);
                    if (row is Row)
                        SetDefaultCounterValues(row as Row, isNew && newObject);
                    SetBarCode(row, isNew && newObject);
                }
                object formData = DBNull.Value;
                if (row is Calculation.Interfaces.IObject)
                    formData = (row as Calculation.Interfaces.IObject).GetObject();
                if (formData == null || formData == DBNull.Value || ((byte[])formData).Length == 0)
                    formData = DBNull.Value;

                object permission = null;
                if (dbObjOld != null)
                {
                    if (dbObjOld.Permission.EditPermissions)
                        permission = row.Permissions.GetObject();
                    else
                        permission = dbObjOld.Permissions.GetObject();
                }
                else
                {
                    permission = row.Permissions.GetObject();
                }
                if (permission == null || permission == DBNull.Value || ((byte[])permission).Length == 0)
                    permission = DBNull.Value;
                ObjectBase checkRowForId = row;
                if (check && dbObjOld != null) checkRowForId = dbObjOld;
                int userId = checkRowForId.UserId;
                string rName = "@";
                ObjectLoadFields loadfields = LC.GetObjectLoadFields(customTable);
                int id = Math.Abs(olddbid);

                if (dbObjOld == null || dbObjOld.Id != olddbid)
                    parameters.Add(CreateParam(DbType.Int32, rName + "Id" + id.ToString(), olddbid));
                if (loadfields.MainProductId && (dbObjOld == null || dbObjOld.MainProductId != row.MainProductId))
                    parameters.Add(CreateParam(DbType.Guid, rName + "MainProductId" + id.ToString(), row.MainProductId));
                if (loadfields.ObjectId && (dbObjOld == null || dbObjOld.ObjectId != objectId))
                    parameters.Add(CreateParam(DbType.Guid, rName + "ObjectId" + id.ToString(), objectId));
                if (loadfields.ProductId && (dbObjOld == null || dbObjOld.ProductId != row.ProductId))
                    parameters.Add(CreateParam(DbType.Guid, rName + "ProductId" + id.ToString(), row.ProductId));
                if (loadfields.VersionId && (dbObjOld == null || dbObjOld.VersionId != row.VersionId))
                    parameters.Add(CreateParam(DbType.Guid, rName + "VersionId" + id.ToString(), row.VersionId));
                if (loadfields.TypeId && (dbObjOld == null || !((dbObjOld as Calculation.Interfaces.IType).TypeId == (row as Calculation.Interfaces.IType).TypeId)))
                    parameters.Add(CreateParam(DbType.Int32, rName + "TypeId" + id.ToString(), (row as Calculation.Interfaces.IType).TypeId));
                if (loadfields.ObjectData)
                    parameters.Add(CreateParam(DbType.Binary, rName + "ObjectData" + id.ToString(), formData));
                if (loadfields.ParentObjId && (dbObjOld == null || !(dbObjOld.ParentObjId == row.ParentObjId)))
                    parameters.Add(CreateParam(DbType.Int32, rName + "ParentObjId" + id.ToString(), row.ParentObjId));
                if (loadfields.ChapterId && (dbObjOld == null || dbObjOld.ChapterId != row.ChapterId))
                    parameters.Add(CreateParam(DbType.Guid, rName + "ChapterId" + id.ToString(), row.ChapterId));
                if (loadfields.ParentId && (dbObjOld == null || dbObjOld.ParentId != row.ParentId))
                    parameters.Add(CreateParam(DbType.Guid, rName + "ParentId" + id.ToString(), row.ParentId));
                if (loadfields.ObjectFlags && (dbObjOld == null || !(dbObjOld.ObjectFlags == row.ObjectFlags)))
                    parameters.Add(CreateParam(DbType.Int32, rName + "ObjectFlags" + id.ToString(), row.ObjectFlags));                
                if (loadfields.PartId && (dbObjOld == null || !(dbObjOld.PartId == row.PartId)))
                    parameters.Add(CreateParam(DbType.Int32, rName + "PartId" + id.ToString(), row.PartId));                
                if (loadfields.OwnerId && (dbObjOld == null || !(dbObjOld.OwnerId == row.OwnerId)))
                    parameters.Add(CreateParam(DbType.Int32, rName + "OwnerId" + id.ToString(), row.OwnerId));
                if (loadfields.UserId && (dbObjOld == null || !(dbObjOld.UserId == userId)))
                    parameters.Add(CreateParam(DbType.Int32, rName + "UserId" + id.ToString(), userId));
                DateTime creationTime = row.CreationTime > IxsafenDateTime.MinDataBaseValue ? row.CreationTime : IxsafenDateTime.MinDataBaseValue;
                if (loadfields.CreationTime && (dbObjOld == null || dbObjOld.CreationTime != creationTime))
                    parameters.Add(CreateParam(DbType.DateTime, rName + "CreationTime" + id.ToString(), creationTime));
                DateTime changedTime = row.ChangedTime > IxsafenDateTime.MinDataBaseValue ? row.ChangedTime : IxsafenDateTime.MinDataBaseValue;
                if (loadfields.ChangedTime && (dbObjOld == null || dbObjOld.ChangedTime != changedTime))
                    parameters.Add(CreateParam(DbType.DateTime, rName + "ChangedTime" + id.ToString(), changedTime));
                if (loadfields.PrevId && (dbObjOld == null || dbObjOld.PrevId != row.PrevId))
                    parameters.Add(CreateParam(DbType.Guid, rName + "PrevId" + id.ToString(), checkRowForId.PrevId));
                if (loadfields.NextId && (dbObjOld == null || dbObjOld.NextId != row.NextId))
                    parameters.Add(CreateParam(DbType.Guid, rName + "NextId" + id.ToString(), checkRowForId.NextId));
                if (loadfields.Version && (dbObjOld == null || !(dbObjOld.Version == row.Version)))
                    parameters.Add(CreateParam(DbType.Int32, rName + "Version" + id.ToString(), (int)row.Version));
                if (loadfields.Permission)
                    parameters.Add(CreateParam(DbType.Binary, rName + "Permission" + id.ToString(), permission));
                if (loadfields.Deleted1 && (dbObjOld == null || !(dbObjOld.Locked == row.Locked)))
                    parameters.Add(CreateParam(DbType.Int32, rName + "Deleted1" + id.ToString(), row.Locked));
                if (loadfields.ReplacedId && (dbObjOld == null || dbObjOld.ReplacedId != row.ReplacedId))
                    parameters.Add(CreateParam(DbType.Guid, rName + "ReplacedId" + id.ToString(), row.ReplacedId));
                if (loadfields.ParentLinkId && (dbObjOld == null || !(dbObjOld.ParentLinkId == row.ParentLinkId)))
                    parameters.Add(CreateParam(DbType.Int32, rName + "ParentLinkId" + id.ToString(), row.ParentLinkId));
                if (loadfields.DocumentID && (dbObjOld == null || dbObjOld.DocumentID != row.DocumentID))
                    parameters.Add(CreateParam(DbType.Guid, rName + "DocumentID" + id.ToString(), row.DocumentID));
                if (loadfields.DocumentType && (dbObjOld == null || dbObjOld.DocumentType != row.DocumentType))
                    parameters.Add(CreateParam(DbType.Guid, rName + "DocumentType" + id.ToString(), row.DocumentType));

                newCommand = LC.GetSaveRowStatement(row, isNew, parameters);
                DbCommand command = LC.CreateCommand(newCommand, connection);
                command.Parameters.AddRange(parameters.ToArray());
                // Here OldId is added to the command after the statement text was built from the
                // list, so the statement builder never sees it.
                command.Parameters.Add(CreateParam(DbType.Int32, rName + "OldId" + id.ToString(), oldId));
                command.ExecuteNonQuery1();
                if (row is IUserSaveLoad && (row.Id < 0 || row.EditMode == EditMode.Edit))
                {
                    try
                    {
                        (row as IUserSaveLoad).DBSave(this);
                    }
                    catch
                    {

                    }
                }
                if (row is IElementWithProperties && parameters.Count == 0 && !isCustom)
                {
                    try
                    {
                        SaveProperties((IElementWithProperties)row, connection);
                    }
                    catch (Exception)
                    {
                    }
                }
                if (oType == ObjectType.Normal)
                    if (!moveData && !(dbObjOld is RegistrRow))
                    {
                        historyService.AddToHistory(row.ObjectId, "Сохранение объекта", "SaveRow", isNew ? null : row.Changes);
                    }
                try
                {
                    if (oType == ObjectType.Normal & check)
                        if (!moveData && !(row is RegistrRow) && row is Row)
                        {
                            ChapterElement chapter = (row.Chapter.IChapter as ChapterElement);
                            bool cr = Calculation.Controls.Setting.ServerOptions.Instance.CreateHistory;
                            if (chapter != null && chapter.Options.HistoryMode == HistoryMode.UseNameInRegisterDelete)
                            {
                                ObjectBase obj = row;                                
                                SaveToHistory(obj, new ObjectCreateOptions(false, false, false), null, false);
                            }
                        }
                }
                catch (Exception ex)
                {
                    LogManager.Add(ex.Message,false);                    
                }

                if (row is Row)
                {
                    DataCollectorManager dm = GetService<DataCollectorManager>();
                    dm.AddRowToData(row as Row, false);
                }
                if (row != null)
                {
                    if (row.Chapter is Chapter && (row.Chapter as Chapter).ChapterElement.Cache)
                    {
                        DBCache.DeleteObject(row);                        
                    }
                }
            }
            finally
            {
                // The finally block restores AutoLoad even when the save throws.
                row.AutoLoad = saveAutoLoad;
            }

            return true;            
        }

        /// <summary>
        /// The id table is chosen per object by DatabaseHelper. The value returned is positive, and
        /// callers negate it for working copies.
        /// </summary>
        private int NewId(DBObject obj, ObjectType objType = ObjectType.Normal)
        {
            string tableName = DatabaseHelper.GetIdTableName(obj);
            return NewId(tableName, objType);
        }

        /// <summary>
        /// Per-table id counters shared by all connectors in the process, one for the main database
        /// and one for the recycle database. Once seeded from the stored ids they are only
        /// incremented in memory, so rows inserted by another process are not seen.
        /// </summary>
        static System.Collections.Concurrent.ConcurrentDictionary<string, int> idsNormal = new System.Collections.Concurrent.ConcurrentDictionary<string, int>();
        static System.Collections.Concurrent.ConcurrentDictionary<string, int> idsDeleted = new System.Collections.Concurrent.ConcurrentDictionary<string, int>();

        /// <summary>
        /// Users get a random positive id from a Guid hash, retried until no row has it. Other
        /// tables use the cached counter, seeded on first use from the largest absolute id found.
        /// For example, stored ids -57, 3 and 40 give 57 from the ascending query and 40 from the
        /// descending one, so the counter starts at 57 and the first call returns 58.
        /// </summary>
        public override int NewId(string tableName, ObjectType objType)
        {
            // This local hides the inherited Connection: main-database ids are checked on the main
            // connection, deleted ids on Connection1.
            DbConnection Connection = objType == ObjectType.Normal ? base.Connection : this.Connection1;
            var ids = objType == ObjectType.Normal ? idsNormal : idsDeleted;
            int res = 0;
            if (tableName == "Users")
            {
                while (res == 0)
                {
                    res = Math.Abs(Guid.NewGuid().GetHashCode());
                    string textQ = string.Format("SELECT Id FROM {0} WHERE Id = {1}", tableName, res.ToString());
                    DbCommand comq = LC.CreateCommand(textQ, Connection);
                    DbDataReader readq = comq.ExecuteReader1();
                    if (readq.Read())
                    {
                        res = 0;
                    }
                    readq.Close();
                    comq.Dispose();
                }
            }
            else
            {         
                if(!ids.ContainsKey(tableName))
                {                    
                    // Only the first row of each ordered query is read. In ascending order that is
                    // the most negative id, a working copy, whose absolute value can exceed every
                    // positive id.
                    string textCommand = string.Format("SELECT TOP (100) Id FROM {0} ORDER BY Id", tableName);
                    DbCommand command = LC.CreateCommand(textCommand, Connection);
                    DbDataReader reader = command.ExecuteReader1();
                    if (reader.Read())
                    {
                        
                        // For the recycle database the smallest id is ignored, and only the
                        // largest one counts.
                        if (objType == ObjectType.Normal) 
                        {
                            res = Math.Abs(Convert.ToInt32(reader[0]));
                            command.Cancel();

                            reader.Close();
                        }
                        else
                        {
                            res = 0;
                        }
                    }
                    reader.Close();
                    textCommand = string.Format("SELECT TOP (100) Id FROM {0} ORDER BY Id DESC", tableName);
                    command = LC.CreateCommand(textCommand, Connection);
                    reader = command.ExecuteReader1();
                    if (reader.Read())
                    {
                        var Maxres = Math.Abs(Convert.ToInt32(reader[0]));
                        res = Math.Max(res, Maxres);
                        command.Cancel();
                        
                        reader.Close();
                    }
                    reader.Close();
                    // For the main database, the smallest id on Connection1 is read too, so the
                    // counter also starts above the absolute value of the most negative recycled
                    // id.
                    if (objType == ObjectType.Normal && Connection1 != null)
                    {
                        textCommand = string.Format("SELECT TOP (100) Id FROM {0} ORDER BY Id", tableName);
                        command = LC.CreateCommand(textCommand, Connection1);
                        reader = command.ExecuteReader1();
                        if (reader.Read())
                        {
                            var Maxres = Math.Abs(Convert.ToInt32(reader[0]));
                            res = Math.Max(res, Maxres);
                            command.Cancel();
                            reader.Close();
                        }
                        reader.Close();
                    }
                    // Two sessions can seed the same table at once. The second check inside the
                    // lock keeps the seed stored first. The same lock object guards both
                    // dictionaries.
                    lock (idsNormal)
                    {
                        if(!ids.ContainsKey(tableName))
                        ids[tableName] = res;
                    }
                }                
                // Read, increment and store happen under the lock, so no two callers get the same
                // id from the cache.
                lock (idsNormal)
                {
                    res = ids[tableName];
                    res++;
                    ids[tableName] = res;
                }                
            }
            return res;
        }



        /// <summary>
        /// Inserts or updates a configuration part row with its serialized object, owner and user,
        /// depending on whether LoadObject finds a part with that id. A part not yet in
        /// DataSchema.Instance.Parts is then added there. It always returns true.
        /// </summary>
        public override bool SavePart(Part part)
        {
            string textCommand;
            Part oldPart = LoadObject(part.Id, typeof(Part), false, false, null) as Part;
            if (oldPart == null)
            {
                textCommand = "INSERT INTO `Parts` (`Id`, `Object`, `OwnerId`, `UserId`) VALUES (@Id, @Object, @OwnerId, @UserId)";
            }
            else
                textCommand = "UPDATE `Parts` SET `Id` = @Id, `Object` = @Object, `OwnerId` = @OwnerId, `UserId` = @UserId WHERE Id = @Id";
            DbCommand command = LC.CreateCommand(textCommand, Connection);
            byte[] obj = ((Calculation.Interfaces.IObject)part).GetObject();
            command.Parameters.Add(CreateParam(DbType.Int32, "@Id", part.Id));
            command.Parameters.Add(CreateParam(DbType.Binary, "@Object", obj));
            command.Parameters.Add(CreateParam(DbType.Int32, "@OwnerId", part.OwnerId));
            command.Parameters.Add(CreateParam(DbType.Int32, "@UserId", part.UserId));
            command.ExecuteNonQuery1();
            if (DataSchema.Instance.Parts.FindById(part.Id) == null)
            {
                DataSchema.Instance.Parts.Add(part);
            }
            return true;
        }

        /// <summary>
        /// Deleted links are written to Connection1 and live ones to the main connection. Both go
        /// through the checks with newLink false, so the stored link is loaded and compared.
        /// </summary>
        public override bool SaveLink(BaseLink link)
        {
            bool checkExistance = true;
            if (link is Link && !(link as Link).LinkTemplate.OptimizationOptions.CheckExistance)
                checkExistance = false;
            bool newLink = false;
            if (!checkExistance)
                newLink = link.IsNew;
            if (newLink)
            { 
            }
            if (!link.Deleted)            
                return SaveLink(link, true, false, Connection);
            else
                return SaveLink(link, true, false, Connection1);
        }

        /// <summary>
        /// Writes one link with the same changed-fields scheme as BeforeSaveRow, but never batched.
        /// newLink true skips loading the stored link and every rule, so the link is treated as new
        /// unless its template turns off existence checks.
        /// </summary>
        internal bool SaveLink(BaseLink link, bool check, bool newLink, DbConnection connection)
        {
            if (link.Connector == null)
                link.Connector = this;
            bool saveAutoLoad = link.AutoLoad;
            try
            {
                link.AutoLoad = false;
                string newCommand;
                BaseLink linkOld = null; 
                bool checkExistance = true;
                if (link is Link && !(link as Link).LinkTemplate.OptimizationOptions.CheckExistance)
                    checkExistance = false;
                bool isCustom = (link is Link) && (link as Link).LinkTemplate.IsCustomTable();
                LinkTemplate linkTemplate = link is Link ? (link as Link).LinkTemplate : null;
                if (!newLink)
                {
                    // The stored link is read by its id through its template. Its owner row is
                    // then loaded and checked.
                    linkOld = LoadLink(link.Id, linkTemplate, false, check);
                    if (linkOld != null)
                        linkOld.Connector = this;
                    if (check)
                    {
                        ObjectBase dbObj = null;
                        // The owner is loaded through the template's parent chapter when there is
                        // a template, otherwise through the link's own parent chapter. It becomes
                        // link.Row.
                        if (link is Link && (link as Link).LinkTemplate != null)
                        {
                            dbObj = LoadObjectInternalId(link.RowId, typeof(ObjectBase), false, true, link.ObjectType, (link as Link).LinkTemplate.ParentChapter) as ObjectBase;
                        }
                        else
                        {                            
                            BaseChapter parentChapter = link.ParentChapter;
                            dbObj = LoadObject(link.RowId, typeof(ObjectBase), false, parentChapter) as ObjectBase;
                        }
                        if (dbObj == null)
                            throw new Exception("Не найден родительский объект для связи");
                        link.Row = dbObj;
                        // Rules for a checked link save: the owner must be in Edit mode when
                        // either id is positive, and must not be held by another user. The link
                        // must keep its owner, and unless it is flagged Temp, its child object
                        // must not change.
                        if ((link.Id > 0 || dbObj.Id > 0) && (dbObj.EditMode != EditMode.Edit))
                            throw new Exception("Попытка сохранить объект не взятый на изменение");                        
                        if (dbObj.UserId != 0 && (dbObj.UserId != CurrentUser.Id))
                            throw new Exception("Попытка сохранить связь объекта взятого на изменение другим пользователем");
                        if (linkOld != null && (link.RowId != linkOld.RowId))
                            throw new Exception(string.Format("Попытка сохранить связь из другого объекта, link.RowId = {0}, lnk.RowId = {1}, link.Id = {2}, link.Type = {3}", link.RowId, linkOld.RowId, link.Id, link.GetType()));
                        if (!link.FlagExist(LinkFlagsTemp.Temp) && (linkOld != null) && (link.ChildRowId != linkOld.ChildRowId))
                            throw new Exception("Попытка изменить дочерний объект связи");
                        // The link's id sign follows its owner: negative while the owner is not in
                        // Edit mode, positive otherwise.
                        if(dbObj.EditMode != EditMode.Edit)
                            link.Id = -Math.Abs(link.Id);
                        else link.Id = Math.Abs(link.Id);
                    }
                }

                bool isNew = (linkOld == null);
                if (!checkExistance)
                    isNew = link.IsNew;

                List<DbParameter> parameters = new List<DbParameter>();
                int olddbid = link.Id;
                // Only a new link with id 0 is refused.
                if (link.IsNew && link.Id == 0)                
                {                    
                    throw new Exception("Не задан идентификатор");
                }
                LinkLoadFields loadfields = LC.GetLinkLoadFields(linkTemplate);
                // Link parameters carry plain names such as @Id, because each link runs in its own
                // command. @Id and the object data are always sent; other fields only for a new
                // link or when they changed.
                parameters.Add(CreateParam(DbType.Int32, "@Id", olddbid));
                object formData = null;
                if (link is Calculation.Interfaces.IObject)
                    formData = (link as Calculation.Interfaces.IObject).GetObject();
                if (formData == null || formData == DBNull.Value ||((byte[])formData).Length == 0)
                    formData = DBNull.Value;
                if (loadfields.ObjectId && (linkOld == null || linkOld.ObjectId != link.ObjectId))
                    parameters.Add(CreateParam(DbType.Guid, "@ObjectId", link.ObjectId));
                if (loadfields.TypeId && (linkOld == null || !((linkOld as Calculation.Interfaces.IType).TypeId == (link as Calculation.Interfaces.IType).TypeId)))
                    parameters.Add(CreateParam(DbType.Int32, "@TypeId", (link as Calculation.Interfaces.IType).TypeId));
                if (loadfields.ReplacedId && (linkOld == null || linkOld.ReplacedId != link.ReplacedId))
                    parameters.Add(CreateParam(DbType.Guid, "@ReplacedId", link.ReplacedId));
                if (loadfields.SubstituteId && (linkOld == null || linkOld.SubstituteId != link.SubstituteId))
                    parameters.Add(CreateParam(DbType.Guid, "@SubstituteId", link.SubstituteId));
                if (loadfields.ObjectData)
                    parameters.Add(CreateParam(DbType.Binary, "@ObjectData", formData));
                if (loadfields.ParentObjId && (linkOld == null || !(linkOld.RowId == link.RowId)))
                    parameters.Add(CreateParam(DbType.Int32, "@ParentObjId", link.RowId));
                if (loadfields.ParentChapterId && (linkOld == null || linkOld.ParentChapterId != link.ParentChapterId))
                    parameters.Add(CreateParam(DbType.Guid, "@ParentChapterId", link.ParentChapterId));
                if (loadfields.ChildObjId && (linkOld == null || linkOld.ChildRowId != link.ChildRowId))
                    parameters.Add(CreateParam(DbType.Guid, "@ChildObjId", link.ChildRowId));
                if (loadfields.ChildChapterId && (linkOld == null || linkOld.ChildChapterId != link.ChildChapterId))
                    parameters.Add(CreateParam(DbType.Guid, "@ChildChapterId", link.ChildChapterId));
                if (loadfields.ObjectFlags && (linkOld == null || !(linkOld.LinkFlags == link.LinkFlags)))
                    parameters.Add(CreateParam(DbType.Int32, "@ObjectFlags", (int)link.LinkFlags));
                if (loadfields.PartId && (linkOld == null || !(linkOld.PartId == link.PartId)))
                    parameters.Add(CreateParam(DbType.Int32, "@PartId", link.PartId));
                DateTime creationTime = link.CreationTime > IxsafenDateTime.MinDataBaseValue ? link.CreationTime : IxsafenDateTime.MinDataBaseValue;
                if (loadfields.CreationTime && (linkOld == null || linkOld.CreationTime != creationTime))
                    parameters.Add(CreateParam(DbType.DateTime, "@CreationTime", creationTime));
                if (loadfields.DocumentID && (linkOld == null || linkOld.DocumentID != link.DocumentID))
                    parameters.Add(CreateParam(DbType.Guid, "@DocumentID", link.DocumentID));
                if (loadfields.DocumentType && (linkOld == null || linkOld.DocumentType != link.DocumentType))
                    parameters.Add(CreateParam(DbType.Guid, "@DocumentType", link.DocumentType));
                if (loadfields.UserId && (linkOld == null || !(linkOld.UserId == link.UserId)))
                    parameters.Add(CreateParam(DbType.Int32, "@UserId", link.UserId));

                newCommand = LC.GetSaveLinkStatement(link, isNew, parameters);
                DbCommand command = LC.CreateCommand(newCommand, connection);                
                command.Parameters.AddRange(parameters.ToArray());
                command.ExecuteNonQuery1();
                try
                {
                    if (link is IElementWithProperties && parameters.Count == 0 && !isCustom)
                    {
                        SaveProperties((IElementWithProperties)link, connection);
                    }
                }
                catch (Exception)
                {
                }
                if (!link.Deleted)
                if (linkTemplate != null && (linkTemplate.ParentChapter as ChapterElement).Options.HistoryMode == HistoryMode.UseNameInRegisterDelete)
                {
                }
            }
            finally
            {
                // AutoLoad is restored even if the save throws.
                link.AutoLoad = saveAutoLoad;
            }
            return true;
        }
        /// <summary>
        /// Загрузить конфигурацию
        /// </summary>
        /// <param name="partId">Ид конфигурации</param>
        /// <param name="exclusive">Эксклюзивный доступ</param>
        /// <returns>Конфигурация</returns>
        public Config LoadConfig(int partId, bool exclusive)
        {
            // Reads the Config column of the part row and deserializes it. A missing row gives
            // null, and so does a value that is not a byte array or any exception, which is
            // swallowed here.
            try
            {
                string SQL = "SELECT * FROM Parts WHERE Id = @Id";
                DbCommand command = LC.CreateCommand(SQL, Connection);
                command.Parameters.Add(CreateParam(DbType.Int32, "@Id", partId));
                using (DbDataReader reader = command.ExecuteReader1())
                {
                    Config newConfig = null;
                    if (reader.Read())
                    {
                        object configData = reader.GetValue(ColumnIndexByReaderName(reader, "Config"));
                        byte[] buffer = configData as byte[];
                        if (buffer == null)
                            return null;
                        IxsafenStream stream = new IxsafenStream(buffer);
                        newConfig = (Config)SerializeHelper.Load(stream, typeof(Config));
                    }
                    reader.Close();
                    return newConfig;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Сохранить конфигурацию
        /// </summary>
        /// <param name="partId">Ид конфигурации</param>
        /// <param name="config">Конфигурация</param>
        /// <returns>True - при успешном завершении, False в случае ошибки</returns>
        public bool SaveConfig(int partId, Config config)
        {
            // Only updates: when no part row has this id, nothing is written and true is still
            // returned. The config is serialized to a stream, rewound, and copied into a byte
            // array for the Config column.
            string SQL = "UPDATE `Parts` SET `Id` = @Id, `Config` = @Config WHERE Id = @Id";
            DbCommand command = LC.CreateCommand(SQL, Connection);
            IxsafenStream stream = new IxsafenStream();
            SerializeHelper.Save(stream, config);
            byte[] buffer = new byte[stream.Length];
            stream.Position = 0;
            stream.Read(buffer, 0, (int)stream.Length);
            command.Parameters.Add(CreateParam(DbType.Int32, "@Id", partId));
            command.Parameters.Add(CreateParam(DbType.Binary, "@Config", buffer));
            command.ExecuteNonQuery1();
            return true;
        }

        /// <summary>
        /// Starts as a ConnectData with empty strings, and is replaced by a successful Connect or
        /// through the public setter.
        /// </summary>
        ConnectData connectData = new ConnectData("", "");

        /// <summary>
        /// Текущий пользователь
        /// </summary>
        public override User CurrentUser
        {
            // The setter discards the value, so the current user changes only through Connect and
            // Disconnect.
            get
            {
                return user;
            }
            set
            {
                return;
            }
        }

        /// <summary>
        /// Данные подключения к БД
        /// </summary>
        public ConnectData ConnectData
        {
            get => connectData;
            set => connectData = value;
        }

        /// <summary>
        /// Удалить объект из БД
        /// </summary>
        /// <param name="obj">Объект</param>
        /// <returns>True - при успешном завершении, False в случае ошибки</returns>
        public override bool DeleteObject(DBObject obj)
        { 
            // Users and parts are removed straight from their tables. Links and objects go through
            // the internal overload with checks, second-part cleanup and existence checks on. Any
            // other type returns false.
            if (obj is User)
                return DeleteUser(obj, true);
            else if (obj is BaseLink)
                return DeleteObject(obj, true, true, true);
            else if (obj is ObjectBase)
                return DeleteObject(obj, true,true, true);
            else if (obj is Part)
                return DeletePart(obj);
            else
                return false;
        }

        /// <summary>
        /// A user counts as active while any connector registered on this server has that user as
        /// CurrentUser.
        /// </summary>
        bool IsUserActive(User user)
        {
            foreach (var con in ServerConnector.Instance.Connectors.Values)
            {
                if (con.Connector.CurrentUser.Id == user.Id)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns false when no user has that id. With check on, a user logged in anywhere on the
        /// server cannot be deleted. After the delete, DataSchema.Instance.UpdateAllUsers runs.
        /// </summary>
        private bool DeleteUser(DBObject obj, bool check)
        {
            DbConnection connection = Connection;
            User user = LoadUser(obj.Id, "", false);
            if (user == null)
                return false;
            if (check)
            {
                if (IsUserActive(user))
                    throw new Exception("Нельзя удалить пользователя так как он активный");
            }
            string textCommand;
            string TableName = obj.TableName;
            textCommand = "DELETE FROM Users WHERE Id = @Id";
            DbCommand command = LC.CreateCommand(textCommand, connection);
            command.Parameters.Add(CreateParam(DbType.Int32, "@Id", obj.Id));
            command.ExecuteNonQuery1();
            DataSchema.Instance.UpdateAllUsers();
            return true;

        }

        /// <summary>
        /// Removes one property row, found by parent id, name and the parent's table type. With
        /// checks, a positive-id parent must be an object in Edit mode, and a parent held by
        /// another user blocks the delete.
        /// </summary>
        private bool DeleteProperty(BaseProperty obj, bool check)
        {
            DbConnection connection = Connection;
            BaseProperty prop = obj as BaseProperty;
            DBObject parent = prop.Parent;
            if (check && (parent.Id > 0))
            {
                bool checkParent = true;
                if (parent is ObjectBase && (parent as ObjectBase).EditMode == EditMode.Edit)
                    checkParent = false;
                if (checkParent)
                    throw new Exception("Попытка удалить свойство из объекта не взятого на изменение");
            }

            if (check && (parent.UserId != CurrentUser.Id) && parent.UserId != 0)
            {
                throw new Exception("Попытка удалить свойство из объекта взятого на изменение другим пользователем");
            }
            string textCommand;
            textCommand = "DELETE FROM Properties WHERE ParentObjID = @ParentObjID AND PropName = @PropName  AND ParentType = @ParentType";
            DbCommand command = LC.CreateCommand(textCommand, connection);
            command.Parameters.Add(CreateParam(DbType.Int32, "@ParentObjID", prop.ParentId));
            command.Parameters.Add(CreateParam(DbType.AnsiStringFixedLength, "@PropName", prop.Name));
            command.Parameters.Add(CreateParam(DbType.AnsiStringFixedLength, "@ParentType", DatabaseHelper.GetTableNameForObject(prop.Parent)));
            command.ExecuteNonQuery1();
            return true;
        }

        /// <summary>
        /// Deletes the part row by id without any checks and always returns true.
        /// </summary>
        private bool DeletePart(DBObject obj)
        {
            DbConnection connection = Connection;            
            Part part = obj as Part;
            string TableName = obj.TableName;
            string textCommand = "DELETE FROM Parts WHERE Id = @Id";
            DbCommand command = LC.CreateCommand(textCommand, connection);
            command.Parameters.Add(CreateParam(DbType.Int32, "@Id", part.Id));
            command.ExecuteNonQuery1();
            return true;
        }

        /// <summary>
        /// Удалить объект из БД без перемещения в корзину
        /// </summary>
        /// <param name="obj">Объект</param>
        /// <param name="check">Выполнять проверку</param>
        /// <param name="checkExistance">Выполнять проверку наличия объекта</param>
        /// <returns>True - при успешном завершении, False в случае ошибки</returns>
        internal bool DeleteObject(DBObject obj, bool check, bool checkSecondPart, bool checkExistance)
        {
            // Tries the main database first. Only when the object isn't found there, and
            // DeleteObjectInternal returns false, is the recycle database tried.
            bool res = DeleteObjectInternal(obj, check, checkSecondPart, checkExistance, ObjectType.Normal);
            if (!res)
            {
                res = DeleteObjectInternal(obj, check, checkSecondPart, checkExistance, ObjectType.Deleted);
            }
            return res;
        }

        /// <summary>
        /// Deletes one object or link, and the data that hangs off it, on the database named by
        /// objType. For ordinary main-database objects it records a history copy first. It returns
        /// false only when an existence check finds nothing.
        /// </summary>
        internal bool DeleteObjectInternal(DBObject obj, bool check, bool checkSecondPart, bool checkExistance, ObjectType objType)
        {            
            if (obj.Connector == null)
                obj.Connector = this;
            // Without a recycle connection, every delete goes to the main connection.
            DbConnection connection = objType == ObjectType.Normal?Connection : Connection1;
            if (Connection1 == null)
                connection = Connection;
            string textCommand;

            // Chapters and link templates that turn off existence checks override whatever the
            // caller asked.
            if (obj is Row && !(obj as Row).ChapterElement.OptimizationOptions.CheckExistance)
                checkExistance = false;
            if (obj is Link && !(obj as Link).LinkTemplate.OptimizationOptions.CheckExistance)
                checkExistance = false;
            ObjectBase dbObj = null;
            if (checkExistance)
            {
                // For a link, the existence check loads its owner row, so a link whose owner is
                // gone returns false.
                if (obj is BaseLink)
                    dbObj = LoadObjectInternalId((obj as BaseLink).RowId, typeof(ObjectBase), false, check, obj.ObjectType, (obj as BaseLink).ParentChapter) as ObjectBase;
                else
                    dbObj = LoadObjectInternalId(obj.Id, obj.GetType(), false, check, obj.ObjectType, (obj as ObjectBase).Chapter) as ObjectBase;
                if (dbObj == null)
                    return false;
            }
                      
            if (check)
            {
                if (checkExistance)
                {
                    // With a stored object, a checked delete needs delete permission (chapters
                    // excepted) and an unlocked object not held by another user in DontEdit mode.
                    // Without one, only the permission on the caller's object is checked.
                    if (!dbObj.Permission.Delete && (obj is ObjectBase) && !(obj is BaseChapter))
                        throw new AccessDeniedException(obj, AccessDeniedType.Delete, "Настройка разрешений запрещает удаление");
                    if (dbObj.Locked != 0)
                        throw new Exception("Нельзя удалить заблокированный объект");
                    if (dbObj.UserId != CurrentUser.Id && dbObj.UserId != 0 && dbObj.EditMode == EditMode.DontEdit)
                        throw new Exception("Нельзя удалить объект так как он взят на изменение другим пользователем");
                }
                else
                {
                    if (!obj.Permission.Delete && (obj is ObjectBase))
                        throw new AccessDeniedException(obj, AccessDeniedType.Delete, "Настройка разрешений запрещает удаление");
                }
            }

            // The object is dropped from the local and the server-wide caches before any row is
            // deleted.
            DBCache.DeleteObject(obj);
            ServerConnector.Instance.DeleteDBCacheObject(obj, this);

            // A history copy is saved for objects deleted from the main database, except chapters,
            // register rows and child rows still in DontEdit mode. SaveToHistory logs its own
            // errors, so the delete goes on.
            if (obj is ObjectBase && !(obj is BaseChapter) && objType == ObjectType.Normal && !(obj is RegistrRow))
            {
                if ((obj as ObjectBase).ParentObjId != 0 && (obj as ObjectBase).EditMode == EditMode.DontEdit)
                { }
                else
                    SaveToHistory(obj as ObjectBase, new ObjectCreateOptions(), null, true);
            }

            string TableName = obj.TableName;
            string documentsTable = null;
            bool isCustom = false;
            bool deleteVirtual = false;
            ChapterElement chapter = null;
            // For rows, documentsTable names the chapter's property table, cleared by ParentObjId.
            // A custom-table chapter keeps its rows in that table, so it becomes the main table
            // and the second delete is dropped. Links use their template's table the same way.
            if (obj is Row)
            {
                if ((obj as ObjectBase).Chapter != null)
                {
                    documentsTable = DatabaseHelper.GetTableName((obj as ObjectBase).Chapter.IChapter);
                    var customTable = (obj as ObjectBase).Chapter.IChapter as ICustomTableChapter;
                    chapter = customTable as ChapterElement;
                    if (customTable != null && customTable.IsCustom)
                    {
                        TableName = documentsTable;
                        documentsTable = null;
                        isCustom = true;
                    }

                    if (chapter != null)
                    {
                        deleteVirtual = chapter.OptimizationOptions.DeleteVirtual;
                    }
                }
            }
            if (obj is Link)
            {
                documentsTable = DatabaseHelper.GetTableName((obj as Link).LinkTemplate);
                if ((obj as Link).LinkTemplate.IsCustomTable())
                {
                    TableName = documentsTable;
                    documentsTable = null;
                }
            }
            DbCommand command = null;
            // Chapters with DeleteVirtual keep the row: it is flagged Deleted and saved again
            // through SaveNewCheckedObject. None of the table deletes below run, and the data
            // collector is reached through that save.
            if (deleteVirtual)
            {
                (obj as ObjectBase).SetFlag(ObjectFlags.Deleted);
                SaveNewCheckedObject(obj as ObjectBase, obj.Id, new ObjectCreateOptions(), true, false, ObjectType.Normal, ObjectType.Normal, 0);
            }
            else
            {
                textCommand = "DELETE FROM " + TableName + " WHERE Id = @Id";
                command = LC.CreateCommand(textCommand, connection);
                command.Parameters.Add(CreateParam(DbType.Int32, "@Id", obj.Id));
                command.ExecuteNonQuery1();
                if (documentsTable != null)
                {
                    textCommand = "DELETE FROM " + documentsTable + " WHERE ParentObjId = @Id";
                    command = LC.CreateCommand(textCommand, connection);
                    command.Parameters.Add(CreateParam(DbType.Int32, "@Id", obj.Id));
                    command.ExecuteNonQuery1();
                }
                // The cascading cleanup runs when existence was checked or data is being moved.
                // During a move, loaded custom chapters and child objects are left alone, and only
                // the properties are removed.
                if (checkExistance || moveData)
                {
                    if (chapter != null && !moveData)
                    {
                        // For each loaded chapter with its own table, the property rows of every
                        // row under this object are deleted first, then those rows themselves,
                        // because the property rows are found through those row ids.
                        foreach (string chapterName in chapter.OptimizationOptions.LoadedChaptersList)
                        {
                            BaseChapter bChapter = (chapter as DBObject).Part.FindChapter(chapterName);
                            if (bChapter != null && bChapter.IsCustomTable)
                            {
                                string tableCustom = DatabaseHelper.GetTableName(bChapter);

                                var sql = "SELECT Id FROM " + tableCustom + " WHERE ParentObjId = @Id";
                                command = LC.CreateCommand(sql, Connection);
                                command.Parameters.Add(CreateParam(DbType.Int32, "@Id", obj.Id));
                                using (DbDataReader reader = command.ExecuteReader1())
                                {
                                    while (reader.Read())
                                    {
                                        int indexCol = ColumnIndexByReaderName(reader, "Id");
                                        if (indexCol != -1)
                                        {
                                            int idCustom = reader.GetInt32(indexCol);
                                            string textPropsCustom = "DELETE FROM Properties WHERE ParentObjId = @Id AND ParentType = @ParentType";
                                            command = LC.CreateCommand(textPropsCustom, connection);
                                            command.Parameters.Add(CreateParam(DbType.Int32, "@Id", idCustom));
                                            command.Parameters.Add(CreateParam(DbType.AnsiStringFixedLength, "@ParentType", DatabaseHelper.GetTableNameForObject(bChapter)));
                                            command.ExecuteNonQuery1();
                                        }
                                    }
                                    reader.Close();
                                }
                        
                                string textCustom = "DELETE FROM " + tableCustom + " WHERE ParentObjId = @Id";
                                command = LC.CreateCommand(textCustom, Connection);
                                command.Parameters.Add(CreateParam(DbType.Int32, "@Id", obj.Id));
                                command.ExecuteNonQuery1();

                            }
                        }
                    }
                    if (obj is ObjectBase)
                    {
                        string sql = null;
                        // Child objects in Objects are removed only for ordinary objects, not for
                        // custom tables or chapters, and not during a move.
                        if (!isCustom && !(obj is BaseChapter) && !moveData)
                        {
                            sql = "DELETE FROM Objects WHERE ParentObjId = @Id";
                            command = LC.CreateCommand(sql, connection);
                            command.Parameters.Add(CreateParam(DbType.Int32, "@Id", obj.Id));
                            command.ExecuteNonQuery1();
                        }
                        sql = "DELETE FROM Properties WHERE ParentObjId = @Id AND ParentType = @ParentType";
                        command = LC.CreateCommand(sql, connection);
                        command.Parameters.Add(CreateParam(DbType.Int32, "@Id", obj.Id));
                        command.Parameters.Add(CreateParam(DbType.AnsiStringFixedLength, "@ParentType", DatabaseHelper.GetTableNameForObject(obj)));
                        command.ExecuteNonQuery1();
                    }
                }
                // checkSecondPart removes the base record when a working copy is deleted. For a
                // negative id, the custom rows under the positive id are deleted. A top-level
                // object also loses its base record, child objects and properties. For example,
                // deleting -57 also deletes 57.
                if (checkSecondPart & checkExistance)
                {
                    if (obj is ObjectBase && obj.Id < 0)
                    {
                        if (chapter != null)
                        {
                            foreach (string chapterName in chapter.OptimizationOptions.LoadedChaptersList)
                            {
                                BaseChapter bChapter = (chapter as DBObject).Part.FindChapter(chapterName);
                                if (bChapter != null && bChapter.IsCustomTable)
                                {
                                    string tableCustom = DatabaseHelper.GetTableName(bChapter);
                                    string textCustom = "DELETE FROM " + tableCustom + " WHERE ParentObjId = @Id";
                                    command = LC.CreateCommand(textCustom, Connection);
                                    command.Parameters.Add(CreateParam(DbType.Int32, "@Id", -obj.Id));
                                    command.ExecuteNonQuery1();
                                }
                            }
                        }
                        if ((obj is ObjectBase) && (dbObj.ParentObjId == 0))                            
                        {
                            textCommand = "DELETE FROM " + TableName + " WHERE Id = @Id";
                            command = LC.CreateCommand(textCommand, connection);
                            command.Parameters.Add(CreateParam(DbType.Int32, "@Id", -obj.Id));
                            command.ExecuteNonQuery1();
                            Guid prevId;
                            Guid nextId;
                            if (obj is ObjectBase)
                            {
                                string sql = "";
                                if (!isCustom)
                                {
                                    sql = "DELETE FROM Objects WHERE ParentObjId = @Id";
                                    command = LC.CreateCommand(sql, connection);
                                    command.Parameters.Add(CreateParam(DbType.Int32, "@Id", -obj.Id));
                                    command.ExecuteNonQuery1();
                                }
                                sql = "DELETE FROM Properties WHERE ParentObjId = @Id AND ParentType = @ParentType";
                                command = LC.CreateCommand(sql, connection);
                                command.Parameters.Add(CreateParam(DbType.Int32, "@Id", -obj.Id));
                                command.Parameters.Add(CreateParam(DbType.AnsiStringFixedLength, "@ParentType", DatabaseHelper.GetTableNameForObject(obj)));
                                command.ExecuteNonQuery1();
                            }
                            prevId = dbObj.PrevId;
                            nextId = dbObj.NextId;
                        }
                    }
                }
                // Rows removed here are reported to the DataCollectorManager.
                if ((obj is Row))
                {
                    DataCollectorManager dm = GetService<DataCollectorManager>();
                    dm.AddRowToData(obj as Row, false);                     
                }

            }
            // The journal entry is written for both real and virtual deletes, except during data
            // moves and for register rows.
            if (!moveData && !(obj is RegistrRow))
                historyService.AddToHistory(obj.ObjectId, "Удаление объекта", "DeleteObject");
            return true;

        }

        /// <summary>
        /// With th false, the list is written synchronously on the calling thread. The thread
        /// branch would pass the same one-element array to SaveToHistoryThread.
        /// </summary>
        private bool SaveToHistory(DBObjectList dbObjects)
        {
            bool th = false;
            if (th)
            {
                Thread thread = new Thread(SaveToHistoryThread);                
                thread.Start(new object[] { dbObjects});
            }
            else
            {
                SaveToHistoryThread(new object[] { dbObjects});
            }
            return true;
        }

        /// <summary>
        /// Writes each object of the list to Connection1 without checks: objects through SaveRow
        /// with their current id as the old id, and links as new links. The first error stops the
        /// loop and is only logged, so objects already written stay written.
        /// </summary>
        private void SaveToHistoryThread(object data)
        {
            try
            {
                Array ar = (Array)data;
                DBObjectList dbObjects = ar.GetValue(0) as DBObjectList;
                foreach (DBObject item in dbObjects)
                {
                    if (item is ObjectBase)
                    {
                        SaveRow(item as ObjectBase, false, Connection1, item.Id,false);  
                    }
                    if (item is BaseLink)
                    {
                        SaveLink(item as BaseLink, false, true, Connection1);
                    }
                }
            }
            catch (Exception exc)
            {
                Program.LogManager.AddLine(CommonErrorDialog.GetErrorText(exc), true);
            }
        }

        /// <summary>
        /// Prepares one link for the recycle database. It adds the link to the caller's list, or
        /// writes it at once when no list is given. A link of a kept version gets a fresh positive
        /// id from the recycle counter, a link of a deleted owner gets its id made negative, and
        /// UserId is cleared either way.
        /// </summary>
        private void SaveToHistory(ObjectBase parent, BaseLink lnk, DBObjectList dbObjects, bool deleted)
        {
            try
            {
                DBObjectList newObjects = new DBObjectList();
                lnk.IsNew = true;
                if (parent != null)
                    lnk.Row = parent;
                if (!deleted)
                {
                    lnk.Id = -NewId(lnk, ObjectType.Deleted);
                    lnk.Id = Math.Abs(lnk.Id);
                }
                else
                {
                    lnk.Id = -Math.Abs(lnk.Id);
                }
                lnk.UserId = 0;
                newObjects.Add(lnk);
                
                if (dbObjects != null)
                    dbObjects.AddRange(newObjects);
                else
                    SaveToHistory(newObjects);
            }
            catch (Exception exc)
            {
                Program.LogManager.AddLine(CommonErrorDialog.GetErrorText(exc), true);
            }
        }

        /// <summary>
        /// Copies an object into the recycle database. When deleted is false, the copy is a new
        /// record with a fresh id and ObjectId. When deleted is true, it keeps its own id made
        /// negative, is flagged RegisterRecord and has no user. The copy is always marked Deleted.
        /// Errors are only logged.
        /// </summary>
        private void SaveToHistory(ObjectBase olddbObj1, ObjectCreateOptions createOptions, DBObjectList dbObjects, bool deleted)
        {
            try
            {
                // During data moves nothing is copied.
                if (moveData)
                    return;
                ChapterElement chapter = olddbObj1.Chapter.IChapter as ChapterElement;
                bool cr = Calculation.Controls.Setting.ServerOptions.Instance.CreateHistory;

                if (chapter != null)
                {
                    
                    if (Calculation.Controls.Setting.ServerOptions.Instance.CreateHistory)
                    {
                        if (!(chapter.Options.HistoryMode == HistoryMode.ChangeRow || (chapter.Options.HistoryMode == HistoryMode.UseNameInRegisterDelete)))
                            cr = false;
                    }
                    if (!Calculation.Controls.Setting.ServerOptions.Instance.CreateHistory)
                    {
                        if (!(chapter.Options.HistoryMode == HistoryMode.ChangeRow || (chapter.Options.HistoryMode == HistoryMode.UseNameInRegisterDelete)))
                            cr = false;
                    }
                }

                // Without a recycle connection there is nowhere to copy to, so the method returns
                // quietly.
                if (Connection1 == null)
                    return;
                {
                    ObjectBase newdbObj1 = (ObjectBase)olddbObj1.GetType().NewInstance();
                    newdbObj1.Connector = this;                   
                    newdbObj1.IsNew = true;
                    newdbObj1.CopyDataFields(olddbObj1, CopyFieldsMode.None);
                    int oldId = olddbObj1.Id;
                    if (!deleted)
                    {
                        newdbObj1.Id = NewId(newdbObj1, ObjectType.Deleted);
                        newdbObj1.ObjectId = Guid.NewGuid();
                        newdbObj1.ResetFlag(ObjectFlags.RegisterRecord);
                    }
                    else
                    {
                        newdbObj1.SetFlag(ObjectFlags.RegisterRecord);
                        newdbObj1.Id = -Math.Abs(newdbObj1.Id);
                        newdbObj1.UserId = 0;
                    }
                    newdbObj1.Deleted = true;
                    if (!deleted)
                        newdbObj1.ChangedTime = DateTime.Now;
                    else
                    {
                        newdbObj1.ChangedTime = DateTime.Now;
                    }
                    DBObjectList newObjects = new DBObjectList();
                    newObjects.Add(newdbObj1);
                    bool isCustom = false;
                    if (olddbObj1 is Row)
                    {
                        if (((olddbObj1 as Row).Chapter) != null)
                        {
                            var customTable = ((olddbObj1 as Row).Chapter).IChapter as ICustomTableChapter;
                            if (customTable != null && customTable.IsCustom)
                            {
                                isCustom = true;  
                            }
                        }
                    }
                    // Objects of custom-table chapters are copied alone. For ordinary ones, links
                    // and child rows are gathered too, each under the options' CreateLinks and
                    // CreateObjects.
                    if (!isCustom)
                    {
                        if (createOptions.CreateProperties)
                        {
                            BasePropertyList newProperties = LoadProperties(olddbObj1, 0, Connection);
                            newProperties.Parent = newdbObj1;
                            foreach (BaseProperty prop in newProperties)
                            {
                            }
                        }
                        if (createOptions.CreateLinks)
                        {
                            LinkList dbLinks = LoadLinks(oldId, Guid.Empty, newdbObj1.Chapter, 0, ObjectType.Normal);
                            foreach (BaseLink lnk in dbLinks)
                            {
                                SaveToHistory(newdbObj1, lnk, newObjects, deleted);
                            }
                        }
                        if (createOptions.CreateObjects)
                        {
                            // Each child row is reparented onto the copy, given a recycle id and
                            // marked like the copy, then copied the same way into the same list.
                            ObjectBaseList rows = LoadRows(oldId, 0, ObjectType.Normal, false,  olddbObj1.Chapter.IChapter);
                            foreach (ObjectBase row in rows)
                            {
                                int id = row.Id;
                                row.IsNew = true;
                                row.ParentObject = newdbObj1;
                                row.Deleted = newdbObj1.Deleted;
                                row.UserId = newdbObj1.UserId;
                                row.Id = NewId(row, ObjectType.Deleted);
                                SaveToHistory(row, createOptions, newObjects, deleted);
                            }
                        }
                    }

                    // Nested calls add their objects to the parent's list. Only the outermost
                    // call, which has no list, writes everything at once.
                    if (dbObjects != null)
                        dbObjects.AddRange(newObjects);
                    else
                        SaveToHistory(newObjects);

                }
            }
            catch (Exception exc)
            {
                Program.LogManager.AddLine(CommonErrorDialog.GetErrorText(exc), true);
            }
        }

        /// <summary>
        /// Folds a working copy back into its base record. With createHistory, the old base is
        /// first saved to history and becomes the copy's predecessor. SaveNewCheckedObject then
        /// writes the copy under the positive id, and finally the working copy and everything under
        /// its negative id are deleted. Returns the checked-in object.
        /// </summary>
        private ObjectBase CheckIn(ObjectBase obj, bool createHistory, bool check)
        {
            if (obj is BaseChapter)
                throw new Exception("BaseChapter нельзя сдавать изменения");            
            historyService.LockSave();
            try
            {
                // The server caches are cleared before the move and again after it.
                ServerConnector.Instance.DeleteDBCacheObject(obj, this);
                // For example, obj.Id -57 or 57 both give id 57. test is the working copy at -57,
                // and oldDBObj is the base at 57.
                int id = Math.Abs(obj.Id);
                ObjectBase test = LoadObjectInternalId(-id, typeof(ObjectBase), true, false, obj.ObjectType, obj.Chapter.IChapter) as ObjectBase;
                ObjectBase oldDBObj = LoadObjectInternalId(id, typeof(ObjectBase), true, false, obj.ObjectType, obj.Chapter.IChapter) as ObjectBase;
                // With check on, a working copy that belongs to another object cannot be checked
                // in on its own.
                if (check)
                {
                    if (test != null && test.ParentObjId != 0)
                    {
                        throw new Exception("Объект входит в другой объект");
                    }
                }
                int newId =-id;
                if (test == null)
                {
                    throw new Exception("Не найден объект для сдачи изменений " + obj.Caption);
                }
                // Only the user who holds the working copy may check it in.
                if (test != null && !(test.UserId == CurrentUser.Id))
                {
                    throw new Exception("Объект взят на изменение другим пользователем");
                }
                if (oldDBObj != null & createHistory)
                {
                    SaveToHistory(oldDBObj, new ObjectCreateOptions(), null, false);
                }
                // The base's ObjectId becomes the copy's PrevId only when history is created.
                if (oldDBObj != null & createHistory)
                    test.PrevId = oldDBObj.ObjectId;
                test.ChangedTime = DateTime.Now;
                string textC;
                DbCommand com;
                #region
                string TableName = obj.TableName;
                string documentsTable = null;
                bool isCustom = false;
                if (obj is Row)
                {
                    if ((obj as Row).Chapter != null)
                    {
                        documentsTable = DatabaseHelper.GetTableName((obj as Row).Chapter.IChapter);
                        var customTable = (obj as Row).Chapter.IChapter as ICustomTableChapter;
                        if (customTable != null && customTable.IsCustom)
                        {
                            TableName = documentsTable;
                            documentsTable = null;
                            isCustom = true;
                        }
                    }
                }

                // test.Id is still negative here. SaveNewCheckedObject makes it positive with
                // UserId 0 unless the options ask for Edit. Because the ids now differ, it first
                // clears what sits under the positive id.
                SaveNewCheckedObject(test, test.Id, new ObjectCreateOptions(), true, false, ObjectType.Normal, ObjectType.Normal, 0);

                // id is the negative working-copy id again, and every delete below targets it.
                id = -id;
                // For ordinary chapters, the child objects, links, properties, loaded custom
                // chapters and custom link tables under the working copy are removed. A
                // custom-table chapter only loses its own record.
                if (!isCustom)
                {
                    textC = "DELETE FROM Objects WHERE ParentObjId = @Id";
                    com = LC.CreateCommand(textC, Connection);
                    com.Parameters.Add(CreateParam(DbType.Int32, "@Id", id));
                    com.ExecuteNonQuery1();
                    textC = "DELETE FROM Links WHERE ParentObjId = @Id";
                    com = LC.CreateCommand(textC, Connection);
                    com.Parameters.Add(CreateParam(DbType.Int32, "@Id", id));
                    com.ExecuteNonQuery1();
                    textC = "DELETE FROM Properties WHERE ParentObjId = @Id AND ParentType = @ParentType";
                    com = LC.CreateCommand(textC, Connection);
                    com.Parameters.Add(CreateParam(DbType.Int32, "@Id", id));
                    com.Parameters.Add(CreateParam(DbType.AnsiStringFixedLength, "@ParentType", DatabaseHelper.GetTableNameForObject(test)));
                    com.ExecuteNonQuery1();
                    ChapterElement chapter = null;
                    if (test is Calculation.Database.Row)
                    {
                        chapter = ((Calculation.Database.Row)test).ChapterElement;
                    }
                    if (chapter != null)
                    {
                        foreach (string chapterName in chapter.OptimizationOptions.LoadedChaptersList)
                        {
                            BaseChapter bChapter = (chapter as DBObject).Part.FindChapter(chapterName);
                            if (bChapter != null && bChapter.IsCustomTable)
                            {
                                string tableCustom = DatabaseHelper.GetTableName(bChapter);
                                textC = "DELETE FROM " + tableCustom + " WHERE ParentObjId = @Id";
                                com = LC.CreateCommand(textC, Connection);
                                com.Parameters.Add(CreateParam(DbType.Int32, "@Id", id));
                                com.ExecuteNonQuery1();
                            }
                        }
                    }
                    if (chapter != null)
                    {

                        foreach (LinkTemplate linkTemplate in chapter.ConsistedChapters)
                        {
                            if (linkTemplate.IsCustomTable())
                            {
                                string tableCustom = DatabaseHelper.GetTableName(linkTemplate);
                                textC = "DELETE FROM " + tableCustom + " WHERE ParentObjId = @Id";
                                com = LC.CreateCommand(textC, Connection);
                                com.Parameters.Add(CreateParam(DbType.Int32, "@Id", id));
                                com.ExecuteNonQuery1();
                            }
                        }
                    }
                }
                textC = "DELETE FROM " + TableName + " WHERE Id = @Id";
                com = LC.CreateCommand(textC, Connection);
                com.Parameters.Add(CreateParam(DbType.Int32, "@Id", id));
                com.ExecuteNonQuery1();
                #endregion
                if (!moveData && !(obj is RegistrRow))
                    historyService.AddToHistory(obj.ObjectId, "Завершение редактирования", "CheckIn", true);
                ServerConnector.Instance.DeleteDBCacheObject(obj, this);
                return test;
            }
            finally
            {
                historyService.UnlockSave();
            }
        }

        /// <summary>
        /// Public check-ins always apply the ownership and top-level rules.
        /// </summary>
        public override ObjectBase CheckIn(ObjectBase obj, bool createHistory)
        {
            return CheckIn(obj, createHistory, true);
        }

        /// <summary>
        /// Writes dbObj as a fresh record, together with its properties, links and child rows read
        /// under oldId, moving between databases as newType and oldType say. It is the shared step
        /// of check-in, versioning, cloning, restoring, virtual deletes and CreateRow.
        /// </summary>
        private void SaveNewCheckedObject(ObjectBase dbObj, int oldId, ObjectCreateOptions createOptions, bool check, bool newObject, ObjectType newType, ObjectType oldType, int level)
        {
            ServerConnector.Instance.DeleteDBCacheObject(dbObj, this);
            ChapterElement chapter = null;
            if (dbObj is Row)
            {
                chapter = (dbObj as Row).ChapterElement;
            }

            int olddbId = oldId;
            // The clone keeps the old id, so properties can later be read from where they were
            // stored before the move.
            ObjectBase newdbObj = dbObj.Clone(false, false) as ObjectBase;
            newdbObj.Id = olddbId;
            // With check on, the options and edit mode set the sign. When createOptions.Edit is
            // false or the object is in Edit mode, the result is a positive base record with
            // UserId 0; otherwise a negative working copy of the current user. The parent id takes
            // the same sign.
            if (check)
            {
                if (!createOptions.Edit || dbObj.EditMode == EditMode.Edit)
                {
                    dbObj.UserId = 0;
                    dbObj.Id = Math.Abs(dbObj.Id);
                    
                    dbObj.ParentObjId = Math.Abs(dbObj.ParentObjId);                   
                }
                else
                {
                    dbObj.UserId = CurrentUser.Id;
                    dbObj.Id = -Math.Abs(dbObj.Id);
                    dbObj.ParentObjId = -Math.Abs(dbObj.ParentObjId);
                }
            }


            string TableName = dbObj.TableName;
            string documentsTable = null;
            bool isCustom = false;
            if (dbObj is Row)
            {
                if ((dbObj as ObjectBase).Chapter != null)
                {
                    documentsTable = DatabaseHelper.GetTableName((dbObj as ObjectBase).Chapter.IChapter);
                    var customTable = (dbObj as ObjectBase).Chapter.IChapter as ICustomTableChapter;
                    if (customTable != null && customTable.IsCustom)
                    {
                        TableName = documentsTable;
                        documentsTable = null;
                        isCustom = true;
                    }
                }
            }
            int id = dbObj.Id;
            // Writes go to Connection1 for a Deleted target, and reads come from Connection1 for a
            // Deleted source. Restoring therefore passes oldType Deleted and newType Normal.
            DbConnection newConnection = newType == ObjectType.Deleted ? Connection1 : Connection;
            DbConnection oldConnection = oldType == ObjectType.Deleted ? Connection1 : Connection;
            // When the target id differs from the old one, whatever still hangs under the target
            // id is cleared first. Each kind is cleared only if CheckInChildRows, CheckInLinks or
            // CheckInProperties allows it, and all of them when there is no chapter. For example,
            // checking -57 in to 57 clears what remains under 57.
            if (id != oldId)
            {
                if (chapter == null || chapter.OptimizationOptions.CheckInChildRows)
                {
                    if (chapter != null)
                    {
                        foreach (string chapterName in chapter.OptimizationOptions.LoadedChaptersList)
                        {
                            BaseChapter bChapter = (chapter as DBObject).Part.FindChapter(chapterName);
                            if (bChapter != null && bChapter.IsCustomTable)
                            {
                                string tableCustom = DatabaseHelper.GetTableName(bChapter);
                                string textCommand2 = "DELETE FROM " + tableCustom + " WHERE ParentObjId = @Id";
                                DbCommand commandD2 = LC.CreateCommand(textCommand2, newConnection);
                                commandD2.Parameters.Add(CreateParam(DbType.Int32, "@Id", id));
                                commandD2.ExecuteNonQuery1();
                            }
                        }
                    }

                    if (!isCustom)
                    {
                        string textCommand = "DELETE FROM Objects WHERE ParentObjId = @Id";
                        DbCommand commandD = LC.CreateCommand(textCommand, newConnection);
                        commandD.Parameters.Add(CreateParam(DbType.Int32, "@Id", id));
                        commandD.ExecuteNonQuery1();
                    }
                }
                if (chapter == null || chapter.OptimizationOptions.CheckInLinks)
                {

                    if (chapter != null)
                    {

                        foreach (LinkTemplate linkTemplate in chapter.ConsistedChapters)
                        {
                            if (linkTemplate.IsCustomTable())
                            {
                                string tableCustom = DatabaseHelper.GetTableName(linkTemplate);
                                string textCommand2 = "DELETE FROM " + tableCustom + " WHERE ParentObjId = @Id";
                                DbCommand commandD2 = LC.CreateCommand(textCommand2, newConnection);
                                commandD2.Parameters.Add(CreateParam(DbType.Int32, "@Id", id));
                                commandD2.ExecuteNonQuery1();
                            }
                        }
                    }

                    if (!isCustom)
                    {
                        string textCommand = "DELETE FROM Links WHERE ParentObjId = @Id";
                        DbCommand commandD = LC.CreateCommand(textCommand, newConnection);
                        commandD.Parameters.Add(CreateParam(DbType.Int32, "@Id", id));
                        commandD.ExecuteNonQuery1();
                    }
                }

                if (chapter == null || chapter.OptimizationOptions.CheckInProperties)
                {
                    string textCommand = "DELETE FROM Properties WHERE ParentObjId = @Id AND ParentType = @ParentType";
                    DbCommand commandD = LC.CreateCommand(textCommand, newConnection);
                    commandD.Parameters.Add(CreateParam(DbType.Int32, "@Id", id));
                    commandD.Parameters.Add(CreateParam(DbType.AnsiStringFixedLength, "@ParentType", DatabaseHelper.GetTableNameForObject(dbObj)));
                    commandD.ExecuteNonQuery1();
                }
            }
            // Any record already at the target id is deleted, then the object is saved with IsNew
            // set and check false. The stored row is gone, and IsNew covers chapters without
            // existence checks, so either way it is treated as new.
            string textCommand1 = "DELETE FROM " + TableName + " WHERE Id = @Id";
            DbCommand commandD1 = LC.CreateCommand(textCommand1, newConnection);
            commandD1.Parameters.Add(CreateParam(DbType.Int32, "@Id", id));
            commandD1.ExecuteNonQuery1();
            dbObj.IsNew = true;
            SaveRow(dbObj, false, newConnection, dbObj.Id, newObject);
            dbObj.IsNew = false;
            // Properties are read from the old place, both connection and id, and saved onto the
            // new record. A file property gets a cloned file when cloning or when the absolute id
            // changes; otherwise the file is copied for the object at the old id.
            if (createOptions.CreateProperties && (chapter == null || chapter.OptimizationOptions.CheckInProperties))
            {
                BasePropertyList oldProperties = LoadProperties(newdbObj, 0, oldConnection);
                BasePropertyList newProperties = LoadProperties(dbObj, 0, newConnection);
                newProperties.Parent = dbObj;
                oldProperties.Parent = dbObj;

                foreach (BaseProperty prop in oldProperties)
                {
                    if (prop is FilePathProperty)
                    {
                        if (createOptions.CreateClone || (Math.Abs(dbObj.Id) != Math.Abs(newdbObj.Id)))
                            (prop as FilePathProperty).CreateClone();
                        else
                        {
                            (prop as FilePathProperty).CopyFile(newdbObj);
                        }
                    }
                    SaveProperty(prop, false, newConnection, newProperties);
                }
            }
            if (createOptions.CreateLinks && (chapter == null || chapter.OptimizationOptions.CheckInLinks))
            {
                // A working copy moving within one database uses one bulk link statement. New
                // objects, database moves and custom tables copy links one by one: new objects get
                // fresh ids and ObjectIds, and each link takes the parent's id sign and owner.
                if ((!newObject) && (oldType == newType) && (!isCustom))
                {
                    CheckInLinks(dbObj, oldId, id);
                }
                else
                {
                    LinkList dbLinks = LoadLinks(olddbId, Guid.Empty, dbObj.Chapter, 0, oldType);
                    foreach (BaseLink lnk in dbLinks)
                    {
                        lnk.Row = dbObj;
                        int linkId = lnk.Id;
                        if (newObject)
                        {
                            lnk.Id = -NewId(lnk, ObjectType.Normal);
                            lnk.ObjectId = Guid.NewGuid();
                        }
                        lnk.Deleted = dbObj.Deleted;
                        if (check || newObject)
                        {
                            if (!createOptions.Edit || dbObj.EditMode == EditMode.Edit)
                            {
                                lnk.Id = Math.Abs(lnk.Id);
                                lnk.UserId = 0;
                            }
                            else
                            {
                                lnk.Id = -Math.Abs(lnk.Id);
                                lnk.UserId = CurrentUser.Id;
                            }
                        }

                        SaveLink(lnk, false, true, newConnection);
                    }
                }
            }
            // Child rows are read under the old id and written the same way recursively. For new
            // objects, each child gets a new id and version Guid, a non-versionable child also
            // gets a new ProductId, and every child takes the parent's version type.
            if (createOptions.CreateObjects && (chapter == null || chapter.OptimizationOptions.CheckInChildRows))
            {
                ObjectBaseList rows = LoadRows(olddbId, 0, oldType,  chapter);
                foreach (ObjectBase row in rows)
                {
                    int rId = row.Id;
                    row.ParentObject = dbObj;
                    row.Deleted = dbObj.Deleted;
                    row.UserId = dbObj.UserId;
                    if (newObject)
                    {
                        row.Id = -NewId(row, ObjectType.Normal);
                        if (row.Version != dbObj.Version)
                        {
                            row.Version = dbObj.Version;
                        }
                        if (!row.Versionable)
                        {
                            row.ProductId = Guid.NewGuid();
                            row.VersionId = row.ProductId;
                        }
                        else
                            row.VersionId = Guid.NewGuid();
                        row.ObjectId = row.VersionId;
                    }
                    if (check || newObject)
                    {
                        if (!createOptions.Edit || dbObj.EditMode == EditMode.Edit)
                        {
                            row.UserId = 0;
                            row.Id = Math.Abs(row.Id);
                            row.ParentObjId = Math.Abs(row.ParentObjId);
                        }
                        else
                        {
                            row.UserId = CurrentUser.Id;
                            row.Id = -Math.Abs(row.Id);
                            row.ParentObjId = -Math.Abs(row.ParentObjId);
                        }
                    }
                    SaveNewCheckedObject(row, rId, createOptions, check, newObject, newType, oldType,level + 1);
                }
            }
        }

        /// <summary>
        /// Взять таблицу на редактирование
        /// </summary>
        /// <param name="obj">Объект</param>
        /// <returns>Возвращает объект с присвоеными данными менеджера соединения</returns>
        public override ObjectBase CheckOut(ObjectBase obj)
        {
            return CheckOut(obj, true);
        }

        /// <summary>
        /// Makes the current user's working copy of a base object. Under the process-wide lock it
        /// refuses an object already held, clears leftovers at the negative id, marks the base
        /// record with the user, and writes the copy with its properties, links and child rows
        /// under the negative id. Returns the working copy.
        /// </summary>
        private ObjectBase CheckOut(ObjectBase obj, bool check)
        {
            if (obj is BaseChapter)
                throw new Exception("BaseChapter нельзя брать на редактирование");
            historyService.LockSave();
            try
            {
                ServerConnector.Instance.DeleteDBCacheObject(obj, this);

                // For example, obj.Id 57 or -57 gives id -57 for the working copy and newId 57 for
                // the base.
                int id = -Math.Abs(obj.Id);
                int newId = -id;
                ObjectBase newDBObj;
                newDBObj = obj.Clone(false, false) as ObjectBase;
                newDBObj.Id = newId;
                ObjectBase oldDbObj = null;
                // Monitor locks are reentrant, so the recursive CheckOut of child rows further
                // down does not block on this same lock.
                lock (checkOutObj)
                {
                    // A record already at the negative id with a user set means the object is
                    // taken, by someone else or by this user. One with UserId 0 is treated as a
                    // leftover and deleted below.
                    oldDbObj = LoadObjectInternalId(id, typeof(ObjectBase), false, false, obj.ObjectType, obj.Chapter.IChapter) as ObjectBase;
                    if (oldDbObj != null && oldDbObj.UserId != 0)
                    {
                        bool chck = true;
                        
                        if (chck)
                        {
                            if (oldDbObj != null && !(oldDbObj.UserId == CurrentUser.Id))
                            {
                                throw new Exception("Объект взят на изменение другим пользователем");
                            }
                            if (oldDbObj != null && oldDbObj.UserId == CurrentUser.Id)
                            {
                                throw new Exception("Объект уже взят вами на изменение");
                            }
                        }
                    }
                    // The base record is loaded with its data. After its id and user change it
                    // becomes the working copy.
                    oldDbObj = LoadObjectInternalId(-id, typeof(ObjectBase), true, false, obj.ObjectType, obj.Chapter.IChapter) as ObjectBase;
                    if (oldDbObj == null)
                        throw new Exception("Не найден объект для взятия на изменение");
                    // A top-level base already in Edit mode is edited without check-out, so it
                    // cannot be checked out.
                    if (oldDbObj != null && oldDbObj.EditMode == EditMode.Edit && oldDbObj.ParentObjId == 0)
                    {
                        throw new Exception("Объект редактируется без взятия на изменение");
                    }
                    if (check)
                    {
                        if (!oldDbObj.Permission.Edit)
                            throw new Exception("Настройка разрешений запрещает редактирование");
                        if (oldDbObj != null && oldDbObj.ParentObjId != 0)
                        {
                            throw new Exception("Объект входит в другой объект");
                        }
                        if (oldDbObj.Locked != 0)
                            throw new Exception("Объект заблокирован");
                    }
                    #region
                    string TableName = obj.TableName;
                    string documentsTable = null;
                    bool isCustom = false;
                    if (obj is Calculation.Database.Row)
                    {
                        if (((obj as Calculation.Database.Row).Chapter) != null)
                        {
                            documentsTable = DatabaseHelper.GetTableName((obj as Calculation.Database.Row).Chapter.IChapter);
                            var customTable = obj.Chapter.IChapter as ICustomTableChapter;
                            if (customTable != null && customTable.IsCustom)
                            {
                                TableName = documentsTable;
                                documentsTable = null;
                                isCustom = true;
                            }
                        }

                    }
                    ChapterElement chapter = null;
                    if (oldDbObj is Calculation.Database.Row)
                    {
                        chapter = (oldDbObj as Calculation.Database.Row).ChapterElement;
                    }
                    string textCommand;
                    // Leftovers under the negative id are removed: for ordinary chapters the child
                    // objects, links, properties and custom chapter and link tables, and for
                    // custom-table chapters the rows under it through DeleteRowsUnder.
                    if (!isCustom)
                    {
                        textCommand = "DELETE FROM Objects WHERE ParentObjId = @Id";
                        DbCommand command = LC.CreateCommand(textCommand, Connection);
                        command.Parameters.Add(CreateParam(DbType.Int32, "@Id", id));
                        command.ExecuteNonQuery1();
                        textCommand = "DELETE FROM Links WHERE ParentObjId = @Id";
                        command = LC.CreateCommand(textCommand, Connection);
                        command.Parameters.Add(CreateParam(DbType.Int32, "@Id", id));
                        command.ExecuteNonQuery1();
                        textCommand = "DELETE FROM Properties WHERE ParentObjId = @Id AND ParentType = @ParentType";
                        command = LC.CreateCommand(textCommand, Connection);
                        command.Parameters.Add(CreateParam(DbType.Int32, "@Id", id));
                        command.Parameters.Add(CreateParam(DbType.AnsiStringFixedLength, "@ParentType", DatabaseHelper.GetTableNameForObject(oldDbObj)));
                        command.ExecuteNonQuery1();
                    
                    if (chapter != null)
                        {
                            foreach (string chapterName in chapter.OptimizationOptions.LoadedChaptersList)
                            {
                                BaseChapter bChapter = (chapter as DBObject).Part.FindChapter(chapterName);
                                if (bChapter != null && bChapter.IsCustomTable)
                                {
                                    string tableCustom = DatabaseHelper.GetTableName(bChapter);
                                    textCommand = "DELETE FROM " + tableCustom + " WHERE ParentObjId = @Id";
                                    command = LC.CreateCommand(textCommand, Connection);
                                    command.Parameters.Add(CreateParam(DbType.Int32, "@Id", id));
                                    command.ExecuteNonQuery1();
                                }
                            }
                        }

                        if (chapter != null)
                        {

                            foreach (LinkTemplate linkTemplate in chapter.ConsistedChapters)
                            {
                                if (linkTemplate.IsCustomTable())
                                {
                                    string tableCustom = DatabaseHelper.GetTableName(linkTemplate);
                                    textCommand = "DELETE FROM " + tableCustom + " WHERE ParentObjId = @Id";
                                    command = LC.CreateCommand(textCommand, Connection);
                                    command.Parameters.Add(CreateParam(DbType.Int32, "@Id", id));
                                    command.ExecuteNonQuery1();
                                }
                            }
                        }
                    }
                    else
                        DeleteRowsUnder(id, oldDbObj.Chapter.IChapter);
                    textCommand = "DELETE FROM " + TableName + " WHERE Id = @Id";
                    DbCommand commandDelete = LC.CreateCommand(textCommand, Connection);
                    commandDelete.Parameters.Add(CreateParam(DbType.Int32, "@Id", id));
                    commandDelete.ExecuteNonQuery1();
                    #endregion
                    // a child row of a chapter edited in the base has no UserId column: its parent's copy holds it
                    if (!isCustom || LC.GetObjectLoadFields(obj.Chapter.IChapter as ICustomTableChapter).UserId)
                        SetUserId(newId, CurrentUser.Id, TableName, Connection);

                    // The loaded base object becomes the working copy, with a negative id, the
                    // current user and a negative parent id. It is saved as a new record without
                    // checks.
                    oldDbObj.UserId = CurrentUser.Id;
                    oldDbObj.Id = id;
                    oldDbObj.ParentObjId = -Math.Abs(oldDbObj.ParentObjId);
                    oldDbObj.IsNew = true;
                    SaveRow(oldDbObj, false, Connection, oldDbObj.Id, false);
                    oldDbObj.IsNew = false;

                    // Properties stored under the base id are copied onto the working copy. File
                    // properties are first checked out for the base clone.
                    BasePropertyList oldProperties = LoadProperties(newDBObj, 0, Connection);
                    BasePropertyList newProperties = LoadProperties(oldDbObj, 0, Connection);
                    newProperties.Parent = oldDbObj;
                    oldProperties.Parent = oldDbObj;
                    foreach (BaseProperty prop in oldProperties)
                    {
                        if (prop is FilePathProperty)
                        {
                            (prop as FilePathProperty).CheckOut(newDBObj);
                        }
                        SaveProperty(prop, false, Connection, newProperties);
                    }

                    // Ordinary chapters copy links in bulk through CheckOutLinks. Custom-table
                    // chapters reload each link of the base and save it as a negative-id link of
                    // the current user.
                    if (!isCustom)
                        CheckOutLinks(obj, newId);
                    else
                    {
                        LinkList dbLinks = LoadLinks(newId, Guid.Empty, oldDbObj.Chapter, 0, obj.ObjectType);
                        foreach (BaseLink lnk in dbLinks)
                        {
                            lnk.Row = oldDbObj;
                            lnk.Id = -Math.Abs(lnk.Id);
                            lnk.UserId = CurrentUser.Id;                            
                            SaveLink(lnk, false, true, Connection);
                        }
                    }
                    // Child rows of the base are checked out recursively without checks, each with
                    // the working copy as parent.
                    ObjectBaseList rows = LoadRows(newId, 0, ObjectType.Normal,  oldDbObj.Chapter.IChapter);
                    foreach (ObjectBase row in rows)
                    {
                        row.ParentObject = oldDbObj;
                        CheckOut(row, false);
                    }
                    if (!moveData && !(obj is RegistrRow))
                        historyService.AddToHistory(obj.ObjectId, "Взятие на изменение", "CheckOut", true);
                    ServerConnector.Instance.DeleteDBCacheObject(obj, this);
                }
                return oldDbObj;
            }
            finally
            {
                historyService.UnlockSave();
            }

        }

        // The rows under a copy taken for change of a chapter with a table of its own, with the rows under them: what a
        // check-out copied there or added.
        private void DeleteRowsUnder(int parentObjId, BaseChapter chapter)
        {
            // Depth first: the rows under a row are removed before the row itself, each from its
            // own chapter's table.
            foreach (ObjectBase row in LoadRows(parentObjId, 0, ObjectType.Normal, chapter))
            {
                DeleteRowsUnder(row.Id, row.Chapter.IChapter);
                DbCommand command = LC.CreateCommand("DELETE FROM " + DatabaseHelper.GetTableName(row.Chapter.IChapter) + " WHERE Id = @Id", Connection);
                command.Parameters.Add(CreateParam(DbType.Int32, "@Id", row.Id));
                command.ExecuteNonQuery1();
            }
        }

        /// <summary>
        /// Copies the base links to the working copy with one statement from QuerySelector. Then,
        /// for each link template of the chapter, it clears property rows of links under -id and
        /// runs the template's property statement. Returns false without the property step when the
        /// object has no Chapter.
        /// </summary>
        private bool CheckOutLinks(ObjectBase obj, int id)
        {
            List<DbParameter> parameters;
            string textCommand = QuerySelector.GetCheckOutLinksString(id, out parameters, CurrentUser.Id);
            DbCommand com = LC.CreateCommand(textCommand, Connection);
            com.Parameters.AddRange(parameters.ToArray());
            
            com.ExecuteNonQuery1();
            Chapter chapter = obj.Chapter as Chapter;
            if (chapter == null)
                return false;
            foreach (LinkTemplate link in chapter.ChapterElement.ConsistedChapters)
            {                
                string tableName = DatabaseHelper.GetTableName(link);
                string textCommandD = string.Format("DELETE FROM {0} WHERE ParentObjId IN (SELECT Id FROM Links WHERE Links.ParentObjId = @ParentObjId)", tableName);
                com = LC.CreateCommand(textCommandD, Connection);               
                // The subquery picks the links owned by the working copy, -id, so their property
                // rows are removed before the template's property statement writes new ones.
                com.Parameters.Add(CreateParam(DbType.Int32, "@ParentObjId", -id));
                com.ExecuteNonQuery1();
                textCommandD = QuerySelector.GetCheckOutLinksPropsString(id, link, out parameters, CurrentUser.Id);
                com = LC.CreateCommand(textCommandD, Connection);
                com.Parameters.AddRange(parameters.ToArray());
                com.ExecuteNonQuery1();
            }
            return true;
        }

        /// <summary>
        /// Moves links from the old id to the new one through one QuerySelector statement. It
        /// returns false and does nothing when the ids are equal.
        /// </summary>
        private bool CheckInLinks(ObjectBase obj, int oldId, int newId)
        {
            if (oldId == newId)
                return false;
            List < DbParameter > parameters;
            string textCommand = QuerySelector.GetCreateNewLinksString(oldId, newId, null, out parameters, CurrentUser.Id);
            DbCommand com = LC.CreateCommand(textCommand, Connection);
            com.Parameters.AddRange(parameters.ToArray());
            com.ExecuteNonQuery1();
            return true;
        }

        /// <summary>
        /// Отменить изменения в объекте
        /// </summary>
        /// <param name="obj">Объект</param>
        /// <returns>Возвращает объект</returns>
        public override ObjectBase UndoCheckOut(ObjectBase obj)
        {
            return UndoCheckOut(obj, true);
        }

        /// <summary>
        /// Throws away the current user's working copy. With check on, the base must exist, the
        /// caller must hold the copy or be an administrator, and the copy must be top-level. Child
        /// copies are undone first, then everything under the negative id and the copy itself is
        /// deleted, and the base's UserId is cleared. Returns the base, or null if it isn't found.
        /// </summary>
        private ObjectBase UndoCheckOut(ObjectBase obj, bool check)
        {
            historyService.LockSave();
            try
            {
                ServerConnector.Instance.DeleteDBCacheObject(obj, this);
                int id = -Math.Abs(obj.Id);
                ObjectBase oldDbObj = LoadObjectInternalId(id, typeof(ObjectBase), false, false, obj.ObjectType, obj.Chapter.IChapter) as ObjectBase;
                if (oldDbObj == null)
                {
                    throw new Exception("Не найден объект для отмены изменений");
                }
                string TableName = obj.TableName;
                string documentsTable = null;
                bool isCustom = false;
                if (obj is Row)
                {
                    if ((obj as Row).Chapter != null)
                    {
                        documentsTable = DatabaseHelper.GetTableName((obj as Row).Chapter.IChapter);
                        var customTable = (obj as Row).Chapter.IChapter as ICustomTableChapter;
                        if (customTable != null && customTable.IsCustom)
                        {
                            TableName = documentsTable;
                            documentsTable = null;
                            isCustom = true;
                        }
                    }
                }
                if (check)
                {
                    int baseObjId = Math.Abs(id);
                    ObjectBase baseObjectDb = LoadObjectInternalId(baseObjId, typeof(ObjectBase), false, false, obj.ObjectType, obj.Chapter.IChapter) as ObjectBase;
                    if (baseObjectDb == null)
                    {
                        throw new Exception("Не найден базовый объект для отмены изменений");
                    }
                    if (oldDbObj != null && ((oldDbObj.UserId != CurrentUser.Id) && !CurrentUser.IsAdmin))
                    {
                        throw new Exception("Объект взят на изменение другим пользователем");
                    }
                    if (oldDbObj != null && oldDbObj.ParentObjId != 0)
                    {
                        throw new Exception("Объект входит в другой объект");
                    }
                }
                // Ordinary chapters undo each child working copy recursively, while custom-table
                // chapters delete the rows under the copy through DeleteRowsUnder.
                if (!isCustom)
                {
                    ObjectBaseList rows = LoadRows(id, 0, ObjectType.Normal, oldDbObj.Chapter.IChapter);
                    foreach (ObjectBase row in rows)
                    {
                        row.ParentObject = oldDbObj;
                        UndoCheckOut(row, false);
                    }
                }
                else
                    DeleteRowsUnder(id, oldDbObj.Chapter.IChapter);
                string textCommand;
                if (!isCustom)
                {
                    textCommand = "DELETE FROM Objects WHERE ParentObjId = @Id";
                    DbCommand command1 = LC.CreateCommand(textCommand, Connection);
                    command1.Parameters.Add(CreateParam(DbType.Int32, "@Id", id));
                    command1.ExecuteNonQuery1();
                    textCommand = "DELETE FROM Links WHERE ParentObjId = @Id";
                    command1 = LC.CreateCommand(textCommand, Connection);
                    command1.Parameters.Add(CreateParam(DbType.Int32, "@Id", id));
                    command1.ExecuteNonQuery1();
                    textCommand = "DELETE FROM Properties WHERE ParentObjId = @Id AND ParentType = @ParentType";
                    command1 = LC.CreateCommand(textCommand, Connection);
                    command1.Parameters.Add(CreateParam(DbType.Int32, "@Id", id));
                    command1.Parameters.Add(CreateParam(DbType.AnsiStringFixedLength, "@ParentType", DatabaseHelper.GetTableNameForObject(oldDbObj)));
                    command1.ExecuteNonQuery1();

                    ChapterElement chapter = null;
                    if (oldDbObj is Calculation.Database.Row)
                    {
                        chapter = (oldDbObj as Calculation.Database.Row).ChapterElement;
                    }
                    if (chapter != null)
                    {
                        foreach (string chapterName in chapter.OptimizationOptions.LoadedChaptersList)
                        {
                            BaseChapter bChapter = (chapter as DBObject).Part.FindChapter(chapterName);
                            if (bChapter != null && bChapter.IsCustomTable)
                            {
                                string tableCustom = DatabaseHelper.GetTableName(bChapter);
                                textCommand = "DELETE FROM " + tableCustom + " WHERE ParentObjId = @Id";
                                command1 = LC.CreateCommand(textCommand, Connection);
                                command1.Parameters.Add(CreateParam(DbType.Int32, "@Id", id));
                                command1.ExecuteNonQuery1();
                            }
                        }
                    }

                    if (chapter != null)
                    {

                        foreach (LinkTemplate linkTemplate in chapter.ConsistedChapters)
                        {
                            if (linkTemplate.IsCustomTable())
                            {
                                string tableCustom = DatabaseHelper.GetTableName(linkTemplate);
                                textCommand = "DELETE FROM " + tableCustom + " WHERE ParentObjId = @Id";
                                command1 = LC.CreateCommand(textCommand, Connection);
                                command1.Parameters.Add(CreateParam(DbType.Int32, "@Id", id));
                                command1.ExecuteNonQuery1();
                            }
                        }
                    }
                }
                textCommand = "DELETE FROM " + TableName + " WHERE Id = @Id";
                DbCommand command = LC.CreateCommand(textCommand, Connection);
                command.Parameters.Add(CreateParam(DbType.Int32, "@Id", id));
                command.ExecuteNonQuery1();
                // The base is reloaded after the deletes, and its UserId is set back to 0 in the
                // table, which frees it for other users.
                ObjectBase Obj = LoadObjectInternalId(-id, typeof(ObjectBase), true, false, obj.ObjectType, obj.Chapter.IChapter) as ObjectBase;
                if (Obj != null)
                {
                    Obj.UserId = 0;
                    SetUserId(Obj.Id, Obj.UserId, TableName, Connection);
                }
                if (!moveData && !(obj is RegistrRow))
                    historyService.AddToHistory(obj.ObjectId, "Отмена изменений", "UndoCheckOut", true);
                ServerConnector.Instance.DeleteDBCacheObject(obj, this);
                return Obj;
            }
            finally
            {
                historyService.UnlockSave();
            }
        }

        /// <summary>
        /// Удалить свойство объекта
        /// </summary>
        /// <param name="prop">Свойство объекта</param>
        /// <returns>True - при успешном завершении, False в случае ошибки</returns>
        public override bool DeleteProperty(BaseProperty prop)
        {
            // A property with ParentId 0 gets a new empty Row as its parent, so no lookup is made.
            // A parent flagged Deleted sends the delete to Connection1; any other parent uses the
            // main connection.
            if (prop.ParentId == 0)
            {
                prop.Parent = new Row();
            }
            DBObject obj = null;
            if (prop.Parent != null) 
                obj = prop.Parent;
            else
            {
                 obj = LoadObject(prop.ParentId, typeof(ObjectBase), false, prop.Chapter);
            }
            if (obj == null)
                throw new Exception("Не найден родитель для свойства " + prop.ParentId.ToString() + " " + Convert.ToString(prop.Chapter));
            prop.Parent = obj;
            if (obj.Deleted)
                return DeleteProperty(prop, true, Connection1, null);
            else
                return DeleteProperty(prop, true, Connection, null);
        }
      

        /// <summary>
        /// Сохранить свойство объекта
        /// </summary>
        /// <param name="prop">Свойство объекта</param>
        /// <returns>True - при успешном завершении, False в случае ошибки</returns>
        public override bool SaveProperty(BaseProperty prop)
        {
            // Same parent resolution as DeleteProperty: ParentId 0 gets a new empty Row, and a
            // Deleted parent sends the save to Connection1.
            if (prop.ParentId == 0)
            {
                prop.Parent = new Row();
            }
            DBObject obj = null;
            if (prop.Parent != null)
                obj = prop.Parent;
            else
            {
                obj = LoadObject(prop.ParentId, typeof(ObjectBase), false, prop.Chapter);
            }
            if (obj == null)
                throw new Exception("Не найден родитель для свойства " + prop.ParentId.ToString() + " " + Convert.ToString(prop.Chapter));
            prop.Parent = obj;
            if (obj.Deleted)
                return SaveProperty(prop, true, Connection1, null);
            else
                return SaveProperty(prop, true, Connection, null);
        }

        /// <summary>
        /// Сохранение данных калькуляций
        /// </summary>
        /// <param name="parent">Сохраняемый объект данных калькуляций</param>
        /// <param name="connection">Соединение с БД</param>
        /// <returns>Результат выполнения True - выполнено, False - не выполнено</returns>
        private bool SaveProperties(IElementWithProperties parent, DbConnection connection)
        {
            // Writes all saveable property values of a row or link into its chapter's or
            // template's property table, one row per parent keyed by ParentObjId. A parent without
            // templates counts as saved; one without such a table returns false.
            if (parent.PropertiesTemplates.Count == 0)
                return true;
            string tableName = "";
            int id = (parent as DBObject).Id;
            if (parent is Row && (parent as Row).ChapterElement != null)
                tableName = DatabaseHelper.GetTableName(((parent as ObjectBase).Chapter as Chapter).ChapterElement);
            if (parent is Link && (parent as Link).LinkTemplate != null)
                tableName = DatabaseHelper.GetTableName((parent as Link).LinkTemplate);
            if (tableName != "")
            {
                StringBuilder sql = new StringBuilder();
                sql.Append("SELECT ParentObjId FROM ");
                sql.Append(tableName);
                sql.Append(" WHERE ParentObjId = @ParentObjId");
                string textCommand = sql.ToString();
                // An existing row for the parent decides between UPDATE and INSERT.
                bool isRow = false;
                using (DbCommand command = LC.CreateCommand(textCommand, connection))
                {
                    command.Parameters.Add(CreateParam(DbType.Int32, "@ParentObjId", id));
                    using (DbDataReader reader = command.ExecuteReader1())
                    {
                        isRow = reader.Read();
                        reader.Close();
                    }
                }
                using (DbCommand commandProperty = LC.CreateCommand())
                {
                    commandProperty.Connection = connection;
                    if (isRow)
                    {
                        commandProperty.Parameters.Clear();
                        StringBuilder sqlK = new StringBuilder();
                        sqlK.Append("UPDATE `");
                        sqlK.Append(tableName);
                        sqlK.Append("` SET `ParentObjID` = @ParentObjID");
                        commandProperty.Parameters.Add(CreateParam(DbType.Int32, "@ParentObjID", (parent as DBObject).Id));
                        // Each saveable template adds its value column and a flags column ending
                        // in _F. When SaveLinkCaptions is set, it also adds a caption column
                        // ending in _C. For example, Price gives Price, Price_F and Price_C.
                        foreach (PropertyTemplate template in parent.PropertiesTemplates)
                        {
                            string propName = template.Name;
                            object objValue = parent.GetDBValue(propName);
                            if (template != null && template.Saveble)
                            {
                                sqlK.Append(", ");
                                sqlK.Append(propName);
                                sqlK.Append(" = ");
                                string parName = "@" + propName;
                                sqlK.Append(parName);
                                DbParameter par = LocalConnectorHelper.CreateParam(parName, objValue);
                                commandProperty.Parameters.Add(par);
                                PropertyFlags flags = parent.GetPropertyFlags(propName);
                                // ValueNotFound and PropertyChanged are cleared from the flags
                                // before they are stored, so neither is ever written.
                                flags = (PropertyFlags)FlagsHelper.ResetFlag(flags, PropertyFlags.ValueNotFound);
                                flags = (PropertyFlags)FlagsHelper.ResetFlag(flags, PropertyFlags.PropertyChanged);
                                objValue = (int)flags;
                                sqlK.Append(", ");
                                string srflags = propName + "_F";
                                sqlK.Append(srflags);
                                sqlK.Append(" = ");
                                parName = "@" + srflags;
                                sqlK.Append(parName);
                                par = LocalConnectorHelper.CreateParam(parName, objValue);
                                commandProperty.Parameters.Add(par);
                                if (template.SaveLinkCaptions)
                                {
                                    objValue = parent.GetPropertyCaption(propName);
                                    string srCaption = string.Format("{0}_C", propName);
                                    sqlK.Append(", ");
                                    sqlK.Append(srCaption);
                                    sqlK.Append(" = ");
                                    parName = "@" + srCaption;
                                    sqlK.Append(parName);
                                    par = LocalConnectorHelper.CreateParam(parName, objValue);
                                    commandProperty.Parameters.Add(par);
                                }
                            }
                        }
                        sqlK.Append(" WHERE `ParentObjID` = @ParentObjID");

                        textCommand = sqlK.ToString();
                    }
                    else
                    {
                        commandProperty.Parameters.Clear();
                        StringBuilder sqlk = new StringBuilder();
                        StringBuilder param = new StringBuilder();

                        sqlk.Append("INSERT INTO `");
                        sqlk.Append(tableName);
                        sqlk.Append("` (ParentObjID ");

                        param.Append(" VALUES (@ParentObjID ");

                        commandProperty.Parameters.Add(CreateParam(DbType.Int32, "@ParentObjID", (parent as DBObject).Id));
                        foreach (PropertyTemplate template in parent.PropertiesTemplates)
                        {
                            string propName = template.Name;
                            object objValue = parent.GetDBValue(propName);
                            // The INSERT leaves out properties whose value is null, so those
                            // columns are not set, while the UPDATE writes every saveable
                            // property.
                            if (template != null && objValue != null && template.Saveble)
                            {
                                sqlk.Append(", ");
                                sqlk.Append(propName);

                                string parName = "@" + propName;
                                
                                param.Append(", ");
                                param.Append(parName);
                                DbParameter par = LocalConnectorHelper.CreateParam(parName, objValue);
                                commandProperty.Parameters.Add(par);
                                PropertyFlags flags = parent.GetPropertyFlags(propName);
                                flags = (PropertyFlags)FlagsHelper.ResetFlag(flags, PropertyFlags.ValueNotFound);
                                flags = (PropertyFlags)FlagsHelper.ResetFlag(flags, PropertyFlags.PropertyChanged);
                                objValue = (int)flags;


                                string srflags = propName + "_F";

                                sqlk.Append(", ");
                                sqlk.Append(srflags);

                                parName = "@" + srflags;
                                param.Append(", ");
                                param.Append(parName);
                                par = LocalConnectorHelper.CreateParam(parName, objValue);
                                commandProperty.Parameters.Add(par);
                                
                                if (template.SaveLinkCaptions)
                                {
                                    objValue = parent.GetPropertyCaption(propName);
                                    string srCaption = propName + "_C";                                    
                                    sqlk.Append(", ");
                                    sqlk.Append(srCaption);

                                    parName = "@" + srCaption;
                                    param.Append(", ");
                                    param.Append(parName);
                                    par = LocalConnectorHelper.CreateParam(parName, objValue);
                                    commandProperty.Parameters.Add(par);
                                }
                            }
                        }
                        sqlk.Append(')');
                        param.Append(')');
                        sqlk.Append(param.ToString());
                        textCommand = sqlk.ToString();
                    }
                    commandProperty.CommandText = LC.SetCommandText(textCommand);
                    commandProperty.ExecuteNonQuery1();
                    return true;
                }
            }
            else
                return false;
        }

        /// <summary>
        /// Загрузка объекта
        /// </summary>
        /// <param name="userId">Ид пользователя</param>
        /// <param name="password">Пароль</param>
        /// <returns>Объект</returns>
        public override User LoadUser(int userId, string password)
        {
            return LoadUser(userId, password, true);
        }

        /// <summary>
        /// Reads one Users row by id, group records included, or returns null when none matches.
        /// </summary>
        internal User LoadUser(int userId, string password, bool check)
        {
            using (DbCommand command = LC.CreateCommand())
            {
                string textCommand = "";
                command.Parameters.Add(CreateParam(DbType.Int32, "@Id", userId));
                textCommand = "SELECT * FROM Users WHERE Id = @Id";
                command.Connection = Connection;
                command.CommandText = LC.SetCommandText(textCommand);
                using (DbDataReader reader = command.ExecuteReader1())
                {
                    if (reader.Read())
                    {
                        User user = LoadUser(reader, true);
                        if (check && !(user is UsersGroup))
                        {
                        }
                        reader.Close();
                        return user;
                    }
                    else
                        return null;
                }
            }
        }
        /// <summary>
        /// Загрузка объекта
        /// </summary>
        /// <param name="caption">Имя пользователя</param>
        /// <param name="password">Пароль</param>
        /// <returns>Объект</returns>

        public override User LoadUser(string caption, string password)
        {
            return LoadUser(caption, password, true);
        }

        /// <summary>
        /// Finds a user by Caption, skipping group records (GroupId 0). If several rows match, the
        /// first one read wins.
        /// </summary>
        internal User LoadUser(string caption, string password, bool check)
        {            
            using (DbCommand command = LC.CreateCommand())
            {
                string textCommand = "";
                command.Parameters.Add(CreateParam(DbType.AnsiStringFixedLength, "@caption", caption));
                textCommand = "SELECT * FROM Users WHERE Caption = @caption AND GroupId <> 0";
                command.Connection = Connection;
                command.CommandText = LC.SetCommandText(textCommand);
                using (DbDataReader reader = command.ExecuteReader1())
                {
                    if (reader.Read())
                    {
                        User user = LoadUser(reader, true);
                        if (check )
                        {
                        }
                        reader.Close();
                        return user;
                    }
                    else
                        return null;
                }
            }            
        }

        /// <summary>
        /// Maps the current reader row to a User, or to a UsersGroup when GroupId is 0. Each column
        /// is read only if it is present. A null password becomes an empty string, and a null
        /// permission blob becomes a new Permissions for the object.
        /// </summary>
        internal User LoadUser(DbDataReader reader, bool loadData)
        {            
            User obj = null;
            int columnIndex = ColumnIndexByReaderName(reader, "GroupId");
            if (columnIndex != -1)
            {
                int groupId = reader.GetInt32(columnIndex);
                if (groupId == 0)                
                    obj = new UsersGroup();
                else                
                    obj = new User();
                obj.GroupId = groupId;
            }
            obj.Connector = this;
            columnIndex = ColumnIndexByReaderName(reader, "Id");
            if (columnIndex != -1)
            {
                int id = reader.GetInt32(columnIndex);
                obj.Id = id;
            }
            columnIndex = ColumnIndexByReaderName(reader, "Password");
            if (columnIndex != -1)
            {
                string pass = "";
                object o = reader.GetValue(columnIndex);
                if (!(o is DBNull))
                    pass = (string)o; 
                obj.Password = pass;
            }
            columnIndex = ColumnIndexByReaderName(reader, "Caption");
            if (columnIndex != -1)
            {
                string caption = reader.GetString(columnIndex);
                obj.UserCaption = caption;
            }
            columnIndex = ColumnIndexByReaderName(reader, "Active");
            if (columnIndex != -1)
            {
                bool res = reader.GetBoolean(columnIndex);
                obj.Active = res;
            }
            if (loadData)
            {}
            columnIndex = ColumnIndexByReaderName(reader, "Permission");
            if (columnIndex != -1)
            {
                object o = reader.GetValue(columnIndex);
                if (o is DBNull)
                    obj.AssignPermission(new Permissions(obj));
                else
                {
                    byte[] buffer = (byte[])o;
                    obj.AssignPermission(Permissions.SetObject(buffer));

                }
            }
            return obj;
        }

        /// <summary>
        /// Загрузить объекты
        /// </summary>
        /// <returns>Объекты</returns>
        public override DBObjectList LoadUsers()
        {
            return LoadUsers(true);
        }

        internal DBObjectList LoadUsers(bool check)
        {
            DBObjectList res = new DBObjectList();
            using (DbCommand command = LC.CreateCommand())
            {
                string textCommand = "";
                textCommand = "SELECT * FROM Users";
                command.Connection = Connection;
                command.CommandText = LC.SetCommandText(textCommand);
                using (DbDataReader reader = command.ExecuteReader1())
                {
                    while (reader.Read())
                    {
                        User user = LoadUser(reader, true);
                        if (check)
                        {
                            // Without UsersEdit permission, the current user sees other users'
                            // passwords blanked; their own password stays.
                            if (!CurrentUser.Permission.UsersEdit)
                            {
                                if (user.Id != CurrentUser.Id)
                                    user.Password = string.Empty;
                            }
                        }
                        res.Add(user);
                    }
                    reader.Close();
                }
            }
            return res;
        }

        public override bool SaveUser(User user)
        {
            return SaveUser(user, true);
        }

        /// <summary>
        /// Inserts or updates one Users row. Turning a user into a group, with GroupId going from
        /// non-zero to 0, is logged and refused.
        /// </summary>
        internal bool SaveUser(User user, bool check)
        {
            user.Connector = this;
            string SQL;
            User oldUser = LoadUser(user.Id, user.Password, false);
            if (oldUser != null && oldUser.GroupId != 0 && user.GroupId == 0)
            {
                LogManager.Add("GroupId", false);
                throw new Exception("GroupId");
            }
            if (oldUser == null)
            {
                SQL = "INSERT INTO `Users` (`Id`, `Object`, `Properties`, `Active`, `GroupId`, `Password`, `Caption`, `Permission`)" +
                "VALUES (@Id, @Object, @Properties, @Active, @GroupId, @Password, @Caption, @Permission)";
            }
            else
            {
                SQL = "UPDATE `Users` SET `Id` = @Id, `Object` = @Object, `Properties` = @Properties, `Active` = @Active, `GroupId` = @GroupId," +
                    " `Password` = @Password, `Caption` = @Caption, `Permission` = @Permission WHERE ((`Id` = @Id))";
            }

            // With check on, someone who is not an administrator, or who lacks UsersEdit, may only
            // update their own stored record.
            if (check)
            {
                if (!CurrentUser.IsAdmin && (CurrentUser.Id != user.Id || oldUser == null))
                    throw new Exception("Не администратору запрещено редактировать пользователей");
                if (!CurrentUser.Permission.UsersEdit && (CurrentUser.Id != user.Id || oldUser == null))
                {                   
                    throw new Exception("Настройка разрешений запрещает редактирование пользователей");                    
                }
            }

            byte[] fd = new byte[0];
            User objForEdit = user;
            // Unless the current user is an administrator with UsersEdit, the id, Active, GroupId,
            // password, caption and permissions come from the stored record, so such a save
            // changes only the object and properties blobs. For example, a user changing their own
            // password through this call keeps the stored one.
            if (check && (!CurrentUser.Permission.UsersEdit || !CurrentUser.IsAdmin))
            {
                objForEdit = oldUser;
            }
            if (user is Calculation.Interfaces.IObject)
                fd = (user as Calculation.Interfaces.IObject).GetObject();
            DbCommand command = LC.CreateCommand(SQL, Connection);
            command.Parameters.Add(CreateParam(DbType.Int32, "@Id", objForEdit.Id));
            command.Parameters.Add(CreateParam(DbType.Binary, "@Object", fd));
            fd = user.SaveProperties();
            command.Parameters.Add(CreateParam(DbType.Binary, "@Properties", fd));
            command.Parameters.Add(CreateParam(DbType.Boolean, "@Active", objForEdit.Active));
            command.Parameters.Add(CreateParam(DbType.Int32, "@GroupId", objForEdit.GroupId));
            command.Parameters.Add(CreateParam(DbType.AnsiStringFixedLength, "@Password", objForEdit.Password));
            command.Parameters.Add(CreateParam(DbType.AnsiStringFixedLength, "@Caption", objForEdit.UserCaption));
            command.Parameters.Add(CreateParam(DbType.Binary, "@Permission", objForEdit.Permission.GetObject()));
            command.ExecuteNonQuery1();
            // When the saved record is the current user's, their group is reloaded. Afterwards the
            // schema refreshes its user list.
            if (objForEdit.Id == CurrentUser.Id && CurrentUser.GroupId > 0)
                {
                CurrentUser.Group = LoadUser(CurrentUser.GroupId, "") as UsersGroup;                
            }
            DataSchema.Instance.UpdateAllUsers();
            return true;
        }

        public void BeforeQuery()
        {
        }

        /// <summary>
        /// Заблокировать объект
        /// </summary>
        /// <param name="obj">Объект</param>
        /// <returns>True - при успешном завершении, False в случае ошибки</returns>
        public override bool LockRow(ObjectBase obj)
        {
            // Locked holds the id of the user who locked the object. Locking needs Locking and
            // Edit permission on a stored object that is not taken, deleted or already locked. The
            // journal entry follows the save.
            BeforeQuery();            
            historyService.LockSave();
            try
            {
                obj = LoadObject(obj.Id, typeof(ObjectBase), true, true, obj.Chapter) as ObjectBase;
                if (obj == null)
                    throw new Exception("Не найден объект");
                if (!obj.Permission.Locking)
                    throw new Exception("Настройка разрешений запрещает заблокировать объект");
                if (!obj.Permission.Edit)
                    throw new Exception("Настройка разрешений запрещает редактировать объект");
                if (obj.UserId != 0)
                    throw new Exception("Невозможно заблокировать объект взятый на изменение");
                if (obj.Deleted)
                    throw new Exception("Невозможно заблокировать удаленный объект");
                if (obj.Locked != 0)
                    throw new Exception("Невозможно заблокировать заблокированный объект");
                obj.Locked = CurrentUser.Id;
                SaveRow(obj, false, Connection, obj.Id, false);
                if (!moveData && !(obj is RegistrRow))
                    historyService.AddToHistory(obj.ObjectId, "Блокировка объекта", "LockRow", true);
                return true;
            }
            finally
            {
                historyService.UnlockSave();
            }
        }

        /// <summary>
        /// Разблокировать объект
        /// </summary>
        /// <param name="obj">Объект</param>
        /// <returns>True - при успешном завершении, False в случае ошибки</returns>
        public override bool UnLockRow(ObjectBase obj)
        {
            // Unlocking needs the same permissions, on an object that is not taken or deleted and
            // is currently locked. The save runs with checks off, since a checked save refuses a
            // stored row whose Locked is set.
            BeforeQuery();
            historyService.LockSave();
            try
            {
                obj = LoadObject(obj.Id, typeof(ObjectBase), true, true, obj.Chapter) as ObjectBase;
                if (obj == null)
                    throw new Exception("Не найден объект");
                if (!obj.Permission.Locking)
                    throw new Exception("Настройка разрешений запрещает разблокировать объект");
                if (!obj.Permission.Edit)
                    throw new Exception("Настройка разрешений запрещает редактировать объект");
                if (obj.UserId != 0)
                    throw new Exception("Невозможно разблокировать объект взятый на изменение");
                if (obj.Deleted)
                    throw new Exception("Невозможно разблокировать удаленный объект");
                if (obj.Locked == 0)
                    throw new Exception("Невозможно разблокировать разблокированный объект");
                obj.Locked = 0;
                SaveRow(obj, false, Connection, obj.Id, false);
                if (!moveData && !(obj is RegistrRow))
                    historyService.AddToHistory(obj.ObjectId, "Разблокировка объекта", "UnLockRow", true);
                return true;
            }
            finally
            {
                historyService.UnlockSave();
            }
        }

        /// <summary>
        /// Services that derive from MarshalByRefObject are published through .NET Remoting the
        /// first time they are handed out, when they have no object URI yet, so they can be passed
        /// out by reference. Other services are returned as they are.
        /// </summary>
        protected override object GetService(Type type)
        {
            object res = Services.GetService(type);
            if (res is System.MarshalByRefObject)
            {
                System.MarshalByRefObject obj = res as System.MarshalByRefObject;
                if(obj == null)
                obj = global::Service.ServiceProvider.GetService(type) as System.MarshalByRefObject;
                if (obj != null)
                    if (System.Runtime.Remoting.RemotingServices.GetObjectUri(obj) == null)
                        System.Runtime.Remoting.RemotingServices.Marshal(obj, null, type);
                return obj;
            }
            else
                return res;
        }

        #endregion
    }
}
