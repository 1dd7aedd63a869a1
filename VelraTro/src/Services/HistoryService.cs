/*
 * Writes and reads change-history rows in the ObjectsHistory table through the LocalConnector
 * assigned to Connector, which must be set before any call. Writes, per-object reads and deletes
 * use the Connection property, which prefers Connection1 over Connection. GetHistory by date range
 * reads both connections and merges the results, tagging each row with its source connection
 * string. MoveData copies the rows from Connection into Connection1 and then clears the table on
 * Connection. LockSave and UnlockSave toggle a flag that makes the writing methods return without
 * inserting unless the lock is ignored.
 */
using System;
using System.Collections.Generic;
using Calculation.Interfaces;
using System.Data;
using System.Data.Common;
using System.Windows.Forms;
using Calculation.Database;
using Calculation.Controls.Service;

namespace CalculationServer.Services
{
    internal class HistoryService : ServerService, IHistory
    {
        private LocalConnector connector = null;
        /// <summary>
        /// LockSave sets this flag and UnlockSave clears it. While it is set, writes with
        /// ignoreLock false return false and the FieldChange overload returns at once.
        /// </summary>
        bool lockSave = false;

        DbConnection Connection
        {
            get
            {
                // When a second connection is configured, it receives all writes, per-object reads
                // and deletes.
                if (Connector.Connection1 != null) return Connector.Connection1;
                return Connector.Connection;
            }
        }

        public bool AddToHistory(Guid objectGuid, string change, string changeType, object oldValue, object newValue, bool ignoreLock)
        {
            try
            {
                // Returns false without writing when saving is locked and the lock is not ignored.
                // Errors from the insert propagate to the caller.
                if (lockSave && !ignoreLock) return false;
                string sql = "INSERT INTO `ObjectsHistory` (`ObjectId`, `UserId`, `ChangeDate`, `ChangeText`, `ChangeType`, `OldValue`, `NewValue`) " +
                "VALUES (@ObjectId, @UserId, @ChangeDate, @ChangeText, @ChangeType, @OldValue, @NewValue)";

                using (DbCommand cmd = Connector.LC.CreateCommand(sql, Connection))
                {
                cmd.Parameters.Add(LocalConnectorBase.CreateParam(DbType.Guid, "@ObjectId", objectGuid));
                // The current user's id is recorded, so Connector.CurrentUser must be set.
                cmd.Parameters.Add(LocalConnectorBase.CreateParam(DbType.Int32, "@UserId", Connector.CurrentUser.Id));
                cmd.Parameters.Add(LocalConnectorBase.CreateParam(DbType.DateTime, "@ChangeDate", DateTime.Now));
                cmd.Parameters.Add(LocalConnectorBase.CreateParam(DbType.AnsiStringFixedLength, "@ChangeText", change));
                cmd.Parameters.Add(LocalConnectorBase.CreateParam(DbType.AnsiStringFixedLength, "@ChangeType", changeType));
                // Convert.ToString turns a null value into an empty string, so absent values are
                // stored as empty text.
                cmd.Parameters.Add(LocalConnectorBase.CreateParam(DbType.AnsiStringFixedLength, "@OldValue", Convert.ToString(oldValue)));
                cmd.Parameters.Add(LocalConnectorBase.CreateParam(DbType.AnsiStringFixedLength, "@NewValue", Convert.ToString(newValue)));
                cmd.ExecuteNonQuery1();
                }
            }
            catch (Exception)
            {
                throw;
            }
            return true;
        }

        public bool AddToHistory(Guid objectGuid, string change, string changeType, object oldValue, object newValue)
        {
            // This overload always passes ignoreLock true, so it writes even while saving is
            // locked.
            return AddToHistory(objectGuid, change, changeType, oldValue, newValue, true);
        }

        public void LockSave()
        {
            lockSave = true;
        }

        public void UnlockSave()
        {
            lockSave = false;
        }

        public void AddToHistory(Guid objectGuid, string change, string changeType, List<FieldChange> changes)
        {
            // The lock is checked only here, at call time. The inserts below run on a new thread
            // and ignore the lock, so a LockSave issued after this call does not stop them. The
            // caller does not wait for the thread, and errors are logged rather than thrown.
            if (lockSave) return;
            System.Threading.Thread th = new System.Threading.Thread(delegate()
            {
                try
                {
                    bool changed = AddToHistory(objectGuid, change, changeType, true);                    
                    if (changes != null)
                    {
                        foreach (FieldChange fc in changes)
                        {
                            // A field whose old and new values are both null is skipped. Names
                            // ending in "_F" get the flag wording, and the change type is
                            // "ChangeProperty_" followed by the field name.
                            if(fc.OldValue != null || fc.NewValue != null)
                            {
                                if (fc.Name.EndsWith("_F"))
                                    AddToHistory(objectGuid, "Изменение флагов '" + fc.Name + "'", "ChangeProperty_" + fc.Name, fc.OldValue, fc.NewValue);
                                else
                                    AddToHistory(objectGuid, "Изменение свойства '" + fc.Name + "'", "ChangeProperty_" + fc.Name, fc.OldValue, fc.NewValue);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Calculation.Service.LogManager.Add(ex);
                }
            });
            // A new Thread is a foreground thread by default, so it can keep the process running
            // until its inserts finish.
            th.Start();
        }

        public bool AddToHistory(Guid objectGuid, string change, string changeType)
        {
            // Unlike the object-value overload, this one respects the save lock.
            return AddToHistory(objectGuid, change, changeType, false);
        }

        public bool AddToHistory(Guid objectGuid, string change, string changeType, bool ignoreLock)
        {
            if (lockSave && !ignoreLock) return false;
            string sql = "INSERT INTO `ObjectsHistory` (`ObjectId`, `UserId`, `ChangeDate`, `ChangeText`, `ChangeType`) " +
            "VALUES (@ObjectId, @UserId, @ChangeDate, @ChangeText, @ChangeType)";

            using (DbCommand cmd = Connector.LC.CreateCommand(sql, Connection))
            {
            cmd.Parameters.Add(LocalConnectorBase.CreateParam(DbType.Guid, "@ObjectId", objectGuid));
            cmd.Parameters.Add(LocalConnectorBase.CreateParam(DbType.Int32, "@UserId", Connector.CurrentUser.Id));
            cmd.Parameters.Add(LocalConnectorBase.CreateParam(DbType.DateTime, "@ChangeDate", DateTime.Now));
            cmd.Parameters.Add(LocalConnectorBase.CreateParam(DbType.AnsiStringFixedLength, "@ChangeText", change));
            cmd.Parameters.Add(LocalConnectorBase.CreateParam(DbType.AnsiStringFixedLength, "@ChangeType", changeType));
            cmd.ExecuteNonQuery1();
            }
            return true;
        }

        public void MoveData()
        {
            // This runs only when a second connection exists. Connection then returns Connection1,
            // so each row read from the primary connection is inserted into Connection1.
            if (Connector.Connection1 == null) return;
            using(DbCommand cmd = Connector.LC.CreateCommand())
            {
            string sql = "";
            sql = "SELECT * FROM ObjectsHistory";
            cmd.Connection = Connector.Connection;
            cmd.CommandText = Connector.LC.SetCommandText(sql);
            DbDataAdapter da = Connector.LC.CreateDataAdapter();
            da.SelectCommand = cmd;
            DataTable dt = new DataTable();
            da.Fill(dt);
            foreach (DataRow r in dt.Rows)
            {
                Guid ObjectId = (Guid)r["ObjectId"];
                DateTime ChangeDate = Convert.ToDateTime(r["ChangeDate"]);
                Int32 UserId = Convert.ToInt32(r["UserId"]);
                string ChangeText = Convert.ToString(r["ChangeText"]);
                string ChangeType = Convert.ToString(r["ChangeType"]);
                object OldValue = r["OldValue"];
                object NewValue = r["NewValue"];

                sql = "INSERT INTO `ObjectsHistory` (`ObjectId`, `UserId`, `ChangeDate`, `ChangeText`, `ChangeType`, `OldValue`, `NewValue`) " +
                "VALUES (@ObjectId, @UserId, @ChangeDate, @ChangeText, @ChangeType, @OldValue, @NewValue)";

                using (DbCommand cmd2 = Connector.LC.CreateCommand(sql, Connection))
                {
                cmd2.Parameters.Add(LocalConnectorBase.CreateParam(DbType.Guid, "@ObjectId", ObjectId));
                cmd2.Parameters.Add(LocalConnectorBase.CreateParam(DbType.Int32, "@UserId", UserId));
                cmd2.Parameters.Add(LocalConnectorBase.CreateParam(DbType.DateTime, "@ChangeDate", ChangeDate));
                cmd2.Parameters.Add(LocalConnectorBase.CreateParam(DbType.AnsiStringFixedLength, "@ChangeText", ChangeText));
                cmd2.Parameters.Add(LocalConnectorBase.CreateParam(DbType.AnsiStringFixedLength, "@ChangeType", ChangeType));
                // The old and new values are passed as read, with no string conversion, so
                // database nulls go through unchanged.
                cmd2.Parameters.Add(LocalConnectorBase.CreateParam(DbType.AnsiStringFixedLength, "@OldValue", OldValue));
                cmd2.Parameters.Add(LocalConnectorBase.CreateParam(DbType.AnsiStringFixedLength, "@NewValue", NewValue));
                cmd2.ExecuteNonQuery1();
                }
            }
            // The primary table is cleared only after the loop ends. An insert error stops the
            // method before this delete, which leaves the rows already copied in both tables.
            sql = "Delete * FROM ObjectsHistory";
            cmd.Connection = Connector.Connection;
            cmd.CommandText = Connector.LC.SetCommandText(sql);
            cmd.ExecuteNonQuery1();
            }
        }

        public DataTable GetHistory(DateTime start, DateTime end)
        {
            // The primary connection is always read, and rows from Connection1 are merged in when
            // it exists.
            DataTable dt = GetHistory(start, end, Connector.Connection);
            if (Connector.Connection1 != null)
            {
                DataTable dt2 = GetHistory(start, end, Connector.Connection1);
                dt.Merge(dt2);
            }
            return dt;
        }

        public DataTable GetHistory(DateTime start, DateTime end, DbConnection con)
        {
            using(DbCommand cmd = Connector.LC.CreateCommand())
            {
            string sql = "";
            cmd.Parameters.Add(LocalConnectorBase.CreateParam(DbType.DateTime, "@Start", start));
            cmd.Parameters.Add(LocalConnectorBase.CreateParam(DbType.DateTime, "@End", end));
            sql = "SELECT * FROM ObjectsHistory WHERE ChangeDate >= @Start AND ChangeDate <= @End";
            cmd.Connection = con;
            cmd.CommandText = Connector.LC.SetCommandText(sql);
            DbDataAdapter da = Connector.LC.CreateDataAdapter();
            da.SelectCommand = cmd;
            DataTable dt = new DataTable();
            da.Fill(dt);
            // The added column holds the connection string, so merged rows show which database
            // each one came from.
            dt.Columns.Add(new DataColumn("Connection"));
            foreach (DataRow dr in dt.Rows)
            {
                dr["Connection"] = con.ConnectionString;
            }
            return dt;
            }
        }

        public DataTable GetHistory(Guid objectGuid)
        {
            using(DbCommand cmd = Connector.LC.CreateCommand())
            {
            string sql = "";
            cmd.Parameters.Add(LocalConnectorBase.CreateParam(DbType.Guid, "@ObjectId", objectGuid));
            sql = "SELECT * FROM ObjectsHistory WHERE ObjectId = @ObjectId";
            // Only the preferred connection is read, so while Connection1 is set, rows still on
            // the primary connection are not returned.
            cmd.Connection = Connection;
            cmd.CommandText = Connector.LC.SetCommandText(sql);
            DbDataAdapter da = Connector.LC.CreateDataAdapter();
            da.SelectCommand = cmd;
            DataTable dt = new DataTable();
            da.Fill(dt);
            dt.Columns.Add(new DataColumn("Connection"));
            foreach (DataRow dr in dt.Rows)
            {
                dr["Connection"] = Connection.ConnectionString;
            }
            return dt;
            }
        }

        public LocalConnector Connector
        {
            get
            {
                return connector;
            }
            set
            {
                connector = value;
            }
        }



        public bool Delete(Guid objectGuid)
        {
            // Deletes on the preferred connection only, and returns true whenever no exception is
            // thrown.
            using(DbCommand cmd = Connector.LC.CreateCommand())
            {
            string sql = "DELETE FROM ObjectsHistory WHERE ObjectId = @ObjectId";
            cmd.Parameters.Add(LocalConnectorBase.CreateParam(DbType.Guid, "@ObjectId", objectGuid));
            cmd.Connection = Connection;
            cmd.CommandText = Connector.LC.SetCommandText(sql);
            cmd.ExecuteNonQuery1();
            }
            return true;
        }
    }
}
