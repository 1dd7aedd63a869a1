/*
 * Reads and writes per-user string settings through the shared Connector, which must be assigned
 * before any method runs, since every call dereferences it. SetProperty encodes the text with the
 * same Unicode encoding that GetProperties and GetProperty use to decode it, so values round-trip.
 * GetProperties loads all of a user's keys into a dictionary, and GetProperty fetches one key.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Calculation.Interfaces;
using System.Data.Common;
using System.Data;
using Calculation.Database;
using Calculation.Controls.Service;

namespace CalculationServer.Services
{
    /// <summary>
    /// Key/value settings per user in the UserProps table; values are stored as UTF-16 bytes.
    /// </summary>
    internal class UserPropertiesService : ServerService, IUserPropertiesService
    {
        /// <summary>
        /// Starts as null, so calling any method before the Connector setter has run throws on
        /// Connector.LC.
        /// </summary>
        private LocalConnector connector = null;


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
        
        /// <summary>
        /// Implemented as a delete followed by an insert, without a transaction, so a failure
        /// between the two loses the key. Two concurrent writers can leave duplicate rows.
        /// </summary>
        public void SetProperty(int userId, string name, string value)
        {
            string sql = "";
            // A null value throws here, before the old row is deleted.
            byte[] ba = System.Text.Encoding.Unicode.GetBytes(value);
            using(DbCommand cmd = Connector.LC.CreateCommand())
            {
            // The delete command is created empty and then given its connection and text, whereas
            // the insert below passes both to the CreateCommand overload.
            sql = "DELETE FROM UserProps WHERE UserId = @Id AND PropKey = @PropKey";
            cmd.Parameters.Add(LocalConnectorBase.CreateParam(DbType.Int32, "@Id", userId));
            // The key is bound as a non-Unicode fixed-length string, while the value goes in as
            // binary, so only the value keeps its UTF-16 text as bytes.
            cmd.Parameters.Add(LocalConnectorBase.CreateParam(DbType.AnsiStringFixedLength, "@PropKey", name));
            cmd.Connection = Connector.Connection;
            cmd.CommandText = Connector.LC.SetCommandText(sql);
            cmd.ExecuteNonQuery1();
            }
            sql = "INSERT INTO `UserProps` (`UserId`, `PropKey`, `PropValue`) " +
            "VALUES (@UserId, @PropKey, @PropValue)";

            using(DbCommand cmd = Connector.LC.CreateCommand(sql, Connector.Connection)) {
            cmd.Parameters.Add(LocalConnectorBase.CreateParam(DbType.Int32, "@UserId", userId));
            cmd.Parameters.Add(LocalConnectorBase.CreateParam(DbType.AnsiStringFixedLength, "@PropKey", name));
            // Encoding.Unicode is little-endian with no byte order mark from GetBytes. For
            // example, "ab" is stored as the four bytes 61 00 62 00.
            cmd.Parameters.Add(LocalConnectorBase.CreateParam(DbType.Binary, "@PropValue", ba));
            cmd.ExecuteNonQuery1();
            }
        }

        public Dictionary<string, string> GetProperties(int userId)
        {
            // The indexer assignment below overwrites, so if duplicate rows share a key, the last
            // one read wins.
            Dictionary<string, string> result = new Dictionary<string, string>();
            using(DbCommand cmd = Connector.LC.CreateCommand())
            {
            string sql = "";
            cmd.Parameters.Add(LocalConnectorBase.CreateParam(DbType.Int32, "@Id", userId));
            sql = "SELECT * FROM UserProps WHERE UserId = @Id";
            cmd.Connection = Connector.Connection;
            cmd.CommandText = Connector.LC.SetCommandText(sql);
            using (DbDataReader dr1 = cmd.ExecuteReader1())
            {
                while (dr1.Read())
                {
                    // Indexes are looked up by name on every row, so the method depends on the
                    // columns that SELECT * returns rather than on their order.
                    int vi = LocalConnectorBase.ColumnIndexByReaderName(dr1, "PropValue");
                    int ki = LocalConnectorBase.ColumnIndexByReaderName(dr1, "PropKey");
                    string value = "";

                    // Rows that fail to decode are skipped silently. A DBNull value becomes an
                    // empty string.
                    try
                    {
                        object o = dr1.GetValue(vi);
                        value = "";
                        if (!(o is DBNull))
                        {
                            // A value that is not a byte array throws an InvalidCastException
                            // here, and the catch below then drops the whole row, key included.
                            value = System.Text.Encoding.Unicode.GetString((byte[])o);
                        }
                        // Convert.ToString turns a DBNull key into an empty string, so such a row
                        // is stored under "".
                        string key = Convert.ToString(dr1.GetValue(ki));
                        if (key != null)
                            result[key] = value;
                    }
                    catch
                    {
                    }
                }
                dr1.Close();
                // Returning inside the using blocks still disposes the reader and then the
                // command.
                return result;
            }
            }
        }

        public string GetProperty(int userId, string name)
        {
            using(DbCommand cmd = Connector.LC.CreateCommand())
            {
            string sql = "";
            cmd.Parameters.Add(LocalConnectorBase.CreateParam(DbType.Int32, "@Id", userId));
            cmd.Parameters.Add(LocalConnectorBase.CreateParam(DbType.AnsiStringFixedLength, "@PropKey", name));
            sql = "SELECT * FROM UserProps WHERE UserId = @Id AND PropKey = @PropKey";
            cmd.Connection = Connector.Connection;
            cmd.CommandText = Connector.LC.SetCommandText(sql);
            using (DbDataReader dr1 = cmd.ExecuteReader1())
            {
                // A DBNull row leaves the result unchanged, so a null row read after a valid one
                // does not erase the earlier value.
                string result = null;
                // If duplicate rows exist, the last one read wins. Returns null when the key is
                // absent, which callers use to detect missing keys.
                while (dr1.Read())
                {
                    int vi = LocalConnectorBase.ColumnIndexByReaderName(dr1, "PropValue");

                    try
                    {
                        object o = dr1.GetValue(vi);
                        if (!(o is DBNull))
                        {
                            result = System.Text.Encoding.Unicode.GetString((byte[])o);
                        }
                    }
                    catch
                    {
                    }
                }
                dr1.Close();
                return result;
            }
            }
        }

    }
}
