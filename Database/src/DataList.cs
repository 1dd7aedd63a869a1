/*
 * Holds an ordered list of DataValue items, an optional lookup from keys to items, and a separate
 * main DataValue. Items come in through Add or AddNew, and only AddNew(key) records a key. Remove
 * drops key entries once an item no longer occurs in the list. Enumeration, Count and the
 * Connector setter work over the list items only. Binary serialization stores the main value and
 * the items by index, but not the keys.
 */
namespace Calculation.Database
{
    using System;
    using System.Collections.Generic;
    using System.Dynamic;
    using System.Linq;
    using System.Collections;
    using System.Runtime.Serialization;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Список значений
    /// Эквивалентно спискам в ScriptDotNET, но имеет дополнительные методы
    /// </summary>
    [Serializable]
    public class DataList : IEnumerable<DataValue>, Calculation.Interfaces.IDatabaseConnectorObject, ISerializable
    {
        string keyValue = "";

        DataValue value = new DataValue();

        List<DataValue> values = new List<DataValue>();

        /// <summary>
        /// Maps keys to items that are also in values. Add never touches it, so items added that
        /// way cannot be found by key.
        /// </summary>
        Dictionary<object, DataValue> keys = new Dictionary<object,DataValue>();

        #region Constructors
        public DataList()
        {
        }
        #endregion

        #region VirtualProperties/Methods
        public DataValue AddNew()
        {
            DataValue ret = new DataValue();
            Add(ret);
            return ret;
        }

        /// <summary>
        /// Assigning an existing key points it at the new item, and the earlier item stays in the
        /// list but can no longer be reached by key. A null key throws from the dictionary.
        /// </summary>
        public DataValue AddNew(object key)
        {
            DataValue ret = new DataValue();
            Add(ret);
            keys[key] = ret;
            return ret;
        }

        public DataValue Find(object key)
        {
            DataValue ret = null;
            if (keys.TryGetValue(key, out ret))
            {
                return ret;
            }
            return null;
        }

        /// <summary>
        /// Items are shared, not copied, and the keys of dl are not carried over.
        /// </summary>
        public void Add(DataList dl)
        {
            foreach (var dv in dl)
            {
                values.Add(dv);
            }
        }

        public void Add(DataValue dv)
        {
            values.Add(dv);
        }

        public bool Remove(DataValue value)
        {
            // List.Remove drops only the first occurrence, compared by reference. Key entries go
            // only when no other occurrence is left, so an item added twice can still be found
            // after one removal.
            bool removed = values.Remove(value);
            if (removed && !values.Contains(value))
            {
                // ToList collects the matching keys first, because the dictionary cannot be
                // changed while it is being enumerated.
                foreach (var k in keys.Where(kv => kv.Value == value).Select(kv => kv.Key).ToList())
                {
                    keys.Remove(k);
                }
            }
            return removed;
        }
        public int Count
        {
            get
            {
                return values.Count;
            }
        }

        string KeyValue
        {
            get { return keyValue; }
            set { keyValue = value; }
        }

        public IDatabaseConnector Connector
        {
            get
            {
                return null;
            }
            set
            {
                // Passes the connector to each item but not to Value. The getter always returns
                // null.
                foreach (var dv in this.values)
                {
                    dv.Connector = value;
                }
            }
        }

        public override string ToString()
        {
            string s = "";
            // Output is the count on the first line, then one line per item.
            s += Count.ToString() + Environment.NewLine;
            foreach (var v in this)
            {
                s += v.ToString() + Environment.NewLine;
            }
            return s;
        }

        public DataValue Value
        {
            get { return value; }
            set { this.value = value; }
        }
        #endregion

        #region IEnumerable<DataValue> Members

        IEnumerator<DataValue> IEnumerable<DataValue>.GetEnumerator()
        {
            return values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return values.GetEnumerator();
        }

        #endregion

        #region ISerializable Members

        /// <summary>
        /// Rebuilds Value and the items in their saved order. The key lookup and KeyValue start
        /// empty.
        /// </summary>
        protected DataList(SerializationInfo info, StreamingContext context)
        {
            this.value = info.GetValue("MainObject", typeof(DataValue)) as DataValue;
            int count = info.GetInt32("ListCount");
            for (int i = 0; i < count; i++)
            {
                var val = info.GetValue("Object" + i.ToString(), typeof(DataValue)) as DataValue;
                this.Add(val);
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("MainObject", this.value);
            info.AddValue("ListCount", this.Count);
            // Items are saved as Object0, Object1 and so on, matching the loop in the
            // deserialization constructor.
            for (int i = 0; i < this.Count; i++)
            {
                var val = this.values[i];
                info.AddValue("Object" + i.ToString(), val);
            }
        }
        #endregion
    }
}
