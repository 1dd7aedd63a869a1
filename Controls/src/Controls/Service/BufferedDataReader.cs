using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Calculation.Controls.Service
{
    /// <summary>
    /// The first result of a reader, read at once and kept in memory, with the source closed. A
    /// connection that allows one open reader at a time (MariaDB) is then free for the next command
    /// while the result is walked. The typed getters convert the stored values.
    /// </summary>
    public class BufferedDataReader : DbDataReader
    {
        private readonly string[] names;
        private readonly Type[] types;
        private readonly string[] typeNames;
        private readonly List<object[]> rows = new List<object[]>();
        private readonly int recordsAffected;
        private int position = -1;
        private bool closed;

        public BufferedDataReader(DbDataReader source)
        {
            names = new string[source.FieldCount];
            types = new Type[source.FieldCount];
            typeNames = new string[source.FieldCount];
            for (int i = 0; i < source.FieldCount; i++)
            {
                names[i] = source.GetName(i);
                types[i] = source.GetFieldType(i);
                typeNames[i] = source.GetDataTypeName(i);
            }
            while (source.Read())
            {
                object[] values = new object[source.FieldCount];
                source.GetValues(values);
                rows.Add(values);
            }
            recordsAffected = source.RecordsAffected;
            source.Close();
        }

        private object Current(int ordinal)
        {
            return rows[position][ordinal];
        }

        public override bool Read()
        {
            if (closed || position + 1 >= rows.Count)
            {
                position = rows.Count;
                return false;
            }
            position++;
            return true;
        }

        public override bool NextResult()
        {
            return false;
        }

        public override void Close()
        {
            closed = true;
        }

        public override int Depth
        {
            get { return 0; }
        }

        public override int FieldCount
        {
            get { return names.Length; }
        }

        public override bool HasRows
        {
            get { return rows.Count > 0; }
        }

        public override bool IsClosed
        {
            get { return closed; }
        }

        public override int RecordsAffected
        {
            get { return recordsAffected; }
        }

        public override object this[int ordinal]
        {
            get { return GetValue(ordinal); }
        }

        public override object this[string name]
        {
            get { return GetValue(GetOrdinal(name)); }
        }

        public override string GetName(int ordinal)
        {
            return names[ordinal];
        }

        public override int GetOrdinal(string name)
        {
            for (int i = 0; i < names.Length; i++)
            {
                if (string.Equals(names[i], name, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            throw new IndexOutOfRangeException(name);
        }

        public override Type GetFieldType(int ordinal)
        {
            return types[ordinal];
        }

        public override string GetDataTypeName(int ordinal)
        {
            return typeNames[ordinal];
        }

        public override object GetValue(int ordinal)
        {
            return Current(ordinal);
        }

        public override int GetValues(object[] values)
        {
            int count = Math.Min(values.Length, names.Length);
            Array.Copy(rows[position], values, count);
            return count;
        }

        public override bool IsDBNull(int ordinal)
        {
            return Current(ordinal) == null || Current(ordinal) == DBNull.Value;
        }

        public override bool GetBoolean(int ordinal)
        {
            return Convert.ToBoolean(Current(ordinal));
        }

        public override byte GetByte(int ordinal)
        {
            return Convert.ToByte(Current(ordinal));
        }

        public override char GetChar(int ordinal)
        {
            return Convert.ToChar(Current(ordinal));
        }

        public override short GetInt16(int ordinal)
        {
            return Convert.ToInt16(Current(ordinal));
        }

        public override int GetInt32(int ordinal)
        {
            return Convert.ToInt32(Current(ordinal));
        }

        public override long GetInt64(int ordinal)
        {
            return Convert.ToInt64(Current(ordinal));
        }

        public override float GetFloat(int ordinal)
        {
            return Convert.ToSingle(Current(ordinal));
        }

        public override double GetDouble(int ordinal)
        {
            return Convert.ToDouble(Current(ordinal));
        }

        public override decimal GetDecimal(int ordinal)
        {
            return Convert.ToDecimal(Current(ordinal));
        }

        public override DateTime GetDateTime(int ordinal)
        {
            return Convert.ToDateTime(Current(ordinal));
        }

        public override string GetString(int ordinal)
        {
            return Convert.ToString(Current(ordinal));
        }

        public override Guid GetGuid(int ordinal)
        {
            object value = Current(ordinal);
            if (value is Guid)
                return (Guid)value;
            if (value is byte[])
                return new Guid((byte[])value);
            return new Guid(Convert.ToString(value));
        }

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            byte[] data = (byte[])Current(ordinal);
            if (buffer == null)
                return data.Length;
            int count = (int)Math.Max(0, Math.Min(length, data.Length - dataOffset));
            Array.Copy(data, dataOffset, buffer, bufferOffset, count);
            return count;
        }

        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            char[] data = GetString(ordinal).ToCharArray();
            if (buffer == null)
                return data.Length;
            int count = (int)Math.Max(0, Math.Min(length, data.Length - dataOffset));
            Array.Copy(data, dataOffset, buffer, bufferOffset, count);
            return count;
        }

        /// <summary>
        /// Name, position and type of each column; every column may be null and none is a key.
        /// </summary>
        public override DataTable GetSchemaTable()
        {
            DataTable schema = new DataTable("SchemaTable");
            schema.Columns.Add("ColumnName", typeof(string));
            schema.Columns.Add("ColumnOrdinal", typeof(int));
            schema.Columns.Add("ColumnSize", typeof(int));
            schema.Columns.Add("DataType", typeof(Type));
            schema.Columns.Add("AllowDBNull", typeof(bool));
            schema.Columns.Add("IsKey", typeof(bool));
            schema.Columns.Add("IsUnique", typeof(bool));
            schema.Columns.Add("IsAutoIncrement", typeof(bool));
            schema.Columns.Add("IsReadOnly", typeof(bool));
            for (int i = 0; i < names.Length; i++)
                schema.Rows.Add(names[i], i, -1, types[i], true, false, false, false, false);
            return schema;
        }

        public override IEnumerator GetEnumerator()
        {
            return new DbEnumerator(this);
        }
    }
}
