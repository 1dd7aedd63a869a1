/*
 * Represents a record of named values that can be read and written by name, either through
 * GetValue and SetValue or as dynamic members, since TryGetMember and TrySetMember forward to the
 * same dictionary. Binary serialization flattens each entry into indexed keys with a type tag, so
 * each value can be restored with its type. DBObject values are tagged with their type id and type
 * name and are resolved through DataTypes on restore. The Connector setter pushes a connector into
 * every stored value that accepts one, which also reaches nested DataValue and DataList objects.
 */
namespace Calculation.Database
{
    using System;
    using System.Collections.Generic;
    using System.Dynamic;
    using System.Linq;
    using System.Text;
    using System.Runtime.Serialization;

    /// <summary>
    /// Одно значение (динамическое)
    /// </summary>
    [Serializable]
    public class DataValue : DynamicObject, Calculation.Interfaces.IDatabaseConnectorObject, ISerializable, ICloneable, IConvertible
    {
        /// <summary>
        /// Keyed by member name with case-sensitive comparison. A value may be null, and only
        /// HasValue tells such an entry apart from a missing name.
        /// </summary>
        Dictionary<string, object> properties = new Dictionary<string, object>();

        #region Constructors
        public DataValue()
        { }
        #endregion

        #region ISerializable Members

        protected DataValue(SerializationInfo info, StreamingContext context)
        {
            // Entries are read back by index from 0 to count minus 1, the same numbering
            // GetObjectData uses.
            int count = info.GetInt32("Properties.Count");
            for (int i = 0; i < count; i++)
            {
                Type t = null;
                object obj = null;
                var name = info.GetString("Properties.Key" + i.ToString());

                var st = info.GetString("Properties.Type" + i.ToString());
                // An empty type tag marks a stored null. No value entry exists for it, so obj
                // stays null.
                if (st != "")
                {
                    if (st == "DBObject")
                    {
                        int typeId = info.GetInt32("Properties.TypeId" + i.ToString());
                        string tpName = info.GetString("Properties.TypeName" + i.ToString());

                        // An empty or null type name falls back to lookup by numeric type id.
                        // Otherwise the part type is found by its name.
                        if (tpName == string.Empty || tpName == null)
                            t = DataTypes.GetType(typeId);
                        else
                            t = DataTypes.GetPartType(tpName);
                    }
                    else
                        t = System.Type.GetType(st);
                }

                // If the type cannot be resolved, for example when Type.GetType finds no type of
                // that name, the entry is kept with a null value instead of failing.
                if (t != null)
                {
                    obj = info.GetValue("Properties.Value" + i.ToString(), t);
                }

                properties[name] = obj;
            }
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Properties.Count", properties.Count);
            // Numbers the entries in enumeration order. The constructor relies only on each key,
            // type and value sharing the same index.
            int count = 0;
            foreach (var kvp in this.properties)
            {
                info.AddValue("Properties.Key" + count.ToString(), kvp.Key);
                // For A = 5 and B = null this writes Properties.Count 2, Key0 "A", Type0 the
                // qualified name of Int32, Value0 5, then Key1 "B" and an empty Type1 with no
                // Value1.
                if (kvp.Value != null)
                {
                    // AssemblyQualifiedName carries the assembly name, so types from other
                    // assemblies can be found again on restore.
                    string typeName = kvp.Value.GetType().AssemblyQualifiedName;

                    // DBObject values are tagged with the literal "DBObject" plus their type id
                    // and type name, so on restore they are resolved through DataTypes rather than
                    // by CLR type name.
                    if (kvp.Value is DBObject)
                    {
                        var obj = kvp.Value as DBObject;
                        info.AddValue("Properties.TypeId" + count.ToString(), (obj as Calculation.Interfaces.IType).TypeId);
                        info.AddValue("Properties.TypeName" + count.ToString(), obj.GetTypeName());
                        info.AddValue("Properties.Type" + count.ToString(), "DBObject");
                    }
                    else
                    {
                        info.AddValue("Properties.Type" + count.ToString(), typeName);
                    }

                    info.AddValue("Properties.Value" + count.ToString(), kvp.Value);
                }
                else
                    info.AddValue("Properties.Type" + count.ToString(), "");
                count++;
            }
        }
        #endregion

        #region IDatabaseConnectorObject Members

        public IDatabaseConnector Connector
        {
            get
            {
                return null;
            }
            set
            {
                // Only values that implement IDatabaseConnectorObject receive the connector, and
                // other values are left alone. The getter always returns null.
                foreach (var v in this.properties.Values)
                {
                    var connectable = v as Calculation.Interfaces.IDatabaseConnectorObject;
                    if (connectable != null)
                    {
                        connectable.Connector = value;
                    }
                }
            }
        }
        #endregion

        #region DynamicObject Impl

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            // Always succeeds, so reading an unknown member gives null instead of a binder error.
            result = GetValue(binder.Name);
            return true;
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            // Setting a dynamic member adds the entry of that name or overwrites it.
            SetValue(binder.Name, value);
            return true;
        }
        #endregion

        public override string ToString()
        {
            string s = "";
            foreach (var kvp in this.properties)
            {
                // For A = 5 and B = null this gives "A = 5;B = ;", since Convert.ToString turns
                // null into an empty string.
                s += kvp.Key + " = " + Convert.ToString(kvp.Value) + ";";
            }
            return s;
        }

        #region Methods
        /// <summary>
        /// Needed to tell a missing name from a name stored with null, as GetValue returns null for
        /// both.
        /// </summary>
        public bool HasValue(string name)
        {
            if (properties.ContainsKey(name))
                return true;
            return false;
        }

        public object GetValue(string name)
        {
            object o = null;
            if (properties.TryGetValue(name, out o))
            {
                return o;
            }
            return null;
        }

        public void SetValue(string name, object value)
        {
            properties[name] = value;
        }

        /// <summary>
        /// Shallow copy: the new object has its own dictionary, but reference-type values are
        /// shared with the original.
        /// </summary>
        public DataValue Clone()
        {
            DataValue ret = new DataValue();
            foreach (var kvp in this.properties)
            {
                ret.SetValue(kvp.Key, kvp.Value);
            }
            return ret;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }
        #endregion

        #region IConvertible Members

        /// <summary>
        /// Reports TypeCode.Object, as the value is a composite record rather than a primitive.
        /// </summary>
        TypeCode IConvertible.GetTypeCode()
        {
            return TypeCode.Object;
        }

        bool IConvertible.ToBoolean(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        char IConvertible.ToChar(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        sbyte IConvertible.ToSByte(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        byte IConvertible.ToByte(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        short IConvertible.ToInt16(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        ushort IConvertible.ToUInt16(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        int IConvertible.ToInt32(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        uint IConvertible.ToUInt32(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        long IConvertible.ToInt64(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        ulong IConvertible.ToUInt64(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        float IConvertible.ToSingle(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        double IConvertible.ToDouble(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        decimal IConvertible.ToDecimal(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        DateTime IConvertible.ToDateTime(IFormatProvider provider)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The provider is ignored, and the text is the same as ToString().
        /// </summary>
        string IConvertible.ToString(IFormatProvider provider)
        {
            return this.ToString();
        }

        /// <summary>
        /// Returns the instance itself, whatever conversionType is requested.
        /// </summary>
        object IConvertible.ToType(Type conversionType, IFormatProvider provider)
        {
            return this;
        }
        #endregion
    }
}
