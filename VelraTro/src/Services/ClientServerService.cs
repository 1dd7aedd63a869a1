/*
 * Gives clients administrative views of the server: connected user ids, per-connection captions,
 * cache statistics and a log byte stream. It can also execute SQL text on one of two connections
 * of the LocalConnector passed to the constructor. Connection lists come from the shared
 * ServerConnector.Instance.Connectors dictionary. GetConnections and GetConnectionsCaptions skip
 * entries that lack a connector or a user. IsSystemDatabase classifies the configured database
 * purely by its file name.
 */
using System;

using System.Collections.Generic;

using System.Linq;


using Service = global::Calculation.Service;
using Calculation.Controls.Service;

namespace CalculationServer.Services
{
    class ClientServerService : ServerService, Calculation.Interfaces.IClientServerService
    {
        LocalConnector connector;
        public ClientServerService(LocalConnector lc)
        {
            connector = lc;
        }

        public bool IsSystemDatabase()

        {

            // This is true for either of two exact file names or any name containing "develop".
            // The string comparison is case-sensitive, so "Develop" would not match.
            if (Properties.Settings.Default.DatabaseName == "dimirdevelop.mdf" ||
                 Properties.Settings.Default.DatabaseName == "bugbase.accdb" ||
                Properties.Settings.Default.DatabaseName.Contains("develop"))

                return true;

            else

                return false;

        }

        System.Collections.Generic.List<int> Calculation.Interfaces.IClientServerService.GetConnections()

        {

            {

                List<int> res = new List<int>();

                // A user with several connections is added once per connection, so ids can repeat.
                foreach (KeyValuePair<Guid, ConnectorInfo> kvp in ServerConnector.Instance.Connectors)

                {

                    if (kvp.Value == null || kvp.Value.Connector == null || kvp.Value.Connector.CurrentUser == null)
                        continue;
                    res.Add(kvp.Value.Connector.CurrentUser.Id);

                }

                return res;

            }

        }



        int Calculation.Interfaces.IClientServerService.Execute(string str, bool mainDatabase)

        {

            string sSQL = "";

            using (System.Data.Common.DbCommand command = connector.LC.CreateCommand())

            {

                sSQL = str;

                // The command always comes from connector.LC; mainDatabase only chooses between
                // Connection and Connection1.
                if (mainDatabase)

                    command.Connection = connector.Connection;

                else

                    command.Connection = connector.Connection1;
                // The text is passed through SetCommandText before execution rather than being run
                // exactly as received.
                command.CommandText = connector.LC.SetCommandText(sSQL);


                // The count returned by ExecuteNonQuery1 goes back to the caller unchanged.
                int res = command.ExecuteNonQuery1();

                return res;

            }

        }



        string Calculation.Interfaces.IClientServerService.GetCacheSize()

        {

            string s = "";

            // The object count is read from the static DBCacheStatic, while the size comes from
            // ServerDBCache.CacheSize. Each of the two lines ends with Environment.NewLine.
            s = "Количество объектов в кеше " + LocalConnectorBase.DBCacheStatic.Objects.Count.ToString() + Environment.NewLine;

            s = s + "Размер кеша " + Calculation.Database.ServerDBCache.CacheSize.ToString() + Environment.NewLine;

            return s;

        }



        byte[] Calculation.Interfaces.IClientServerService.GetServerLog()

        {



            System.IO.MemoryStream ms = new System.IO.MemoryStream();



            // The dialog is created with a null owner and empty text, and whatever its Save writes
            // into the stream is returned as the log bytes.
            Calculation.Dialogs.CommonErrorDialog cr = new Calculation.Dialogs.CommonErrorDialog(null, "");



            cr.Save(ms);



            return ms.ToArray();

        }



        System.Collections.Generic.List<string> Calculation.Interfaces.IClientServerService.GetConnectionsCaptions()

        {

            List<string> res = new List<string>();

            foreach (KeyValuePair<Guid, ConnectorInfo> kvp in ServerConnector.Instance.Connectors)

            {

                // s begins as "true", becomes the connector's Connected value, or becomes the
                // exception message if reading that value throws.
                string s = "true";

                try
                {

                    if (kvp.Value == null || kvp.Value.Connector == null)

                    {

                        continue;

                    }

                    if (kvp.Value.Connector != null)

                        s = kvp.Value.Connector.Connected.ToString();

                    else

                        s = "false";

                }

                catch (Exception ex)

                {

                    s = ex.Message;

                }



                // Only LocalConnector entries that have ConnectData and a current user produce a
                // caption; any other entry is dropped even though s was computed for it.
                LocalConnector lc = kvp.Value.Connector as LocalConnector;


                if (lc != null)
                {
                    if (lc == null || (lc != null && lc.ConnectData == null) || lc.CurrentUser == null)

                        continue;

                    // Produces text shaped like "Admin - PC1 - <platform> - <last use time> - <key
                    // guid>  connected = True", with two spaces before "connected".
                    res.Add(lc.CurrentUser.Caption + " - " + lc.ConnectData.MachineName + " - " + lc.ConnectData.Platform.ToString()
                        + " - " + kvp.Value.LastUseTime.ToString() + " - " + kvp.Key.ToString() + "  connected = " + s);

                }
            }

            return res;

        }

        public List<string> GetWindowsConnectionsCaptions()
        {

            List<ConnectorInfo> lst = ServerConnector.Instance.GetWindowsConnectors(false, false);


            // Unlike GetConnections, entries are not filtered here, so every returned connector is
            // expected to have a current user.
            List<string> res = lst.Select(x => x.Connector.CurrentUser.Caption).ToList();

            return res;
        }

        public List<string> GetTabletConnectionsCaptions()
        {

            List<ConnectorInfo> lst = ServerConnector.Instance.GetTabletConnectors(false, false);


            // This uses the same projection as the Windows list, applied to the tablet connectors.
            List<string> res = lst.Select(x => x.Connector.CurrentUser.Caption).ToList();

            return res;
        }
    }
}
