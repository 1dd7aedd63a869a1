/*
 * Holds a multi-valued link property whose entries sit in one list as either Guid links or loaded
 * ObjectBase instances. Strings, Guids, single objects and lists come in through SetValue, the
 * implicit conversions and the add, set, insert and remove methods, and each of these ends with
 * OnChanged. Reading Values turns Guid entries into objects through RowPropertyHelper when an
 * Owner is set, and writes the results back into the list so later reads reuse them. Serialization
 * and the field string carry only the link Guids, so entries read back stay unresolved until
 * Values is next read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Calculation.Service;
using Calculation.Interfaces;

using GuidHelper = Service.GuidHelper;

namespace Calculation.Database
{
    public class MultiValueObjectBase : MultiValue<ObjectBase>, IEnumerable<DBObject>
    {

        /// <summary>
        /// Each entry is either a Guid link or an object, and Count counts both kinds.
        /// </summary>
        List<object> valuesObjects = new List<object>();

        public MultiValueObjectBase(ObjectBase value)
        {
            Value = value;
        }

        public MultiValueObjectBase()
        {
            values = null;
        }

        public static implicit operator MultiValueObjectBase(string value)
        {
            MultiValueObjectBase obj = new MultiValueObjectBase();
            obj.SetValue(value);
            return obj;
        }

        public override void SetValue(object value)
        {
            // A string is split on Separator, and each non-empty part that parses as a Guid is
            // stored at its split index; parts that are not Guids are dropped. SetLinkValue
            // appends when the index is past the end, so gaps close up: on an empty list, g1, an
            // empty part and then g2 put g1 at 0 and g2 at 1. Existing entries past the parsed
            // ones stay in place.
            if (value is string)
            {
                string val = (string)value;
                string[] guids = val.Split(MultiValue<ObjectBase>.Separator);
                if (!string.IsNullOrEmpty(val))
                    for (int i = 0; i < guids.Length; i++)
                    {
                        if (!string.IsNullOrEmpty(guids[i]))
                            if (GuidHelper.IsGuid(guids[i]))
                                SetLinkValue(new Guid(guids[i]), i);
                    }
            }

            if (value is ObjectBase)
                Value = value as ObjectBase;

            if (value is ObjectBaseList)
            {
                ObjectBaseList list = value as ObjectBaseList;
                foreach (ObjectBase obj in list)
                {
                    AddValue(obj);
                }
            }

            if (value is Guid)
            {
                Guid val = (Guid)value;
                SetLinkValue(val, 0);
            }

            // The base SetValue runs after every branch, whatever the type of the value.
            base.SetValue(value);
        }

        public Guid GetLinkValue(int index)
        {
            // An index at or past Count gives Guid.Empty, while a negative index throws from the
            // list indexer.
            if (index < valuesObjects.Count)
                return RowPropertyHelper.GetLinkValue(valuesObjects[index], PropertyTemplate.Type);
            else
                return Guid.Empty;
        }
        public void SetLinkValue(Guid value, int index)
        {
            // An index at or past Count appends rather than padding, so the new link lands at
            // position Count.
            if (index < valuesObjects.Count)
            {
                valuesObjects[index] = value;
            }
            else
            {
                valuesObjects.Add(value);
            }
            OnChanged();
        }

        public static implicit operator ObjectBase(MultiValueObjectBase obj)
        {
            return obj.Value;
        }

        public static implicit operator ObjectBaseList(MultiValueObjectBase obj)
        {
            return new ObjectBaseList(obj.Values);
        }

        public static implicit operator Row(MultiValueObjectBase obj)
        {
            // Gives null when Value is not a Row.
            return obj.Value as Row;
        }

        public static implicit operator MultiValueObjectBase(ObjectBase obj)
        {
            MultiValueObjectBase val = new MultiValueObjectBase();
            val.Value = obj;
            return val;
        }

        public static implicit operator MultiValueObjectBase(ObjectBaseList objects)
        {
            MultiValueObjectBase val = new MultiValueObjectBase();
            // A null list converts to an empty instance.
            if (objects != null)
            {
                foreach (ObjectBase obj in objects)
                {
                    val.AddValue(obj);
                }
            }
            return val;
        }
        public static implicit operator MultiValueObjectBase(Guid guid)
        {
            MultiValueObjectBase val = new MultiValueObjectBase();
            val.SetLinkValue(guid, 0);
            return val;
        }

        public override string GetFieldStringValue()
        {
            string str = "";
            // Every link, including the last, is followed by Separator: two links a and b give a,
            // Separator, b, Separator.
            for (int i = 0; i < valuesObjects.Count; i++)
            {
                str += GetLinkValue(i).ToString() + MultiValue<ObjectBase>.Separator;
            }
            return str;
        }

        public override void Write(SerializationWriter writer)
        {
            // Only the count and the link Guids are written, never the loaded objects, and
            // ReadValue stores each Guid back as an unresolved link at its index.
            writer.Write(Count);
            for (int i = 0; i < Count; i++)
            {
                Guid guidValue = GetLinkValue(i);
                writer.Write(guidValue);
            }
        }

        protected override void WriteValue(SerializationWriter writer, object value)
        {
            Guid guidValue = RowPropertyHelper.GetLinkValue(value, PropertyType);
            writer.Write(guidValue);
        }

        protected override void ReadValue(SerializationReader reader, int index)
        {
            Guid guidValue = reader.ReadGuid();
            SetLinkValue(guidValue, index);
        }

        /// <summary>
        /// Raises OnChanged once for the whole batch rather than once per item.
        /// </summary>
        public void AddValues(ObjectBaseList values)
        {
            foreach (var item in values)
            {
                valuesObjects.Add(item);
            }
            OnChanged();
        }

        public override void AddValue(ObjectBase value)
        {
            valuesObjects.Add(value);
            OnChanged();
        }

        /// <summary>
        /// Stores a raw entry, Guid or object, with no type check, and CopyValues uses it so copied
        /// links stay unresolved.
        /// </summary>
        internal void SetValue1(object value, int index)
        {
            if (index < Values.Count)
            {
                valuesObjects[index] = value;
            }
            else
            {
                valuesObjects.Add(value);
            }
            OnChanged();
        }

        public override void SetValue(ObjectBase value, int index)
        {
            if (index < Values.Count)
            {
                valuesObjects[index] = value;
            }
            else
            {
                valuesObjects.Add(value);
            }


            OnChanged();
        }

        /// <summary>
        /// List.Insert throws when the index is past Count, unlike SetValue, which appends.
        /// </summary>
        public override void InsertValue(ObjectBase value, int index)
        {
            valuesObjects.Insert(index, value);

            OnChanged();
        }

        public void RemoveValues(ObjectBaseList values)
        {
            foreach (var item in values)
            {
                valuesObjects.Remove(item);
            }
            OnChanged();
        }

        public override void RemoveValue(ObjectBase value)
        {
            valuesObjects.Remove(value);
            OnChanged();
        }

        public override void RemoveValueAt(int index)
        {
            valuesObjects.RemoveAt(index);
            OnChanged();
        }

        public override void Clear()
        {
            valuesObjects.Clear();
            OnChanged();
        }

        public override int Count
        {
            get
            {
                return valuesObjects.Count;
            }
        }

        public override ObjectBase Value
        {
            get
            {
                return base.Value;
            }
            set
            {
                // Assigning null removes every entry instead of storing a null value.
                if (value == null)
                    Clear();
                else
                    base.Value = value;
            }
        }

        public ObjectBaseList Objects
        {
            get
            {
                // Builds a new list from Values on every read, so each access can resolve links.
                return new ObjectBaseList(Values);
            }
        }

        protected override void CopyValues(MultiValue<ObjectBase> destination)
        {
            // The destination must be a MultiValueObjectBase whenever this instance has entries;
            // otherwise the cast yields null and the first SetValue1 call throws.
            MultiValueObjectBase val = destination as MultiValueObjectBase;
            for (int i = 0; i < valuesObjects.Count; i++)
            {
                val.SetValue1(valuesObjects[i], i);
            }
        }
    
        public IEnumerator<DBObject> GetEnumerator()
        {
            // Enumerates through Objects, so iterating resolves links just as reading Values does.
            return (Objects as System.Collections.Generic.IEnumerable<DBObject>).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return (Objects as System.Collections.Generic.IEnumerable<DBObject>).GetEnumerator();
        }

        public override List<ObjectBase> Values
        {
            get
            {
                if (DataSchema.Instance.Server)
                {
                }

                List<ObjectBase> result = new List<ObjectBase>();
                for (int i = 0; i < valuesObjects.Count; i++)
                {
                    object val = valuesObjects[i];
                    object obj = val;
                    if (Owner != null)
                    {
                        // A non-empty Guid is resolved to its object, and when the owner is
                        // cached, a Row that is not cached is reloaded through its link as well.
                        // Guid.Empty entries, and every entry while Owner is null, are returned as
                        // they are.
                        if ((val is Guid && (Guid)val != Guid.Empty) ||
                            (Owner as DBObject).Cached == true && val is Row && (val as Row).Cached == false)
                        {
                            obj = RowPropertyHelper.GetValueForLink(val, PropertyType, PropertyTemplate, RowPropertyHelper.GetLinkValue(val, PropertyType));
                            valuesObjects[i] = obj;
                        }
                    }
                    // Entries that are not ObjectBase, such as Guid.Empty or an unresolved Guid,
                    // show up as null, so the result keeps one slot per entry.
                    result.Add(obj as ObjectBase);
                }
                return result;
            }
        }

    }
}
