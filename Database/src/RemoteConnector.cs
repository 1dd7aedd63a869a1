/*
 * Routes every database operation of the IDatabaseConnector contract either to a local connector
 * (when ServerMode is set, or when local access is enabled and the local connector is connected)
 * or to a remote IRemoteServer reached through a Zyan TCP duplex proxy. Each remote call goes
 * through ExecuteWait, which reads ConnectionGuid (pushing the current part id to the server when
 * it has changed), runs the call, points the returned object at this connector, and on a
 * connection error lets CheckConnection reconnect before running the call again. Connect hashes
 * the password, obtains the session guid, checks client against server versions (restarting the
 * application on mismatch) and configures the local connector with the server's connection
 * settings. Row, link and object operations wrap the transfer with chapter or link-template script
 * hooks and change notifications. Objects of chapters flagged CacheClient are served from and
 * stored into a client-side cache as clones.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using Calculation.BaseControls;
using Calculation.Database.Interfaces;
using Calculation.Database.Service;
using Calculation.Interfaces;
using Calculation.Service;
using ScriptDotNet;
using Service;
using Zyan.Communication;
using Zyan.Communication.Protocols.Tcp;

namespace Calculation.Database
{
    /// <summary>
    /// One instance holds the client session: the connection guid, the hashed credentials used for
    /// automatic reconnection, the last part id sent to the server, a lazily built client cache and
    /// a small dictionary of services registered locally.
    /// </summary>
    public class RemoteConnector : IDatabaseConnector, IDisposable, IBatchSaveService
    {
        /// <summary>
        /// Created on first use through the DBCache property; every access in the class goes
        /// through that property, so it is never read while still null.
        /// </summary>
        ClientDBCache dBCache;

        /// <summary>
        /// The local connector is stored before Init runs, so an override of Init can already use
        /// Local.
        /// </summary>
        public RemoteConnector(IDatabaseConnector localConnector)
        {
            local = localConnector;
            Init();
        }

        /// <summary>
        /// Virtual and called from the constructor, so an override runs before any derived
        /// constructor body; the QueryBuilder and the DataCollectorManager both receive this
        /// connector, so queries and collected data route back through it.
        /// </summary>
        protected virtual void Init()
        {
            connectorData = new DatabaseConnectorData();
            connectorData.ScriptManager = Calculation.Database.Service.ScriptManager.Instance;
            connectorData.ReportManager = ServiceProvider.GetService<IReportManager>();
            connectorData.FormManager = ServiceProvider.GetService<global::Interfaces.IFormManager>();
            connectorData.DialogManager = ServiceProvider.GetService<global::Interfaces.IDialogManager>();
            connectorData.QueryBuilder = new QueryBuilder(this);
            connectorData.Log = LogManager.Instance;
            // Registered in the local dictionary, so GetService finds it first and never asks the
            // server or the local connector for this type.
            AddService(typeof(DataCollectorManager), new DataCollectorManager() { Connector = this });
        }

        /// <summary>
        /// Lazily creates the client cache on first access, so callers, including Dispose, never
        /// see null.
        /// </summary>
        public ClientDBCache DBCache
        {
            get
            {
                if (dBCache == null)
                    dBCache = new ClientDBCache(-1);
                return dBCache;
            }
        }

        #region IDatabaseConnector Members

        /// <summary>
        /// Builds the table name from the chapter's part id and type; for PartId 2 and Type Doc the
        /// result is CH_2_Doc.
        /// </summary>
        public static string GetTableName(BaseChapter chap)
        {
            return "CH_" + chap.PartId + "_" + chap.Type;
        }

        /// <summary>
        /// Both halves come from the link template: the parent chapter supplies the part id and
        /// first type, the child chapter the second type; parent PartId 2, type Doc and child type
        /// Item give LINK_2_Doc_Item.
        /// </summary>
        public static string GetTableName(LinkTemplate lt)
        {
            return "LINK_" + lt.ParentChapter.PartId + "_" + lt.ParentChapter.Type + "_" + lt.ChildChapter.Type;
        }

        /// <summary>
        /// Returns null in ServerMode, where every operation is expected to go to Local; in client
        /// mode the Zyan branch is taken because the ZyanMode getter returns true.
        /// </summary>
        private IRemoteServer GetMyService()
        {
            if (ServerMode)
                return null;
            bool fl = false;
            firstTime = false;
            if (!ZyanMode)
                return Activator.GetObject(typeof(IRemoteServer), string.Format("tcp://{0}:{1}/IRemoteServer", ApplicationOptions.Address, ApplicationOptions.Port)) as IRemoteServer;
            else
            {
                // A new proxy is created over the shared static ZyanConnection on each call; the
                // connection itself is reused until CheckConnection disposes it.
                return ZyanConnection.CreateProxy<IRemoteServer>();
            }
        }

        IRemoteServer _server;

        /// <summary>
        /// Not cached: each read of this property calls GetMyService and so builds a fresh proxy,
        /// which lets a connection rebuilt by CheckConnection take effect on the next access.
        /// </summary>
        public IRemoteServer server
        {
            get
            {
                return GetMyService();
            }
        }

        /// <summary>
        /// The value is read from the server for the current session on each access; assignments
        /// have no effect, and the same holds for ConnectionStringDeleted and DataBaseType below.
        /// </summary>
        public virtual string ConnectionString
        {
            get
            {
                return server.ConnectionString(ConnectionGuid);
            }
            set
            {
            }
        }

        public virtual string ConnectionStringDeleted
        {
            get
            {
                return server.ConnectionStringDeleted(ConnectionGuid);
            }
            set
            {
            }
        }

        public virtual DBType DataBaseType
        {
            get
            {
                return server.DataBaseType(ConnectionGuid);
            }
            set
            {
            }
        }

        /// <summary>
        /// селектор конечных точек клиента
        /// </summary>
        private static ZyanConnection ZyanConnection
        {
            // Shared by all instances through a static field; it is built on first access and
            // rebuilt after CheckConnection disposes it and sets the field to null.
            get
            {
                if (connection == null)
                {
                    var clientProtocol = new TcpDuplexClientProtocolSetup();

                    var port = ApplicationOptions.Port + 101;
                    var address = ApplicationOptions.Address;
                    var selectorUrl = $"tcpex://{address}:{port}/RemoteZyanServer"; // указываеим адрес селектора
                    connection = new ZyanConnection(selectorUrl, clientProtocol);
                }

                return connection;
            }
        }

        private static bool zyanMode = true;

        private static bool ZyanMode
        {
            get => true;
            set => zyanMode = value;
        }

        /// <summary>
        /// Static, so a reconnect triggered by any connector instance replaces the connection for
        /// all of them.
        /// </summary>
        static ZyanConnection connection = null;
        /// <summary>
        /// When true, this connector behaves as the server-side wrapper and forwards calls to Local
        /// instead of a remote proxy.
        /// </summary>
        bool serverMode = false;

        /// <summary>
        /// Коннектор на серверной стороне
        /// </summary>
        public IDatabaseConnector Local
        {
            get => local;
        }

        /// <summary>
        /// Empty until Connect succeeds; CheckConnection only attempts to reconnect when this is
        /// non-empty, and the ConnectionGuid getter only synchronises the part id in that case.
        /// </summary>
        private Guid connectionGuid;
        IDatabaseConnector local = null;
        /// <summary>
        /// Last part id pushed to the server; int.MinValue differs from any real id and from -1, so
        /// the first read of ConnectionGuid after a guid is set always sends the part id.
        /// </summary>
        int serverPartId = int.MinValue;

        public void BeforeQuery()
        {
        }
        public void BeforeUpdateQuery()
        {
        }

        /// <summary>
        /// A row class of a part is not sent with a chapter: the server binds Part_&lt;id&gt; by name to the copy loaded
        /// first, which lacks the chapters added since; the chapter gives the server the row's class.
        /// </summary>
        private static Type TypeToSend(Type type, BaseChapter chapter)
        {
            if (type != null && chapter != null && type.Assembly.GetName().Name.StartsWith("Part_"))
                return null;
            return type;
        }

        /// <summary>
        /// Decides whether loads may be served by the local connector: always in ServerMode,
        /// otherwise only when the application option is on and Local exists and reports itself
        /// connected, which is evaluated on each read.
        /// </summary>
        private bool LocalAccess
        {
            get
            {
                if (ServerMode)
                    return true;
                return ApplicationOptions.LocalAccess && Local != null && Local.Connected;
            }
        }

        private Version lastServerVersion = null;

        /// <summary>
        /// Handles only connection-type failures: socket errors, NotFoundConnectionException
        /// (directly or wrapped in TargetInvocationException) and Zyan InvalidSessionException; any
        /// other exception is rethrown at once. For handled ones it loops until the server confirms
        /// the session or a reconnect completes, then returns so the caller can repeat its call.
        /// </summary>
        public void CheckConnection(Exception ex1)
        {
            bool fl = false;
            bool fl5 = false;
            // The same four cases are later caught individually inside the loop, so a failure that
            // passes this filter is logged once here and then dealt with by the retry loop.
            if (ex1 is System.Net.Sockets.SocketException
                    || (ex1 is System.Reflection.TargetInvocationException && ex1.InnerException is NotFoundConnectionException)
                    || ex1 is NotFoundConnectionException
                    || ex1 is Zyan.Communication.InvalidSessionException)
            {
                LogManager.Add(ex1);
            }
            else
            {
                throw ex1;
            }

            // Without a session guid there is nothing to restore, so the method returns after
            // logging and the caller's retry proceeds without reconnecting.
            if (connectionGuid != Guid.Empty)
            {
                while (!fl)
                {
                    // The ping service is optional; without it the loop goes straight to asking
                    // the server.
                    var ping = ServiceProvider.GetService<IPing>();
                    if (ping != null)
                    {

                        bool res2 = ping.Ping(ApplicationOptions.Address, 100);
                        if (!res2)
                        {
                            Wait.ShowWaitForm("Сервер не найден в сети");
                            fl5 = true;
                            // On mobile an unreachable address makes the loop wait 100 ms and ping
                            // again without calling the server; on other platforms the wait form
                            // is shown and the server call is attempted anyway.
                            if (ApplicationOptions.Platform == Platform.Mobile)
                            {
                                LogManager.Add("Сервер не пингуется "+ApplicationOptions.Address, false);
                                Thread.Sleep(100);
                                continue;
                            }
                        }
                    }

                    try
                    {
                        // If the server still knows the session nothing is redone; otherwise
                        // Connect runs again with the stored caption and already-hashed password,
                        // which is why ismd5 is true here.
                        if (!server.Connected(connectionGuid))
                        {
                            Connect(userCaption, password, true);
                        }
                        fl = true;
                    }
                    catch (System.Net.Sockets.SocketException ex)
                    {
                        LogManager.Add(ex);

                        Wait.ShowWaitForm("Потеряна связь с сервером");
                        fl5 = true;
                        Thread.Sleep(500);
                    }
                    catch (System.Reflection.TargetInvocationException ex)
                    {
                        // A missing connection on the server means the Zyan connection itself is
                        // stale, so it is disposed and cleared so the ZyanConnection getter builds
                        // a new one before Connect opens a new session; other wrapped exceptions
                        // propagate.
                        if (ex.InnerException is NotFoundConnectionException)
                        {
                            if (connection != null)
                                connection.Dispose();
                            connection = null;
                            Connect(userCaption, password, true);

                            fl = true;
                        }
                        else
                            throw;
                    }
                    catch (NotFoundConnectionException ex)
                    {
                        if (connection != null)
                            connection.Dispose();
                        connection = null;
                        Connect(userCaption, password, true);
                        fl = true;
                    }
                    catch (Zyan.Communication.InvalidSessionException ex)
                    {
                        if (connection != null)
                            connection.Dispose();
                        connection = null;
                        Connect(userCaption, password, true);
                        fl = true;
                    }
                    catch (System.Runtime.Serialization.SerializationException ex2)
                    {
                        if (connection != null)
                            connection.Dispose();
                        connection = null;
                        Connect(userCaption, password, true);
                        fl = true;
                    }
                }
                // The wait form is hidden only if this call showed it, so a form opened elsewhere
                // is left alone.
                if (fl5)
                    Wait.HideWaitForm();
            }
        }

        private static bool firstTime = true;

        /// <summary>
        /// Идентификатор подключения на удаленном сервере
        /// </summary>
        public Guid ConnectionGuid
        {
            // Every read with an active session also keeps the server's current part in step: the
            // part id (-1 when CurrentPart is null) is compared with serverPartId and sent only
            // when it differs. Example: after Connect serverPartId is -1; with CurrentPart.Id 3
            // the first read sends 3 and stores it, and further reads send nothing until the part
            // changes.
            get
            {
                bool fl = false;
                if (connectionGuid != Guid.Empty)
                {
                    int id = -1;
                    if(CurrentPart!=null)
                    {
                        id = CurrentPart.Id;
                    }

                    // Because ExecuteWait and ExecuteWaitLocal read this property before running
                    // their call, a part change is sent to the server ahead of the operation that
                    // follows it.
                    if (id != serverPartId)
                    {
                        server.SetCurrentPartId(id, connectionGuid);
                        serverPartId = id;
                    }
                }

                return connectionGuid;
            }
            set
            {
                connectionGuid = value;
            }
        }

        /// <summary>
        /// Пользователь, в сеансе которого работает коммутатор
        /// </summary>
        User currentUser = null;

        public bool Connect()
        {
            domainName = "&domainName." + Environment.UserDomainName + "\\" + Environment.UserName;
            return Connect(domainName, null, true);
        }
        public bool Connect(ConnectData connectData)
        {
            return Connect(connectData, false);
        }
        /// <summary>
        /// Fills in machine name and platform on the caller's ConnectData before anything else, so
        /// they are set even in ServerMode, where the method returns true without contacting a
        /// server.
        /// </summary>
        public bool Connect(ConnectData connectData, bool ismd5)
        {
            string userCaption = connectData.UserName;
            string password = connectData.Password;
            connectData.MachineName = Environment.MachineName;
            connectData.Platform = ApplicationOptions.Platform;
            // A caption carrying the domain marker is accepted only when it equals the one built
            // by Connect() on this instance; any other such caption throws before any server call.
            if(userCaption.Contains("&domainName."))
            {
                if(userCaption!=domainName)
                    throw new Exception("Несанкционированная попытка подключения через доменное имя");
            }
 
            if (ServerMode)
                return true;
            this.userCaption = userCaption;
            string md5;
            // The stored and transmitted password is always the hash, so CheckConnection can
            // reconnect later by passing it back with ismd5 set and it is not hashed twice.
            if (ismd5)
                md5 = password;
            else
                md5 = Password.MD5Crypt(password);
            this.password = md5;
            connectData.Password = md5;
            connectData.UserName = this.userCaption;
            // Assigning through the property only stores the guid; serverPartId is then set to -1
            // so the next ConnectionGuid read sends the current part id unless CurrentPart is
            // null.
            ConnectionGuid = server.Connect(connectData);
            serverPartId = -1;
            LogManager.Add("ConnectionGuid "+ConnectionGuid.ToString(), true);
            ICurrentVersionService currentVersionService = GetService<ICurrentVersionService>();
            var ver = currentVersionService.GetCurrentVersion();
            // lastServerVersion is compared by reference-aware inequality of Version; when it
            // differs, the client assembly version is logged next to the server's.
            if (ver != lastServerVersion)
            {
                var clientVer = GetType().Assembly.GetName().Version;

                LogManager.Add("Версия клиентской части приложения "+ clientVer, true);
                LogManager.Add("Версия серверной части приложения " + ver, true);
                if (clientVer.Minor != ver.Minor || clientVer.Build != ver.Build)
                {
                    IxsafenMessage.ShowWarning("Клиентская версия приложения не соответствует серверной, приложение будет обновлено." +
                                 Environment.NewLine + "Если после перезапуска приложения сообщение остается обратитесь к администратору");
                    IRestartApplicationService restartApplicationService = ServiceProvider.GetService<IRestartApplicationService>();
                    if (restartApplicationService != null)
                        restartApplicationService.Restart();
                }
            }

            // Reading CurrentUser fetches the user from the server on first use and caches it, so
            // the same object is handed to the connector data and to Local.
            ConnectorData.CurrentUser = CurrentUser;

            // With local access enabled, the local connector is pointed at the database the server
            // uses for this session (both connection strings and the database type) and logged in
            // with the same, now hashed, ConnectData.
            if (ApplicationOptions.LocalAccess)
            {
                Local.ConnectionString = server.ConnectionString(ConnectionGuid);
                Local.ConnectionStringDeleted = server.ConnectionStringDeleted(ConnectionGuid);
                Local.DataBaseType = server.DataBaseType(ConnectionGuid);
                Local.Connect(connectData);
                Local.CurrentUser = CurrentUser;
            }
            IOptionsService optionsService = ServiceProvider.GetService<IOptionsService>();
            if(optionsService!=null)
                optionsService.LoadDBOptions();
            IClientServerService clientServerService = GetService<IClientServerService>();
            // Obtained through GetService, so it is a remote service proxy in client mode; this
            // call runs after the session guid exists because per-session service names include
            // that guid.
            ApplicationOptions.IsSystemDatabase = clientServerService.IsSystemDatabase();
            #region Проверка версии конфигурации
            // Any exception while comparing configuration versions is swallowed, so a failing
            // version lookup never stops the connect.
            try
            {
                if (DataSchema.Instance != null)
                {
                    foreach (Part p in DataSchema.Instance.Parts)
                    {
                        {
                            if (p.Config != null && p.Config.AllChapters != null)
                            {
                                var clientConfVer = p.Config.AllChapters.ConfigVersion;
                                var serverConfVer = currentVersionService.GetCurrentConfigVersion(p.Id);
                                LogManager.Add("Версия клиентской части конфигурации " + clientConfVer, true);
                                LogManager.Add("Версия серверной части конфигурации " + serverConfVer, true);
                                // A part is skipped when its config or chapter set is missing, and
                                // a server configuration version with Major 0 never triggers the
                                // restart; for example client 3.1 against server 3.2 restarts,
                                // client 3.1 against server 0.5 does not.
                                if (clientConfVer != serverConfVer && serverConfVer.Major!=0)
                                {
                                    IxsafenMessage.ShowWarning("Клиентская версия конфигурации не соответствует серверной, приложение будет перезагружено." +
                                                 Environment.NewLine + "Если после перезапуска приложения сообщение остается обратитесь к администратору");
                                    IRestartApplicationService restartApplicationService = ServiceProvider.GetService<IRestartApplicationService>();
                                    if (restartApplicationService != null)
                                        restartApplicationService.Restart();
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            #endregion

            // Success means the server returned a non-empty session guid.
            return connectionGuid != Guid.Empty;
        }
        /// <summary>
        /// Set only by Connect(); it is null until then, so a caption with the domain marker is
        /// rejected before that call.
        /// </summary>
        private string domainName;

        public bool Connect(string userCaption, string password, bool ismd5)
        {
            ConnectData connectData = new ConnectData(userCaption, password);
            return Connect(connectData, ismd5);
        }

        public bool Connect(string userCaption, string password)
        {
            return Connect(userCaption, password, false);
        }

        /// <summary>
        /// Kept for CheckConnection; password holds the hashed value, never the plain one.
        /// </summary>
        private string userCaption;
        private string password;

        /// <summary>
        /// Always reports success without contacting the server; reconnection is handled by
        /// CheckConnection instead.
        /// </summary>
        public bool ReConnect()
        {
            return true;
        }

        /// <summary>
        /// In ServerMode nothing is closed; otherwise the remote session ends first and Local is
        /// disconnected regardless of the remote result, which is what is returned.
        /// </summary>
        public bool Disconnect()
        {
            if (ServerMode)
                return true;
            bool res = server.Disconnect(ConnectionGuid);
            if (Local != null)
                Local.Disconnect();
            return res;
        }

        /// <summary>
        /// Copies the CreationDate property into CreationTime when CreationTime is still at its
        /// minimum value, so rows built from property data carry their creation time; null input is
        /// ignored.
        /// </summary>
        void CheckRow(Row r)
        {
            if (r == null)
                return;
            if (r["CreationDate"] != null && r.CreationTime == IxsafenDateTime.MinValue)
            {
                r.CreationTime = (DateTime)r["CreationDate"];
            }
        }

        /// <summary>
        /// Order matters: CheckRow, the chapter's BeforeObjectSave, the BeforeSave script and the
        /// ItemSavedBy stamp all run before the virtual check, so a virtual row still goes through
        /// its before-save hooks but is not sent and yields false.
        /// </summary>
        public bool SaveRow(ObjectBase row)
        {
            bool res = false;
            try
            {
                if (row.Changes.Count == 0)
                {

                }
                BeforeUpdateQuery();
                if (row is RegistrChapter)
                {

                }
                CheckRow(row as Row);
                if (row is Row)
                {
                    (row as Row).ChapterElement.BeforeObjectSave(row as Row);
                    (row as Row).ChapterElement.ExecuteScriptMethod((row as Row).ChapterElement.BeforeSave, row);
                    // The current user's object is written only when the chapter defines an
                    // ItemSavedBy property.
                    if ((row as Row).PropertiesTemplates["ItemSavedBy"] != null)
                    {
                        (row as Row)["ItemSavedBy"] = CurrentUser.UserObject;
                    }
                }
                if (row.FlagExist(ObjectFlags.Virtual))
                {
                    return false;
                }
                // ChangedTime is set only for objects carrying the DBObject_ChangeTime status.
                if (row.HasStatus(ObjectStatusValues.DBObject_ChangeTime))
                    row.ChangedTime = IxsafenDateTime.CurrentTime;

                LogManager.AddTrace("saverow2");
                // In client mode the remote save is passed 15 seconds instead of the ten minutes
                // used by most calls; a connection failure still goes through CheckConnection and
                // a retry.
                if (ServerMode)
                    res = ExecuteWaitLocal<bool>(() => { return Local.SaveRow(row); });
                else
                    res = ExecuteWait<bool>(() => { return server.SaveRow(row.RemoteObject, ConnectionGuid); }, 15 * 1000);

                LogManager.AddTrace("saverow3");
                // User-specific saving, resetting changes, the Changed notification and the
                // after-save hooks run only when the save reported success.
                if (res)
                {
                    if (row is IUserSave)
                    {
                        (row as IUserSave).DBSave(this);
                    }

                    // Change tracking is cleared after IUserSave.DBSave, so DBSave still sees the
                    // row as changed.
                    row.ResetChanged();

                    DBMessagesService.DoAfterObjectsChanges(row, DBObjectAction.Changed);
                    if (row is Row)
                    {
                        (row as Row).ChapterElement.AfterObjectSave(row as Row);
                        (row as Row).ChapterElement.ExecuteScriptMethod((row as Row).ChapterElement.AfterSave, row);
                    }
                }

                LogManager.AddTrace("saverow4");
                // The cached copy of a CacheClient chapter row is removed, so the next LoadObject
                // fetches the saved state from the server instead of a stale clone.
                if (row.Chapter is Chapter && (row.Chapter as Chapter).ChapterElement.CacheClient)
                {
                    DBCache.DeleteObject(row);
                }

                // Saving the coefficient named ScriptCode clears the part's coefficient set,
                // copies the value into ApplicationOptions.ScriptCode and raises the
                // ScriptCodeChanged system event so listeners can react.
                if (row is Coefficient)
                {
                    if ((row as Coefficient).Name == "ScriptCode")
                    {
                        row.Part.ClearCoefficients();
                        string s = Convert.ToString((row as Coefficient).Value);
                        ApplicationOptions.ScriptCode = s;
                        SystemNotifyService.Instance.FireEvent("ScriptCodeChanged", new SystemNotifyEventArgs());
                    }
                }

                return res;
            }
            catch (Exception ex)
            {
                // A SilentException anywhere in the chain found by ExceptionHelper is printed to
                // the script output and turned into a normal return of res, which is false unless
                // the save already succeeded; everything else propagates.
                SilentException sle = ExceptionHelper.GetException(ex, typeof(SilentException)) as SilentException;
                if (sle != null)
                {
                    API.PrintOutput(sle, "");
                    return res;
                }
                else
                    throw;
            }
            finally
            {
                
                // Runs on every exit, including the early return for virtual rows and exceptions,
                // so the Commiting flag never stays set after this call.
                row.ResetFlag(ObjectFlagsTemp.Commiting);
            }
        }

        /// <summary>
        /// Runs the BeforeCreate script first and then the same before-save hooks as SaveRow; a
        /// virtual row is returned unchanged rather than null, with its Commiting flag cleared by
        /// the finally block.
        /// </summary>
        public ObjectBase CreateRow(ObjectBase row, bool edit)
        {
            ObjectBase result = null;
            try
            {

                CheckRow(row as Row);
                if (row is Row)
                {
                    (row as Row).ChapterElement.ExecuteScriptMethod((row as Row).ChapterElement.BeforeCreate, row);
                }
                if (row is Row)
                {
                    (row as Row).ChapterElement.BeforeObjectSave(row as Row);
                    (row as Row).ChapterElement.ExecuteScriptMethod((row as Row).ChapterElement.BeforeSave, row);
                }


                if (row.FlagExist(ObjectFlags.Virtual))
                {
                    return row;
                }

                BeforeUpdateQuery();
                // In client mode a row without a main product gets one: the common part's chapter
                // with the same KeyChapter creates an object, MainProductHelper fills it from the
                // row, it is created and attached before the row itself is sent. Nothing is
                // created when there is no common part or no matching chapter.
                if (row.MainProduct == null && !ServerMode)
                {
                    if (row.Chapter != null && Part.CommonPart != null)
                    {
                        Chapter ch = Part.CommonPart.FindChapter(row.Chapter.KeyChapter) as Chapter;
                        if (ch != null)
                        {
                            ObjectBase mainProductBase = ch.CreateObject();
                            MainProductHelper.SetToMainProduct(row as Row, mainProductBase as Row);
                            mainProductBase.Create(false);
                            row.MainProduct = mainProductBase;
                        }
                    }
                }
                // The remote create is given ten minutes; the returned value is the server's new
                // object, not the caller's row.
                if (ServerMode)
                    result = ExecuteWaitLocal<ObjectBase>(() => { return Local.CreateRow(row, edit); });
                else
                    result = ExecuteWait<ObjectBase>(() => { return server.CreateRow(row.RemoteObject, ConnectionGuid, edit).Value as ObjectBase; }, 10*60*1000);
                // The server's values are copied back into the caller's row while its change
                // notifications are locked, then its changes are reset; UnlockChanged in finally
                // keeps the row unlocked even if the copy throws, and AutoLoad on the result is
                // turned off for the copy and on again afterwards.
                if (result != null)
                {
                    result.AutoLoad = false;
                    ((ILockChanged)row).LockChanged();
                    try
                    {
                        row.CopyDataFields(result, CopyFieldsMode.Copy);
                        row.ResetChanged();
                    }
                    finally
                    {
                        ((ILockChanged)row).UnlockChanged();
                    }

                    result.AutoLoad = true;
                }
                // The Created notification and both after-scripts are given the caller's row,
                // while the script method is executed through the result's chapter element.
                if (result is Row)
                {
                    DBMessagesService.DoAfterObjectsChanges(row, DBObjectAction.Created);
                    (result as Row).ChapterElement.ExecuteScriptMethod((row as Row).ChapterElement.AfterCreate, row);
                }

                if (result is Row)
                {
                    (row as Row).ChapterElement.AfterObjectSave(row as Row);
                    (result as Row).ChapterElement.ExecuteScriptMethod((row as Row).ChapterElement.AfterSave, row);
                }

                if (row is Coefficient)
                {
                    row.Part.ClearCoefficients();
                }
                // IsNew is set on the returned object only; the caller's row is not flagged.
                if (result != null)
                    result.SetFlag(ObjectFlagsTemp.IsNew);
            }
            catch (Exception ex)
            {
                // As in SaveRow, a SilentException is printed and swallowed; result may then be
                // null or an already created object, depending on where the failure happened.
                SilentException sle = ExceptionHelper.GetException(ex, typeof(SilentException)) as SilentException;
                if (sle != null)
                {

                    API.PrintOutput(sle, "");
                    return result;
                }
                else
                    throw;
            }
            finally
            {
                // Clears the Commiting flag on the caller's row on every exit.
                row.ResetFlag(ObjectFlagsTemp.Commiting);
            }
            return result;
        }

        /// <summary>
        /// After the server creates the version, a chapter script implementing IDBObjectScript gets
        /// the new version and the source object; the new version is saved again so changes made by
        /// that script are stored.
        /// </summary>
        public ObjectBase CreateVersion(ObjectBase obj, ObjectCreateOptions createOptions)
        {

            BeforeUpdateQuery();
            ObjectBase result = null;
            if (ServerMode)
                result = ExecuteWaitLocal<ObjectBase>(() => { return Local.CreateVersion(obj, createOptions); });
            else
                result = ExecuteWait<ObjectBase>(() => { return server.CreateVersion(obj.RemoteObject, createOptions, ConnectionGuid).Value as ObjectBase; }, 10 * 60 * 1000);
            if(result is Row)
            {
                Row writtenObj = result as Row;
                IDBObjectScript dBObjectScript = writtenObj.ChapterElement.ChapterScript as IDBObjectScript;
                if(dBObjectScript!=null)
                {
                    dBObjectScript.AfterCreateVersion(writtenObj, obj);
                    writtenObj.Save(false);
                }
            }
            return result;
        }

        /// <summary>
        /// Used in ServerMode and for local-access loads; reading ConnectionGuid gives the same
        /// part-id synchronisation as ExecuteWait when a session guid is set, but there is no ping
        /// or reconnect here.
        /// </summary>
        public T ExecuteWaitLocal<T>(Func<T> function)
        {
            try
            {
                Guid id = ConnectionGuid;
                T res = function();
                // The returned object is pointed at this connector rather than the one that
                // produced it, so later operations on it come back through this class.
                if (res is IDatabaseConnectorObject)
                {
                    (res as IDatabaseConnectorObject).Connector = this;
                }
                return res;
            }
            finally
            {
            }
        }
        /// <summary>
        /// Every remote call in the class passes through here; on any exception CheckConnection
        /// either rethrows (non-connection errors) or restores the session, after which the same
        /// function is run again through a recursive call.
        /// </summary>
        public T ExecuteWait<T>(Func<T> function, int waitTime = 1000 * 60 * 10)
        {
            try
            {
                // On mobile an unreachable address raises NotFoundConnectionException before the
                // call; it is caught below and handed to CheckConnection, which keeps pinging
                // until the server answers, then the call is retried.
                if (ApplicationOptions.Platform == Platform.Mobile)
                {
                    var ping = ServiceProvider.GetService<IPing>();
                    if (ping != null)
                    {

                        bool res2 = ping.Ping(ApplicationOptions.Address, 100);
                        if (!res2)
                        {
                            LogManager.Add("Сервер не пингуется2 " + ApplicationOptions.Address, false);
                            throw new NotFoundConnectionException("Сервер не пингуется");
                        }
                    }
                }
                // Read before the call so any pending part-id change reaches the server first.
                Guid id = ConnectionGuid;
                T res = function();
                if (res is IDatabaseConnectorObject)
                {
                    (res as IDatabaseConnectorObject).Connector = this;
                }
                return res;
            }
            catch (Exception ex)
            {
                // If CheckConnection or the retried call throws, that exception reaches the caller
                // unchanged.
                try
                {
                    CheckConnection(ex);
                    return ExecuteWait<T>(function, waitTime);
                }
                catch
                {
                    throw;
                }
            }
        }


        /// <summary>
        /// Not available in ServerMode; in client mode the restored object is returned as
        /// ObjectBase with its Connector set by ExecuteWait.
        /// </summary>
        public DBObject UndoDelete(DBObject obj, ObjectCreateOptions createOptions)
        {
            BeforeUpdateQuery();
            if (ServerMode)

                throw new NotImplementedException("UndoDelete");
            return ExecuteWait<ObjectBase>(() => { return server.UndoDelete(obj.RemoteObject, createOptions, ConnectionGuid).Value as ObjectBase; }, 10 * 60 * 1000);
        }
        /// <summary>
        /// Works like CreateVersion: the chapter script's AfterCreateClone receives the clone and
        /// the source, and the clone is saved again to keep the script's changes; not available in
        /// ServerMode.
        /// </summary>
        public DBObject CreateClone(DBObject obj, ObjectCreateOptions createOptions)
        {

            BeforeUpdateQuery();
            if (ServerMode)
                throw new NotImplementedException("CreateClone");
            DBObject result = ExecuteWait<DBObject>(() => { return server.CreateClone(obj.RemoteObject, createOptions, ConnectionGuid).Value; }, 10 * 60 * 1000);
            if (result is Row)
            {
                Row writtenObj = result as Row;
                IDBObjectScript dBObjectScript = writtenObj.ChapterElement.ChapterScript as IDBObjectScript;
                if (dBObjectScript != null)
                {
                    dBObjectScript.AfterCreateClone(writtenObj, obj);
                    writtenObj.Save(false);
                }
            }
            return result;
        }

        /// <summary>
        /// Forwards the lock request unchanged; LockRow and UnLockRow return whatever the server or
        /// Local reports.
        /// </summary>
        public bool LockRow(ObjectBase obj)
        {
            BeforeUpdateQuery();
            if (ServerMode)
                return ExecuteWaitLocal<bool>(() => { return Local.LockRow(obj); });
            else
                return ExecuteWait<bool>(() => { return server.LockRow(obj.RemoteObject, ConnectionGuid); }, 10 * 60 * 1000);
        }
        public bool UnLockRow(ObjectBase obj)
        {
            BeforeUpdateQuery();
            if (ServerMode)
                return ExecuteWaitLocal<bool>(() => { return Local.UnLockRow(obj); });
            else
                return ExecuteWait<bool>(() => { return server.UnLockRow(obj.RemoteObject, ConnectionGuid); }, 10 * 60 * 1000);
        }

        /// <summary>
        /// The query is updated before it is sent so the server receives its current state.
        /// </summary>
        public virtual ObjectBaseList LoadRows(Query query)
        {
            BeforeQuery();
            query.Update();
            ObjectBaseList rows = null;
            if (LocalAccess)
                rows = ExecuteWaitLocal<ObjectBaseList>(() => { return Local.LoadRows(query); });
            else
            {
                try
                {
                    // A remote failure that survives ExecuteWait's retries is printed to the
                    // script output and rethrown.
                    rows = ExecuteWait<ObjectBaseList>(() => { return server.LoadRows(query, ConnectionGuid).Values as ObjectBaseList; }, 10 * 60 * 1000);
                }
                catch (Exception ex)
                {
                    API.PrintOutput(ex, "");
                    throw;
                }
            }
            // When the response carries a DataCache, linked objects are attached from it instead
            // of being loaded one by one: only properties that are AutoLoad on the chapter or
            // requested by the query are considered.
            if (rows.DataCache != null && rows.DataCache.IdObjDict.Count > 0)
            {
                List<string> propNames = new List<string>();
                ChapterElement chapterElement = query.Chapter as ChapterElement;
                if (chapterElement != null)
                {
                    foreach (PropertyTemplate pt in chapterElement.Properties)
                    {
                        if (pt.AutoLoad || query.AutoLoadProperty(pt.Name))
                        {
                            propNames.Add(pt.Name);
                        }
                    }
                }
                foreach (DBObject ob in rows)
                {
                    IElementWithProperties proxy = ob as IElementWithProperties;
                    if (proxy != null)
                    {
                        foreach (string p in propNames)
                        {
                            // Example: a row whose link property Author holds guid G, with G
                            // present in the DataCache, gets that cached object assigned to
                            // Author; an empty guid or one missing from the cache leaves the
                            // property as it was.
                            Guid val = proxy.GetLinkValue(p);
                            DBObject existingObject = null;
                            if (val != Guid.Empty && rows.DataCache.IdObjDict.TryGetValue(val, out existingObject))
                            {
                                proxy[p] = existingObject;
                            }
                        }
                    }
                }
            }
            return rows;
        }

        /// <summary>
        /// Local access runs through ExecuteWait rather than ExecuteWaitLocal, and the remote
        /// branch calls the server directly, so a connection failure there goes to the caller
        /// without CheckConnection or a retry.
        /// </summary>
        public DataTable LoadRowsData(Query query)
        {
            BeforeQuery();

            if (LocalAccess)
                return ExecuteWait<DataTable>(() => { return Local.LoadRowsData(query); });
            else
            {
                return server.LoadRowsData(query, ConnectionGuid);
            }
        }

        /// <summary>
        /// In the local branch Local is called directly, so the result's Connector is not
        /// reassigned as it is by the other overloads.
        /// </summary>
        public virtual ObjectBaseList LoadRows(Guid productId, Guid versionId, int partId, int typeId, ObjectType objectType, BaseChapter chapter)
        {
            BeforeQuery();
            if (LocalAccess)
                return Local.LoadRows(productId, versionId, partId, typeId, objectType, chapter);
            else
            {
                Guid chapterId = Guid.Empty;
                // A given chapter overrides the caller's partId and supplies its ProductId as the
                // chapter id; without a chapter the caller's partId is kept and the chapter id is
                // empty.
                if (chapter != null)
                {
                    partId = chapter.PartId;
                    chapterId = chapter.ProductId;
                }
                return ExecuteWait<ObjectBaseList>(() => { return server.LoadRows(productId, versionId, partId, typeId, objectType, chapterId, ConnectionGuid).Values as ObjectBaseList; }, 10 * 60 * 1000);
            }
        }

        /// <summary>
        /// Without a chapter the server receives part id -1 and an empty chapter id; the same rule
        /// applies in the other overloads that start partId at -1.
        /// </summary>
        public virtual ObjectBaseList LoadRows(int parentObjId, int typeId, ObjectType objectType, BaseChapter chapter)
        {
            BeforeQuery();
            if (LocalAccess)
                return ExecuteWaitLocal<ObjectBaseList>(() => { return Local.LoadRows(parentObjId, typeId, objectType, chapter); });
            else
            {
                int partId = -1;
                Guid chapterId = Guid.Empty;
                if (chapter != null)
                {
                    partId = chapter.PartId;
                    chapterId = chapter.ProductId;
                }
                return ExecuteWait<ObjectBaseList>(() => { return server.LoadRows(parentObjId, typeId, objectType, partId, chapterId, ConnectionGuid).Values as ObjectBaseList; }, 10 * 60 * 1000);
            }
        }

        /// <summary>
        /// Like the overload above but keyed by parent guid; a non-null chapter replaces the partId
        /// argument.
        /// </summary>
        public virtual ObjectBaseList LoadRows(Guid parentId, int partId, int typeId, ObjectType objectType, BaseChapter chapter)
        {
            BeforeQuery();
            if (LocalAccess)
                return ExecuteWaitLocal<ObjectBaseList>(() => { return Local.LoadRows(parentId, partId, typeId, objectType, chapter); });
            else
            {
                Guid chapterId = Guid.Empty;
                if (chapter != null)
                {
                    partId = chapter.PartId;
                    chapterId = chapter.ProductId;
                }
                return ExecuteWait<ObjectBaseList>(() => { return server.LoadRows(parentId, partId, typeId, objectType, chapterId, ConnectionGuid).Values as ObjectBaseList; }, 10 * 60 * 1000);
            }
        }

        /// <summary>
        /// Keyed by object guid; partId comes only from the chapter and is -1 when there is none.
        /// </summary>
        public virtual ObjectBaseList LoadRows(Guid objectId, int typeId, ObjectType objectType, BaseChapter chapter)
        {
            BeforeQuery();
            if (LocalAccess)
                return ExecuteWaitLocal<ObjectBaseList>(() => { return Local.LoadRows(objectId, typeId, objectType, chapter); });
            else
            {
                int partId = -1;
                Guid chapterId = Guid.Empty;
                if (chapter != null)
                {
                    partId = chapter.PartId;
                    chapterId = chapter.ProductId;
                }
                return ExecuteWait<ObjectBaseList>(() => { return server.LoadRows(objectId, typeId, objectType, partId, chapterId, ConnectionGuid).Values as ObjectBaseList; }, 10 * 60 * 1000);
            }
        }
        /// <summary>
        /// Loads the part list from Local in ServerMode, otherwise from the server.
        /// </summary>
        public DBObjectList LoadParts()
        {
            if (ServerMode)
                return ExecuteWaitLocal<DBObjectList>(() => { return Local.LoadParts(); });
            else
                return ExecuteWait<DBObjectList>(() => { return server.LoadParts(ConnectionGuid).Values; }, 10 * 60 * 1000);
        }

        /// <summary>
        /// On success the part's changes are reset and it is added to DataSchema's parts unless one
        /// with the same id is already there, so saving an existing part adds no duplicate.
        /// </summary>
        public bool SavePart(Part part)
        {
            BeforeUpdateQuery();
            if (ServerMode)
                throw new NotImplementedException("SavePart");
            bool res = ExecuteWait<bool>(() => { return server.SavePart(part.RemoteObject, ConnectionGuid); }, 10 * 60 * 1000);
            if (res)
            {
                part.ResetChanged();
                if (DataSchema.Instance.Parts.FindById(part.Id) == null)
                {
                    DataSchema.Instance.Parts.Add(part);
                }
            }
            return res;
        }

        /// <summary>
        /// A null chapter is sent as part id -1 and an empty chapter id; unlike the dated
        /// overloads, the result is returned without attaching child rows.
        /// </summary>
        public virtual LinkList LoadLinks(int parentId, Guid childId, BaseChapter chapter, int typeId, ObjectType objectType)
        {
            BeforeQuery();
            if (LocalAccess)
                return ExecuteWaitLocal<LinkList>(() => { return Local.LoadLinks(parentId, childId, chapter, typeId, objectType); });
            else if (chapter != null)
                return ExecuteWait<LinkList>(() => { return server.LoadLinks(parentId, childId, chapter.PartId, chapter.ProductId, typeId, objectType, ConnectionGuid).Values as LinkList; }, 10 * 60 * 1000);
            else
                return ExecuteWait<LinkList>(() => { return server.LoadLinks(parentId, childId, -1, Guid.Empty, typeId, objectType, ConnectionGuid).Values as LinkList; }, 10 * 60 * 1000);
        }
        /// <summary>
        /// The dated remote results pass through ChildRows so each link gets its child row from the
        /// response's DataCache.
        /// </summary>
        public virtual LinkList LoadLinks(int parentId, Guid childId, BaseChapter chapter, int typeId, ObjectType objectType, DateTime date)
        {
            BeforeQuery();
            if (LocalAccess)
                return ExecuteWaitLocal<LinkList>(() => { return Local.LoadLinks(parentId, childId, chapter, typeId, objectType, date); });
            else if (chapter != null)
                return ChildRows(ExecuteWait<LinkList>(() => { return server.LoadLinks(parentId, childId, chapter.PartId, chapter.ProductId, typeId, objectType, date, ConnectionGuid).Values as LinkList; }, 10 * 60 * 1000));
            else
                return ChildRows(ExecuteWait<LinkList>(() => { return server.LoadLinks(parentId, childId, -1, Guid.Empty, typeId, objectType, date, ConnectionGuid).Values as LinkList; }, 10 * 60 * 1000));
        }

        /// <summary>
        /// The query is updated before use; local access returns Local's result as is, the remote
        /// result goes through ChildRows.
        /// </summary>
        public virtual LinkList LoadLinks(Query q, DateTime date)
        {
            BeforeQuery();
            q.Update();
            if (LocalAccess)
                return ExecuteWaitLocal<LinkList>(() => { return Local.LoadLinks(q, date); });
            return ChildRows(ExecuteWait<LinkList>(() => { return server.LoadLinks(q, date, ConnectionGuid).Values as LinkList; }, 10 * 60 * 1000));
        }

        /// <summary>
        /// The links' child rows come in the list's DataCache.
        /// </summary>
        private static LinkList ChildRows(LinkList links)
        {
            // Links whose child id is not in the DataCache keep their current ChildRow; a null
            // list or missing cache returns the input untouched.
            if (links != null && links.DataCache != null)
                foreach (BaseLink link in links)
                {
                    DBObject row;
                    if (links.DataCache.IdObjDict.TryGetValue(link.ChildRowId, out row))
                        link.ChildRow = row as ObjectBase;
                }
            return links;
        }

        /// <summary>
        /// Updates the query and returns the link data table from Local or the server.
        /// </summary>
        public DataTable LoadLinksData(Query q, DateTime date)
        {
            BeforeQuery();
            q.Update();
            if (LocalAccess)
                return ExecuteWaitLocal<DataTable>(() => { return Local.LoadLinksData(q, date); });
            else
                return ExecuteWait<DataTable>(() => { return server.LoadLinksData(q, date, ConnectionGuid); }, 10 * 60 * 1000);

        }
        /// <summary>
        /// Loads links of several child chapters at once; a null chapter is sent as part id -1 and
        /// an empty chapter id, and no child rows are attached.
        /// </summary>
        public virtual LinkList LoadLinks(int parentId, BaseChapter chapter, Guid[] childChapters, int typeId, ObjectType objectType, DateTime date)
        {
            BeforeQuery();
            if (LocalAccess)
                return ExecuteWaitLocal<LinkList>(() => { return Local.LoadLinks(parentId, chapter, childChapters, typeId, objectType, date); });
            else if (chapter != null)
                return ExecuteWait<LinkList>(() => { return server.LoadLinks(parentId, chapter.PartId, chapter.ProductId, childChapters, typeId, objectType, date, ConnectionGuid).Values as LinkList; }, 10 * 60 * 1000);
            else
                return ExecuteWait<LinkList>(() => { return server.LoadLinks(parentId, -1, Guid.Empty, childChapters, typeId, objectType, date, ConnectionGuid).Values as LinkList; }, 10 * 60 * 1000);
        }

        /// <summary>
        /// The NotExistProps flag is cleared before anything else; a virtual link returns true
        /// without scripts or transfer, unlike SaveRow which returns false for virtual rows.
        /// </summary>
        public bool SaveLink(BaseLink link)
        {
            bool res = false;
            try
            {
                if (link.IsNew)
                {

                }
                link.ResetFlag(LinkFlags.NotExistProps);
                BeforeUpdateQuery();
                if (link.FlagExist(LinkFlags.Virtual))
                {
                    return true;
                }
                if (link is Link)
                {
                    (link as Link).LinkTemplate.ExecuteScriptMethod((link as Link).LinkTemplate.BeforeSave, link);
                }

                // The remote save is passed 15 seconds, the same value as SaveRow.
                if (ServerMode)
                    res = ExecuteWaitLocal<bool>(() => { return Local.SaveLink(link); });
                else
                    res = ExecuteWait<bool>(() => { return server.SaveLink(link.RemoteObject, ConnectionGuid); }, 15 * 1000);
                if (res && link is Link)
                {
                    // IsNew is still the pre-save value here, so a first save raises Created and
                    // later saves raise Changed; only Link instances get notifications and the
                    // AfterSave script.
                    if (link.IsNew)
                        DBMessagesService.DoAfterObjectsChanges(link, DBObjectAction.Created);
                    else
                        DBMessagesService.DoAfterObjectsChanges(link, DBObjectAction.Changed);
                    (link as Link).LinkTemplate.ExecuteScriptMethod((link as Link).LinkTemplate.AfterSave, link);
                }

                // IsNew is cleared only after a successful save, so a failed first save keeps the
                // link new for the next attempt.
                if (res)
                    link.IsNew = false;
                return res;
            }
            catch (Exception ex)
            {
                // SilentException handling matches SaveRow; this method has no finally block.
                SilentException sle = ExceptionHelper.GetException(ex, typeof(SilentException)) as SilentException;
                if (sle != null)
                {

                    API.PrintOutput(sle, "");
                    return res;
                }
                else
                    throw;
            }
        }

        /// <summary>
        /// Returns the new id generated by Local in ServerMode or by the server otherwise.
        /// </summary>
        public int NewId(string str, ObjectType objType)
        {
            if (objType == ObjectType.Deleted)
            {

            }
            if (ServerMode)
                return ExecuteWaitLocal<int>(() => { return Local.NewId(str, objType); });
            return ExecuteWait<int>(() => { return server.NewId(str, objType, ConnectionGuid); }, 10 * 60 * 1000);
        }

        public virtual DBObject LoadObject(int id, Type type, bool loadData, ObjectType objectType, BaseChapter chapter)
        {

            // fl forces a server round trip in client mode for chapters with Cache set, even when
            // local access is available.
            bool fl = chapter is Chapter && (chapter as Chapter).ChapterElement.Cache && !ServerMode;
            // cache enables the client cache for CacheClient chapters: a hit returns a clone, so
            // callers can edit the result without altering the cached copy.
            bool cache = chapter is Chapter && (chapter as Chapter).ChapterElement.CacheClient;
            BeforeQuery();
            DBObject res;
            if (cache)
            {
                ObjectBase elem = DBCache.FindRowById(chapter, id);
                if (elem != null)
                    return elem.Clone(false, false) as ObjectBase;
            }
            res = null;
            // Local serves the load only when local access is available and fl is false.
            if (LocalAccess && !fl)
                res = ExecuteWaitLocal<DBObject>(() => { return Local.LoadObject(id, type, loadData, objectType, chapter); });
            else
            {
                int partId = -1;
                Guid chapterId = Guid.Empty;
                if (chapter != null)
                {
                    partId = chapter.PartId;
                    chapterId = chapter.ProductId;
                }
                res = ExecuteWait<DBObject>(() => { return server.LoadObject(id, type, loadData, objectType, partId, chapterId, ConnectionGuid).Value; }, 10 * 60 * 1000);
            }
            // Only full loads (loadData true) of ObjectBase results are cached, and a clone is
            // stored so later edits to the returned object do not reach the cache.
            if (cache && res is ObjectBase && loadData)
            {
                DBCache.AddObjectId(res.Clone(false, false) as ObjectBase);
            }
            return res;
        }

        /// <summary>
        /// Cache lookup by object guid distinguishes three outcomes: a cached object is returned as
        /// a clone; a cached entry with an empty ObjectId (a recorded miss) returns null when it
        /// belongs to the same chapter; a cached null returns null. Otherwise the load continues.
        /// </summary>
        public virtual DBObject LoadObject(Guid objectId, Type type, bool loadData, ObjectType objectType, BaseChapter chapter)
        {
            bool fl = chapter is Chapter && (chapter as Chapter).ChapterElement.Cache && !ServerMode;
            bool cache = chapter is Chapter && (chapter as Chapter).ChapterElement.CacheClient;
            BeforeQuery();
            DBObject res;
            if (cache)
            {
                if (objectId == Guid.Empty)
                {

                }
                ObjectBase elem = null;
                if (DBCache.FindRowByObjectId(objectId, out elem))
                {
                    if (elem != null)
                    {
                        if (elem.ObjectId != Guid.Empty)
                            return elem.Clone(false, false) as ObjectBase;
                        else if(elem.Chapter==chapter)
                            return null;
                    }
                    else
                        return null;
                }

            }
            res = null;
            if (LocalAccess && !fl)
                res = ExecuteWaitLocal<DBObject>(() => { return Local.LoadObject(objectId, type, loadData, objectType, chapter); });
            else
            {
                int partId = -1;
                Guid chapterId = Guid.Empty;
                if (chapter != null)
                {
                    partId = chapter.PartId;
                    chapterId = chapter.ProductId;
                }
                res = ExecuteWait<DBObject>(() => { return server.LoadObject(objectId, type, loadData, objectType, partId, chapterId, ConnectionGuid).Value; }, 10 * 60 * 1000);
            }
            // After a full load, a found object is cached as a clone; a miss is recorded with the
            // chapter's empty object, or with null when no chapter is given, so the next lookup of
            // the same guid returns null without asking the server.
            if (cache && loadData)
            {
                if (res is ObjectBase)
                {
                    DBCache.AddObjectToObjects(res.Clone(false, false) as ObjectBase);
                }
                else
                {
                    if (res==null)
                    {
                        DBObject db = res;
                        if (chapter != null)
                        {
                            db = chapter.CreateEmptyObject();
                        }
                        DBCache.AddNullObjectToObjects(objectId, db);
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Loads a product by date; the client cache is used only for NonVersionable chapters that
        /// have CacheClient set.
        /// </summary>
        public virtual ObjectBase LoadObject(Guid productId, int partId, DateTime date, bool loadData, ObjectType objectType, BaseChapter chapter)
        {
            bool fl = chapter is Chapter && (chapter as Chapter).ChapterElement.Cache && !ServerMode;
            // Restricting the cache to NonVersionable chapters keeps dated lookups of versioned
            // products off the product-id cache.
            bool cache = chapter is Chapter && (chapter as Chapter).ChapterElement.ChapterType == ChapterType.NonVersionable && (chapter as Chapter).ChapterElement.CacheClient;
            BeforeQuery();
            ObjectBase res;
            if (cache)
            {
                ObjectBase elem = DBCache.FindRowByProductId(productId);
                if (elem != null)
                    return elem.Clone(false, false) as ObjectBase;
            }
            res = null;
            if (LocalAccess && !fl)
                res = ExecuteWaitLocal<ObjectBase>(() => { return Local.LoadObject(productId, partId, date, loadData, objectType, chapter); });
            else
            {
                Guid chapterId = Guid.Empty;
                if (chapter != null)
                {
                    partId = chapter.PartId;
                    chapterId = chapter.ProductId;

                }
                res = ExecuteWait<ObjectBase>(() => { return server.LoadObject(productId, date, loadData, objectType, partId, chapterId, ConnectionGuid).Value as ObjectBase; }, 10 * 60 * 1000);
            }
            if (cache && res != null && loadData)
            {
                DBCache.AddObject(res.Clone(false, false) as ObjectBase);
            }
            return res;
        }

        /// <summary>
        /// Same cache and routing rules as the typed-id overload with an object type; the row type
        /// is filtered by TypeToSend before a remote call.
        /// </summary>
        public virtual DBObject LoadObject(int id, Type type, bool loadData, BaseChapter chapter)
        {
            bool fl = chapter is Chapter && (chapter as Chapter).ChapterElement.Cache && !ServerMode;
            bool cache = chapter is Chapter && (chapter as Chapter).ChapterElement.CacheClient;
            BeforeQuery();
            DBObject res;
            if (cache)
            {
                ObjectBase elem = DBCache.FindRowById(chapter, id);
                if (elem != null)
                    return elem.Clone(false, false) as ObjectBase;
            }
            res = null;
            if (LocalAccess && !fl)
                res = ExecuteWaitLocal<DBObject>(() => { return Local.LoadObject(id, type, loadData, chapter); });
            else
            {
                int partId = -1;
                Guid chapterId = Guid.Empty;
                if (chapter != null)
                {
                    partId = chapter.PartId;
                    chapterId = chapter.ProductId;

                }
                // For a Part_ assembly type with a chapter, null is sent so the server picks the
                // class from the part and chapter ids.
                type = TypeToSend(type, chapter);
                res = ExecuteWait<DBObject>(() => { return server.LoadObject(id, type, loadData, partId, chapterId, ConnectionGuid).Value; }, 10 * 60 * 1000);
            }
            if (cache && res is ObjectBase && loadData)
            {
                DBCache.AddObjectId(res.Clone(false, false) as ObjectBase);
            }
            return res;
        }
        /// <summary>
        /// No client cache is used for links; local access returns Local's link directly.
        /// </summary>
        public BaseLink LoadLink(Guid objectId, Type type, bool loadData, BaseChapter parentChapter, BaseChapter childChapter)
        {
            BeforeQuery();
            DBObject res = null;
            if (LocalAccess)
                res = ExecuteWaitLocal<BaseLink>(() => { return Local.LoadLink(objectId, type, loadData, parentChapter, childChapter); });
            else
            {
                int partId = -1;
                Guid childchapterId = Guid.Empty;
                if (childChapter != null)
                {
                    partId = childChapter.PartId;
                    childchapterId = childChapter.ProductId;

                }
                Guid parentchapterId = Guid.Empty;
                if (parentChapter != null)
                {
                    // The parent chapter's part id replaces the child's, so the parent wins when
                    // both chapters are given.
                    partId = parentChapter.PartId;
                    parentchapterId = parentChapter.ProductId;

                }
                res = ExecuteWait<DBObject>(() => { return server.LoadLink(objectId, type, loadData, partId, parentchapterId, childchapterId, ConnectionGuid).Value; }, 10 * 60 * 1000);
            }
            return res as BaseLink;
        }
        /// <summary>
        /// Same cache rules as the guid overload with an object type: clones on hit, recorded
        /// misses on null, and TypeToSend applied before the remote call.
        /// </summary>
        public virtual DBObject LoadObject(Guid objectId, Type type, bool loadData, BaseChapter chapter)
        {
            bool fl = chapter is Chapter && (chapter as Chapter).ChapterElement.Cache && !ServerMode;
            bool cache = chapter is Chapter && (chapter as Chapter).ChapterElement.CacheClient;
            BeforeQuery();
            DBObject res;
            if (cache)
            {
                ObjectBase elem = null;
                if (DBCache.FindRowByObjectId(objectId, out elem))
                {
                    if (elem != null)
                    {
                        if(elem.ObjectId != Guid.Empty)
                            return elem.Clone(false, false) as ObjectBase;
                        else if (elem.Chapter == chapter)
                            return null;
                    }
                    else
                        return null;
                }

            }
            res = null;
            if (LocalAccess && !fl)
                res = ExecuteWaitLocal<DBObject>(() => { return Local.LoadObject(objectId, type, loadData, chapter); });
            else
            {
                int partId = -1;
                Guid chapterId = Guid.Empty;
                if (chapter != null)
                {
                    partId = chapter.PartId;
                    chapterId = chapter.ProductId;

                }
                type = TypeToSend(type, chapter);
                res = ExecuteWait<DBObject>(() => { return server.LoadObject(objectId, type, loadData, partId, chapterId, ConnectionGuid).Value; }, 10 * 60 * 1000);
            }
            if (cache && loadData)
            {
                if (res is ObjectBase)
                {
                    DBCache.AddObjectToObjects(res.Clone(false, false) as ObjectBase);
                }
                else
                {
                    if (res == null)
                    {
                        DBObject db = res;
                        if (chapter != null)
                        {
                            db = chapter.CreateEmptyObject();
                        }
                        DBCache.AddNullObjectToObjects(objectId, db);
                    }

                }
            }
            return res;
        }
        /// <summary>
        /// With date equal to DateTime.MinValue the cache is not consulted, though a fully loaded
        /// result is still added to it afterwards.
        /// </summary>
        public virtual ObjectBase LoadObject(Guid productId, int partId, DateTime date, bool loadData, BaseChapter chapter)
        {
            bool fl = chapter is Chapter && (chapter as Chapter).ChapterElement.Cache && !ServerMode;
            bool cache = chapter is Chapter && (chapter as Chapter).ChapterElement.ChapterType == ChapterType.NonVersionable && (chapter as Chapter).ChapterElement.CacheClient;
            BeforeQuery();
            ObjectBase res;
            if (cache)
            {
                if (date != DateTime.MinValue)
                {
                    ObjectBase elem = DBCache.FindRowByProductId(productId, date);
                    if (elem != null)
                        return elem.Clone(false, false) as ObjectBase;
                }
            }
            res = null;
            if (LocalAccess && !fl)
                res = ExecuteWaitLocal<ObjectBase>(() => { return Local.LoadObject(productId, partId, date, loadData, chapter); });
            else
            {
                Guid chapterId = Guid.Empty;
                if (chapter != null)
                {
                    partId = chapter.PartId;
                    chapterId = chapter.ProductId;

                }
                res = ExecuteWait<ObjectBase>(() => { return server.LoadObject(productId, date, loadData, partId, chapterId, ConnectionGuid).Value as ObjectBase; }, 10 * 60 * 1000);
            }
            if (cache && res != null && loadData)
            {
                DBCache.AddObject(res.Clone(false,false) as ObjectBase);
            }
            return res;
        }

        /// <summary>
        /// New objects were never stored, so deleting one returns false at once; notifications are
        /// locked for the whole operation and unlocked in finally.
        /// </summary>
        public virtual bool DeleteObject(DBObject obj)
        {
            bool res = false;
            try
            {
                if (obj.IsNew)
                    return false;
                DBMessagesService.Lock(false);
                try
                {
                    BeforeUpdateQuery();

                    if (obj is Row)
                    {
                        (obj as Row).ChapterElement.BeforeObjectDeleted(obj as Row);
                        // The chapter's BeforeObjectDeleted hook runs before the virtual check, so
                        // a virtual row gets that hook but no script, transfer or after-delete
                        // handling, and the method returns true.
                        if ((obj as Row).FlagExist(ObjectFlags.Virtual))
                        {
                            return true;
                        }
                        (obj as Row).ChapterElement.ExecuteScriptMethod((obj as Row).ChapterElement.BeforeDelete, obj);
                    }
                    if (obj is Link)
                    {
                        if ((obj as Link).FlagExist(LinkFlags.Virtual))
                        {
                            return true;
                        }
                        (obj as Link).LinkTemplate.ExecuteScriptMethod((obj as Link).LinkTemplate.BeforeDelete, obj);
                    }
                    if (obj is ObjectBase)
                        (obj as ObjectBase).ChangedTime = IxsafenDateTime.CurrentTime;

                    // The Deleted flag is cleared while the object is sent and put back
                    // afterwards, then set to true on success.
                    bool del = obj.Deleted;
                    obj.Deleted = false;
                    if (ServerMode)
                        res = ExecuteWaitLocal<bool>(() => { return Local.DeleteObject(obj); });
                    else
                        res = ExecuteWait<bool>(() => { return server.DeleteObject(obj.RemoteObject, ConnectionGuid); }, 10 * 60 * 1000);
                    obj.Deleted = del;
                    if (res)
                    {
                        DBMessagesService.DoAfterObjectsChanges(obj, DBObjectAction.Deleted);
                        if (obj is ObjectBase)
                        {
                            ObjectBase objBase = obj as ObjectBase;
                            // Deleting the base version of a versionable normal object promotes
                            // another version: all rows with the same ProductId are loaded ordered
                            // by CreationTime and the last non-base one of the same chapter type
                            // becomes the base and is saved. Example: versions created at t1
                            // (base), t2 and t3 leave t3 as the new base.
                            if (objBase.Version == VersionType.BaseVersion && objBase.Versionable && objBase.ObjectType == ObjectType.Normal)
                            {
                                ObjectBaseList foundRows = Query.CreateNormal("SELECT * FROM " + objBase.Chapter.IChapter.Type + " WHERE ProductId = ? ORDER BY CreationTime", objBase.ProductId).LoadRows();
                                ObjectBase maxCreatedObj = foundRows.FindLast(x => (x as ObjectBase).Version != VersionType.BaseVersion && (x as ObjectBase).Chapter.IChapter == objBase.Chapter.IChapter) as ObjectBase;
                                if (maxCreatedObj != null)
                                {
                                    maxCreatedObj.Version = VersionType.BaseVersion;
                                    maxCreatedObj.Save(true);
                                }
                            }
                        }


                        // Deleted is set before the after-delete hooks run, so they see the object
                        // as deleted.
                        obj.Deleted = true;
                        if (obj is Row)
                        {
                            (obj as Row).ChapterElement.AfterObjectDeleted(obj as Row);
                            (obj as Row).ChapterElement.ExecuteScriptMethod((obj as Row).ChapterElement.AfterDelete, obj);
                        }
                        if (obj is Link)
                        {
                            (obj as Link).LinkTemplate.ExecuteScriptMethod((obj as Link).LinkTemplate.AfterDelete, obj);
                        }
                        // Marked new again so a later delete of the same instance returns false
                        // immediately.
                        obj.IsNew = true;

                        if (obj is ObjectBase)
                        {

                            // The deleted object is evicted from the client cache for CacheClient
                            // chapters.
                            if ((obj as ObjectBase).Chapter is Chapter && ((obj as ObjectBase).Chapter as Chapter).ChapterElement.CacheClient)
                            {
                                DBCache.DeleteObject(obj);
                            }
                        }

                    }
                }
                finally
                {
                    // Clears the Commiting flag on ObjectBase instances and releases the
                    // notification lock on every exit.
                    if (obj is ObjectBase)
                        (obj as ObjectBase).ResetFlag(ObjectFlagsTemp.Commiting);
                    DBMessagesService.Unlock();
                }
                return res;
            }
            catch (Exception ex)
            {
                SilentException sle = ExceptionHelper.GetException(ex, typeof(SilentException)) as SilentException;
                if (sle != null)
                {

                    API.PrintOutput(sle, "");
                    return res;
                }
                else
                    throw;
            }

        }

        /// <summary>
        /// Runs the BeforeCheckIn script, then, for a Row result, raises Changed followed by
        /// CheckIn and runs AfterCheckIn with the original object; SilentException is printed and
        /// swallowed as in the save methods.
        /// </summary>
        public ObjectBase CheckIn(ObjectBase obj, bool createHistory)
        {
            ObjectBase res = null;
            try
            {
                BeforeUpdateQuery();
                if (obj is Row)
                {
                    (obj as Row).ChapterElement.ExecuteScriptMethod((obj as Row).ChapterElement.BeforeCheckIn, obj);
                }
                if (ServerMode)
                    res = ExecuteWaitLocal<ObjectBase>(() => { return Local.CheckIn(obj, createHistory); });
                else
                    res = ExecuteWait<ObjectBase>(() => { return server.CheckIn(obj.RemoteObject, createHistory, ConnectionGuid).Value as ObjectBase; }, 10 * 60 * 1000);
                if (res is Row)
                {
                    DBMessagesService.DoAfterObjectsChanges(res, DBObjectAction.Changed);
                    DBMessagesService.DoAfterObjectsChanges(res, DBObjectAction.CheckIn);
                    (res as Row).ChapterElement.ExecuteScriptMethod((obj as Row).ChapterElement.AfterCheckIn, obj);
                }
                return res;
            }
            catch (Exception ex)
            {
                SilentException sle = ExceptionHelper.GetException(ex, typeof(SilentException)) as SilentException;
                if (sle != null)
                {

                    API.PrintOutput(sle, "");
                    return res;
                }
                else
                    throw;
            }

        }

        /// <summary>
        /// A non-null result raises Changed followed by CheckOut.
        /// </summary>
        public ObjectBase CheckOut(ObjectBase obj)
        {
            BeforeUpdateQuery();
            ObjectBase res = null;
            if (ServerMode)
                res = ExecuteWaitLocal<ObjectBase>(() => { return Local.CheckOut(obj); });
            else
                res = ExecuteWait<ObjectBase>(() => { return server.CheckOut(obj.RemoteObject, ConnectionGuid).Value as ObjectBase; }, 10 * 60 * 1000);
            if (res != null)
            {
                DBMessagesService.DoAfterObjectsChanges(res, DBObjectAction.Changed);
                DBMessagesService.DoAfterObjectsChanges(res, DBObjectAction.CheckOut);
            }
            return res;
        }

        /// <summary>
        /// Undoing a check-out raises Changed followed by CheckIn, the same pair CheckIn raises, so
        /// listeners cannot tell the two apart by action.
        /// </summary>
        public ObjectBase UndoCheckOut(ObjectBase obj)
        {
            ObjectBase res = null;
            BeforeUpdateQuery();
            if (ServerMode)
                res = ExecuteWaitLocal<ObjectBase>(() => { return Local.UndoCheckOut(obj); });
            else
                res = ExecuteWait<ObjectBase>(() => { return server.UndoCheckOut(obj.RemoteObject, ConnectionGuid).Value as ObjectBase; }, 10 * 60 * 1000);
            if (res != null)
            {
                DBMessagesService.DoAfterObjectsChanges(res, DBObjectAction.Changed);
                DBMessagesService.DoAfterObjectsChanges(res, DBObjectAction.CheckIn);
            }
            return res;
        }

        /// <summary>
        /// Additional properties arrive with their data serialized in DataValue; when it is
        /// decoded, the template's chapter is taken from the parent, which must then be a Row. Each
        /// property gets parent as its Parent.
        /// </summary>
        public BasePropertyList LoadProperties(DBObject parent, int typeId, ObjectType objectType)
        {
            BasePropertyList result = null;
            if (ServerMode)
                result = ExecuteWaitLocal<BasePropertyList>(() => { return Local.LoadProperties(parent, typeId, objectType); });
            else
                result = ExecuteWait<BasePropertyList>(() => { return server.LoadProperties(parent.RemoteObject, typeId, objectType, ConnectionGuid).Object as BasePropertyList; }, 10 * 60 * 1000);
            foreach (BaseProperty p in result)
            {
                if (p is AdditionalProperty)
                {
                    if ((p as AdditionalProperty).AdditionalPropertyDataFromStream(p.DataValue))
                    {
                        (p as AdditionalProperty).PropertyTemplate.Chapter = (parent as Row).Chapter;
                    }
                }
                p.Parent = parent;
            }
            return result;
        }

        /// <summary>
        /// The category is set inside the call and again afterwards; the value assigned after the
        /// call is the one the property keeps.
        /// </summary>
        public BaseProperty LoadProperty(DBObject parent, string name, ObjectType objectType)
        {
            BaseProperty result = null;
            if (ServerMode)
                result = ExecuteWaitLocal<BaseProperty>(() =>
                {
                    BaseProperty bp = Local.LoadProperty(parent, name, objectType);
                    if (bp is AdditionalProperty)
                        (bp as AdditionalProperty).PropertyTemplate.Category = "Дополнительные";
                    return bp;
                });
            else
                result = ExecuteWait<BaseProperty>(() =>
                {
                    BaseProperty bp = server.LoadProperty(parent.RemoteObject, name, objectType, ConnectionGuid).Object as BaseProperty;
                    if (bp is AdditionalProperty)
                        (bp as AdditionalProperty).PropertyTemplate.Category = "Дополнительные";
                    return bp;
                }, 10 * 60 * 1000);
            if (result != null)
                result.Parent = parent;
            if (result is AdditionalProperty)
                (result as AdditionalProperty).PropertyTemplate.Category = "дополнительно";
            return result;
        }

        /// <summary>
        /// The setter forwards a change to the IConnectorProperties service; assigning the current
        /// value does nothing, so the service is not asked again.
        /// </summary>
        public virtual bool DebugMode
        {
            get
            {
                return debugMode;
            }
            set
            {
                if (debugMode != value)
                {
                    debugMode = value;
                    var op = GetService<IConnectorProperties>();
                    op.DebugMode = value;
                }
            }
        }

        /// <summary>
        /// Plain flag; it decides in most methods whether Local or the remote server handles the
        /// call.
        /// </summary>
        public bool ServerMode
        {
            get => serverMode;
            set => serverMode = value;
        }

        /// <summary>
        /// Additional property data is serialized into DataValue before sending, the counterpart of
        /// the decoding done in LoadProperties.
        /// </summary>
        public bool SaveProperty(BaseProperty prop)
        {
            if (prop is AdditionalProperty)
                prop.DataValue = (prop as AdditionalProperty).AdditionalPropertyDataToStream();
            if (ServerMode)
                return ExecuteWaitLocal<bool>(() => { return Local.SaveProperty(prop); });
            else
                return ExecuteWait<bool>(() => { return server.SaveProperty(((IRemoteObject)prop).RemoteObject, ConnectionGuid); }, 10 * 60 * 1000);
        }

        public bool DeleteProperty(BaseProperty prop)
        {
            if (ServerMode)
                return ExecuteWaitLocal<bool>(() => { return Local.DeleteProperty(prop); });
            else
                return ExecuteWait<bool>(() => { return server.DeleteProperty(((IRemoteObject)prop).RemoteObject, ConnectionGuid); }, 10 * 60 * 1000);
        }

        /// <summary>
        /// The returned transaction guid must be passed to Commit or Rollback of this connector.
        /// </summary>
        public Guid BeginTransaction()
        {
            if (ServerMode)
                return ExecuteWaitLocal<Guid>(() => { return Local.BeginTransaction(); });
            else
                return ExecuteWait<Guid>(() => { return server.BeginTransaction(ConnectionGuid); }, 10 * 60 * 1000);
        }

        /// <summary>
        /// In ServerMode Local is called directly; remotely both the session and transaction guids
        /// are sent through ExecuteWait.
        /// </summary>
        public void Commit(Guid trans)
        {
            if (ServerMode)
                Local.Commit(trans);
            else
                ExecuteWait<bool>(() => { server.Commit(ConnectionGuid, trans); return true; }, 10 * 60 * 1000);
        }

        public void Rollback(Guid trans)
        {
            if (ServerMode)
                Local.Rollback(trans);
            else
                ExecuteWait<bool>(() => { server.Rollback(ConnectionGuid, trans); return true; }, 10 * 60 * 1000);
        }

        /// <summary>
        /// In client mode the user is fetched from the server once and kept for the life of the
        /// connector; assignments are ignored.
        /// </summary>
        public User CurrentUser
        {
            get
            {
                if (ServerMode)
                    return Local.CurrentUser;
                if (currentUser == null)
                    currentUser = ExecuteWait<User>(() => { return server.CurrentUser(ConnectionGuid).Value as User; }, 10 * 60 * 1000);
                return currentUser;
            }
            set
            {
                
            }
        }

        bool? connected = null;

        /// <summary>
        /// In TestMode an unanswered ping is only logged; the result always comes from the server
        /// or Local.
        /// </summary>
        public bool Connected
        {
            get
            {
                try
                {
                    if (ApplicationOptions.TestMode)
                    {
                        var ping = ServiceProvider.GetService<IPing>();
                        if (ping != null)
                        {

                            bool res2 = ping.Ping(ApplicationOptions.Address, 100);
                            if (!res2)
                            {
                                LogManager.Add("Сервер не пингуется1 " + ApplicationOptions.Address, false);
                            }
                        }
                    }
                    if (ServerMode)
                        return Local.Connected;
                    connected = ExecuteWait<bool>(() => { return server.Connected(ConnectionGuid); }, 10 * 60 * 1000);
                    // Once connected, the connector's DebugMode is brought in line with
                    // ApplicationOptions, which forwards the change to the server through the
                    // DebugMode setter.
                    if(ApplicationOptions.DebugMode!=DebugMode && connected.Value)
                    {
                        DebugMode = ApplicationOptions.DebugMode;
                    }
                }
                catch (Exception ex)
                {
                    // On any failure the server is asked to connect the current session guid and
                    // the last stored connected value is returned.
                    Guid id = server.Connect(ConnectionGuid);
                }
                return connected.Value;
            }
            
        }

        bool? connectedDeleted = null;

        /// <summary>
        /// Same pattern as Connected for the deleted-items database, without the ping and
        /// debug-mode steps.
        /// </summary>
        public bool ConnectedDeleted
        {
            get
            {
                try
                {
                    if (ServerMode)
                        return Local.ConnectedDeleted;
                    connectedDeleted = ExecuteWait<bool>(() => { return server.ConnectedDeleted(ConnectionGuid); }, 10 * 60 * 1000);
                }
                catch (Exception ex)
                {
                    Guid id = server.Connect(ConnectionGuid);
                }
                return connectedDeleted.Value;
            }
        }

        private bool remoteServiceMode = true;

        /// <summary>
        /// Together with ZyanMode, decides whether GetService builds Zyan proxies or asks the
        /// server through IRemoteServer.GetService.
        /// </summary>
        public bool RemoteServiceMode
        {
            get => remoteServiceMode; set => remoteServiceMode = value;
        }

        protected DatabaseConnectorData connectorData = null;

        public DatabaseConnectorData ConnectorData => connectorData;

        Part currentPart;

        /// <summary>
        /// Текущая часть обрабатываемых данных
        /// </summary>
        public Part CurrentPart
        {
            get
            {
                if (ServerMode)
                    return Local.CurrentPart;
                return currentPart;
            }
            // The new part is stored locally and in the connector data; in ServerMode it goes to
            // Local, otherwise its id (-1 for null) is sent to the server.
            set
            {
                currentPart = value;
                int partid = -1;
                if(currentPart != null)
                {
                    partid = currentPart.Id;
                }
                connectorData.CurrentPart = currentPart;
                if (ServerMode)
                {
                    Local.CurrentPart = value;
                    return;
                }
                // The ConnectionGuid read inside ExecuteWait already sends the new id when it
                // differs from serverPartId, before this explicit call runs.
                var result = ExecuteWait<bool>(() => {
                    return server.SetCurrentPartId(partid, ConnectionGuid); }, 10 * 60 * 1000);
            }
        }

        private bool debugMode = false;
        public bool IsSystem { get => false; }

        /// <summary>
        /// The user is loaded by id and password from Local in ServerMode or from the server
        /// otherwise; the caption overload and LoadUsers follow the same routing.
        /// </summary>
        public User LoadUser(int userId, string password)
        {
            if (ServerMode)
                return ExecuteWaitLocal<User>(() => { return Local.LoadUser(userId, password); });
            else
                return ExecuteWait<User>(() => { return server.LoadUser(userId, password, ConnectionGuid).Value as User; }, 10 * 60 * 1000);
        }

        public User LoadUser(string caption, string password)
        {
            if (ServerMode)
                return ExecuteWaitLocal<User>(() => { return Local.LoadUser(caption, password); });
            else
                return ExecuteWait<User>(() => { return server.LoadUser(caption, password, ConnectionGuid).Value as User; }, 10 * 60 * 1000);
        }

        public DBObjectList LoadUsers()
        {
            if (ServerMode)
                return ExecuteWaitLocal<DBObjectList>(() => { return Local.LoadUsers(); });
            else
                return ExecuteWait<DBObjectList>(() => { return server.LoadUsers(ConnectionGuid).Values; }, 10 * 60 * 1000);
        }

        /// <summary>
        /// In client mode the server's result is returned after the save.
        /// </summary>
        public bool SaveUser(User user)
        {
            if (ServerMode)
                return ExecuteWaitLocal<bool>(() => { return Local.SaveUser(user); });
            else
            {
                bool res = ExecuteWait<bool>(() => { return server.SaveUser(user.RemoteObject, ConnectionGuid); }, 10 * 60 * 1000);
                Row u = user.UserObject;
                return res;
            }
        }

        #endregion


        /// <summary>
        /// Services registered in Init; looked up before any remote or local connector is asked.
        /// </summary>
        Dictionary<Type, object> services = new Dictionary<Type, object>();
        private void AddService(Type serviceType, object service)
        {
            services[serviceType] = service;
        }

        private object GetService(Type serviceType)
        {
            if (services.ContainsKey(serviceType))
                return services[serviceType];
            return null;
        }
        /// <summary>
        /// Resolution order: local dictionary, then Local in ServerMode, then a Zyan proxy, else
        /// the server's GetService. A type with ComonServerServiceAttribute is published under its
        /// own name, any other under the session guid followed by the type name, such as
        /// &lt;guid&gt;IOptionsService.
        /// </summary>
        public T GetService<T>()
        {
            object tempService = GetService(typeof(T));
            if (tempService != null)
                return (T)tempService;
            if (ServerMode)
                return Local.GetService<T>();
            if (RemoteServiceMode && ZyanMode)
            {
                object res = null;
                try
                {
                    // The component list is refreshed before the Connected check, which itself
                    // calls the server.
                    ZyanConnection.RefreshRegisteredComponents();
                    if (Connected)
                    {
                        Type tt = typeof(T);
                        object[] atr = tt.GetCustomAttributes(typeof(ComonServerServiceAttribute), true);
                        if (atr != null && atr.Length > 0)
                        {
                            string serviceName = typeof(T).Name;
                            res = ZyanConnection.CreateProxy<T>(serviceName, false);
                        }
                        else
                        {
                            string serviceName = ConnectionGuid.ToString() + typeof(T).Name;
                            res = ZyanConnection.CreateProxy<T>(serviceName, false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    try
                    {
                        // A connection failure is passed to CheckConnection and the whole lookup
                        // is repeated; other exceptions propagate.
                        CheckConnection(ex);
                        return GetService<T>();
                    }
                    catch (Exception ex2)
                    {
                        throw;
                    }
                }
                // When the server reported no connection, no proxy was built above, so a proxy
                // under the plain type name is returned.
                if (res == null)
                {
                    string serviceName = typeof(T).Name;
                    res = ZyanConnection.CreateProxy<T>(serviceName, false);
                }

                return (T)res;
            }
            else
                return ExecuteWait<T>(() => { return server.GetService<T>(ConnectionGuid); }, 10 * 60 * 1000);
        }

        #region IDisposable Members

        /// <summary>
        /// Clears the client cache and drops the connector data; the session is left open.
        /// </summary>
        public virtual void Dispose()
        {
            DBCache.Clear();
            connectorData = null;
        }

        #endregion

        #region IBatchSaveService Members


        /// <summary>
        /// Each batch method forwards to the IBatchSaveService obtained from
        /// DatabaseHelper.Connector's GetService and returns its result.
        /// </summary>
        bool IBatchSaveService.BeginBatchSaveRow(string type)
        {
            IBatchSaveService bss = DatabaseHelper.Connector.GetService<IBatchSaveService>();
            return bss.BeginBatchSaveRow(type);
        }

        bool IBatchSaveService.EndBatchSaveRow(string type)
        {
            IBatchSaveService bss = DatabaseHelper.Connector.GetService<IBatchSaveService>();
            return bss.EndBatchSaveRow(type);
        }

        bool IBatchSaveService.BeginBatchDeleteObject(string type)
        {
            IBatchSaveService bss = DatabaseHelper.Connector.GetService<IBatchSaveService>();
            return bss.BeginBatchDeleteObject(type);
        }

        bool IBatchSaveService.EndBatchDeleteObject(string type)
        {
            IBatchSaveService bss = DatabaseHelper.Connector.GetService<IBatchSaveService>();
            return bss.EndBatchDeleteObject(type);
        }

        #endregion
    }
}
