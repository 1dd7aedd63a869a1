/*
 * Keeps the server's table of live database connectors, keyed by connection Guid, and controls how
 * they are created, found and removed. Connect first tries to reuse an existing connector for the
 * same user, password, machine and platform. Otherwise it enforces the licensed count for Windows
 * or mobile clients before it creates and registers a LocalConnector. GetConnector(Guid) stamps
 * each use on the entry's ConnectorInfo, and CheckConnectors disconnects entries idle for more
 * than ten minutes. Disconnect and CloseConnector remove entries from the shared
 * ConcurrentDictionary.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using Calculation.BaseControls;
using Calculation.Database;
using Calculation.Interfaces;
using Service;
using Zyan.Communication;
using Calculation.Service;
using CalculationServer.Services;

namespace CalculationServer
{
    class ServerConnector
    {
        public ServerConnector() { }

        private static ServerConnector instance = null;
        private static readonly object instanceLock = new object();
        internal static ServerConnector Instance
        {
            get
            {
                // Lazy creation under a lock, so threads that arrive first at the same time
                // share a single instance.
                lock (instanceLock)
                {
                    if (instance == null)
                    {
                        instance = new ServerConnector();
                    }
                    return instance;
                }
            }
        }

        internal void DeleteDBCacheObject(DBObject obj, LocalConnector lc)
        {
            // The cache is a static member of LocalConnectorBase, so the object is removed from
            // the cache shared by all connectors.
            LocalConnectorBase.DBCacheStatic.DeleteObject(obj);
        }

        private ConcurrentDictionary<Guid, ConnectorInfo> connectors = new ConcurrentDictionary<Guid, ConnectorInfo>();
        /// <summary>
        /// Assigning this replaces the whole registry, and every later lookup uses the new
        /// dictionary.
        /// </summary>
        public ConcurrentDictionary<Guid, ConnectorInfo> Connectors
        {
            get
            {
                return connectors;
            }
            set
            {
                connectors = value;
            }
        }

        /// <summary>
        /// Returns null for an unknown Guid, and also for a connector that has no current user;
        /// that case is logged. On success the use time is refreshed, which keeps CheckConnectors
        /// from killing the connector.
        /// </summary>
        public IDatabaseConnector GetConnector(Guid connectionGuid)
        {
            ConnectorInfo info;
            if (connectors.TryGetValue(connectionGuid, out info))
            {
                var res = info.Connector;
                if (res != null && res.CurrentUser == null)
                {
                    LogManager.Add("ERROR текущий пользователь отсутствует",true);
                    return null;
                }
                info.LastUseTime = DateTime.Now;
                return info.Connector;
            }
            else
                return null;
        }

        /// <summary>
        /// Keys are gathered first and disconnected afterwards, each in its own try, so one failing
        /// Disconnect does not stop the rest. For example, a last use at 10:00 checked at 10:11 is
        /// 11 minutes, which is over 10, so it is killed. Nothing is killed while a debugger is
        /// attached.
        /// </summary>
        public void CheckConnectors()
        {
            List<Guid> guids = new List<Guid>();
            foreach (KeyValuePair<Guid, ConnectorInfo> kv in connectors)
            {
                var time = kv.Value.LastUseTime;
                if ((DateTime.Now - time).TotalMinutes > 10 && !Debugger.IsAttached)
                {
                    try
                    {
                        LogManager.Add("kill connector");
                        guids.Add(kv.Key);
                    }
                    catch (Exception ex)
                    {
                        LogManager.Add(ex);
                    }
                }
            }
            foreach (var guid in guids)
            {
                try
                {
                    Disconnect(guid);
                }
                catch (Exception ex)
                {
                    LogManager.Add(ex);
                }
            }
        }

        /// <summary>
        /// With withAdmin false, a session of the user captioned "Admin" from the server's own
        /// machine is left out. With showSameOnMachine false, only the first connector per machine
        /// name and user Id is kept. Two sessions of user 5 from PC1 then count once.
        /// </summary>
        public List<ConnectorInfo> GetWindowsConnectors(bool withAdmin = true, bool showSameOnMachine = true)
        {
            List<ConnectorInfo> result = new List<ConnectorInfo>();
            foreach (var pair in connectors)
            {
                if (pair.Value == null)
                    continue;
                LocalConnector lc = pair.Value.Connector as LocalConnector;
                if (lc == null || lc.ConnectData == null || lc.CurrentUser == null)
                    continue;
                if (!withAdmin && lc.CurrentUser.UserCaption == "Admin" && lc.ConnectData.MachineName == Environment.MachineName)
                    continue;
                if (lc.ConnectData.Platform == global::Service.Platform.Windows)
                {
                    bool any = result.Any(x => (x.Connector as LocalConnector).ConnectData.MachineName == (pair.Value.Connector as LocalConnector).ConnectData.MachineName &&
                                (x.Connector.CurrentUser as DBObject).Id == ((pair.Value.Connector.CurrentUser as DBObject).Id));
                    if (!any || showSameOnMachine)
                        result.Add(pair.Value);
                }
            }

            return result;
        }

        /// <summary>
        /// Same filtering as GetWindowsConnectors, but it keeps Smartphone and CompactFramework
        /// clients and reads the caption through DBObject.
        /// </summary>
        public List<ConnectorInfo> GetTabletConnectors(bool withAdmin = true, bool showSameOnMachine = true)
        {
            List<ConnectorInfo> result = new List<ConnectorInfo>();
            foreach (var pair in connectors)
            {
                LocalConnector lc = pair.Value.Connector as LocalConnector;
                if (lc == null || lc.ConnectData == null || lc.CurrentUser == null)
                    continue;
                if (!withAdmin && (lc.CurrentUser as DBObject).Caption == "Admin" && lc.ConnectData.MachineName == Environment.MachineName)
                    continue;
                if (lc.ConnectData.Platform == global::Service.Platform.Smartphone || lc.ConnectData.Platform == global::Service.Platform.CompactFramework)
                {
                    bool any = result.Any(x => (x.Connector as LocalConnector).ConnectData.MachineName == (pair.Value.Connector as LocalConnector).ConnectData.MachineName &&
                                (x.Connector.CurrentUser as DBObject).Id == ((pair.Value.Connector.CurrentUser as DBObject).Id));
                    if (!any || showSameOnMachine)
                        result.Add(pair.Value);
                }
            }

            return result;
        }

        /// <summary>
        /// The first connector that matches caption, password, machine and platform is returned. If
        /// it is no longer Connected, it is disconnected and Guid.Empty is returned, so Connect
        /// goes on to create a fresh one.
        /// </summary>
        public Guid GetConnector(ConnectData connectData)
        {
            foreach (var kv in connectors)
            {
                LocalConnector connector = kv.Value.Connector as LocalConnector;
                if (connector.CurrentUser != null && (connector.CurrentUser as DBObject).Caption == connectData.UserName &&
                    connector.CurrentUser.Password == connectData.Password && connector.ConnectData.MachineName == connectData.MachineName &&
                    connector.ConnectData.Platform == connectData.Platform)
                {
                    LogManager.Add("get cached connector " + (kv.Value.Connector.CurrentUser as DBObject).Caption);
                    if (!kv.Value.Connector.Connected)
                    {
                        LogManager.Add("disconnect not connected connector " + (kv.Value.Connector.CurrentUser as DBObject).Caption);
                        Disconnect(kv.Key);
                        return Guid.Empty;
                    }
                    return kv.Key;
                }
            }
            return Guid.Empty;
        }

        public Guid Connect(ConnectData connectData)
        {
            // Waits while the server's plugins are loaded (VelraTroObject.Init).
            lock (this) { }
            Guid guid = GetConnector(connectData);
            if (guid != Guid.Empty)
                return guid;
            var licStatus = LicenseService.Instance.GetLicenseStatus();
            // The limit is 20 unless the license is registered, in which case the licensed count
            // for that client type applies. Counting uses both filters off, so the local Admin
            // session and repeat sessions from one machine and user do not consume a license. With
            // a limit of 20 and 20 counted connectors, the 21st is refused.
            int maxConnectorCount = 20;
            if (connectData.Platform == global::Service.Platform.Windows)
            {
                if (licStatus == LicenseStatus.Registered)
                {
                    maxConnectorCount = LicenseService.Instance.License.Alneza;
                }
                var winConnectors = GetWindowsConnectors(false, false);
                if (winConnectors.Count >= maxConnectorCount)
                {
                    throw new NotifyException(String.Format("Лицензии приложения в количестве {0} шт. уже использованы, обратитесь к администратору", maxConnectorCount));
                }
            }
            else
            {
                if (licStatus == LicenseStatus.Registered)
                {
                    maxConnectorCount = LicenseService.Instance.License.AlnezaMobile;
                }
                var tabConnectors = GetTabletConnectors(false, false);
                if (tabConnectors.Count >= maxConnectorCount)
                {
                    throw new NotifyException(String.Format("Лицензии мобильного приложения в количестве {0} шт. уже использованы, обратитесь к администратору", maxConnectorCount));
                }
            }
            var connector = new LocalConnector();
            // Only a connector whose own Connect succeeds is registered. A failure returns
            // Guid.Empty and the connector is not stored.
            if (connector.Connect(connectData))
            {
                guid = AddConnector(connector);
                return guid;
            }
            else
            {
                return Guid.Empty;
            }
        }

        /// <summary>
        /// When no usable connector is found (an unknown Guid or a missing user), the entry is
        /// still removed, but false is returned. A connector whose Disconnect returns false stays
        /// registered.
        /// </summary>
        public bool Disconnect(Guid connectionGuid)
        {
            var connector = GetConnector(connectionGuid);
            if (connector != null)
            {
                if (connector.Disconnect())
                {
                    CloseConnector(connectionGuid);
                    return true;
                }
            }
            else
            {
                CloseConnector(connectionGuid);
            }
            return false;
        }

        /// <summary>
        /// The key is the connector's own ConnectionGuid, and the indexer overwrites any entry
        /// already stored under it.
        /// </summary>
        public Guid AddConnector(IDatabaseConnector connector)
        {
            var guid = (connector as LocalConnector).ConnectionGuid;
            connectors[guid] = new ConnectorInfo(connector as LocalConnector);
            return guid;
        }

        /// <summary>
        /// This only removes the entry from the table and does not call the connector's Disconnect.
        /// It returns true when the key was present.
        /// </summary>
        public bool CloseConnector(Guid connectorGuid)
        {
            if (connectors.ContainsKey(connectorGuid))
            {
                ConnectorInfo ci = null;
                connectors.TryRemove(connectorGuid, out ci);
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Pairs a connector with the time it was last handed out. The time is set at construction, so
    /// a new connector gets a full ten minutes before CheckConnectors can remove it.
    /// </summary>
    class ConnectorInfo
    {
        public ConnectorInfo(IDatabaseConnector connector)
        {
            Connector = connector;
            lastUseTime = DateTime.Now;
        }
        private IDatabaseConnector connector;

        public IDatabaseConnector Connector
        {
            get { return connector; }
            set { connector = value; }
        }

        private DateTime lastUseTime;

        public DateTime LastUseTime
        {
            get { return lastUseTime; }
            set { lastUseTime = value; }
        }
    }
}
