/*
 * Keeps an ordered list of typed values for one property of an owner object. Every mutation
 * through AddValue, SetValue, InsertValue, RemoveValue or Clear reports the change to the owner.
 * Typed subclasses supply the binary read and write of each item and the parsing of the
 * separator-joined string form produced by GetFieldStringValue. CreateMultiValue chooses the
 * subclass from the property template's type, and the non-generic IMultiValue members box, cast
 * and forward to the typed members.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using Calculation.Service;

namespace Calculation.Database
{
    /// <summary>
    /// Класс для хранения мнгоценного значения свойства объекта
    /// </summary>
    public class MultiValue<T>: ICloneable, IMultiValue, IRemotable, IXmlSerializable
    {
        #region Variables
        /// <summary>
        /// When Owner is null, mutations raise no change notification.
        /// </summary>
        IElementWithProperties owner;
        string propertyName;
        /// <summary>
        /// Filled lazily from Owner by PropertyName when first read.
        /// </summary>
        PropertyTemplate propertyTemplate;
        protected List<T> values= new List<T>();
        /// <summary>
        /// Stored as a byte, so ReadVersion values above 255 are truncated by the setter.
        /// </summary>
        protected byte readVersion =0;
        #endregion Variables

        #region Constructors
        public MultiValue()
        {
        }

        /// <summary>
        /// Enum properties share MultiValueInteger, DateTime and Date share MultiValueDate, and
        /// Link and ProductLink share MultiValueObjectBase. Any type not listed returns null, so
        /// callers must handle a null result.
        /// </summary>
        public static IMultiValue CreateMultiValue(PropertyTemplate pt)
        {
            IMultiValue multi = null;
            switch (pt.Type)
            {
                case PropertyType.String:
                    multi = new MultiValueString();
                    break;
                case PropertyType.Integer:
                    multi = new MultiValueInteger();
                    break;
                case PropertyType.Long:
                    multi = new MultiValueLong();
                    break;
                case PropertyType.Enum:
                    multi = new MultiValueInteger();
                    break;
                case PropertyType.Boolean:
                    multi = new MultiValueBoolean();
                    break;
                case PropertyType.Double:
                    multi = new MultiValueDouble();
                    break;
                case PropertyType.DateTime:
                case PropertyType.Date:
                    multi = new MultiValueDate();
                    break;
                case PropertyType.Link:
                case PropertyType.ProductLink:
                    multi = new MultiValueObjectBase();
                    break;
                case PropertyType.TimeSpan:
                    multi = new MultiValueTimeSpan();
                    break;
            }
            return multi;
        }

        public virtual void SetValue(object value)
        {
        }

        /// <summary>
        /// The same character joins items in GetFieldStringValue and splits them in the subclasses'
        /// SetValue.
        /// </summary>
        internal static char Separator
        {
            get
            {
                return '║';
            }
        }

        /// <summary>
        /// A separator follows every item, including the last one: values 1 and 2 give "1║2║", and
        /// an empty list gives "". The integer, long, boolean and time span parsers skip the empty
        /// piece left after the final separator.
        /// </summary>
        public virtual string GetFieldStringValue()
        {
            string result = "";
            char ch = '║';
            char spliter = '║';
            foreach (T item in Values)
            {
                result = result + GetItemFieldValue(item) + MultiValue<T>.Separator;
            }
            return result;
        }

        /// <summary>
        /// Subclasses override this with invariant-culture formatting so the text parses back the
        /// same way.
        /// </summary>
        protected virtual string GetItemFieldValue(T item)
        {
            return item.ToString();
        }
        #endregion Constructors

        #region Public Member Methods

        #region CRUD

        /// <summary>
        /// Reading returns the first item, or default(T) when the list is empty. Setting replaces
        /// the whole list with a single item, so one assignment raises two change notifications,
        /// one from Clear and one from AddValue.
        /// </summary>
        public virtual T Value
        {
            get
            {
                if (Values != null && Values.Count > 0)
                    return Values[0];
                else
                    return default(T);
            }
            set
            {
                Clear();
                AddValue(value);
            }
        }

        /// <summary>
        /// Reports the template's Name and Saveble flag to the owner. This requires Owner to be a
        /// DBObject and PropertyTemplate to be resolvable.
        /// </summary>
        protected void OnChanged()
        {
            if (this.Owner != null)
                (this.Owner as DBObject).PropertyIsChanged(this.PropertyTemplate.Name, this, this, (this.PropertyTemplate.Saveble));
        }

        #region Add
        public virtual void AddValue(T value)
        {
            Values.Add(value);
            OnChanged();
        }
        #endregion Add

        #region Clear
        public virtual void Clear()
        {
            Values.Clear();
            OnChanged();
        }
        #endregion Clear

        #region Count
        public virtual int Count
        {
            get
            {
                return Values.Count;
            }
        }
        #endregion Count

        #region Set
        /// <summary>
        /// An index at or past Count appends at the end rather than at that position: with Count 1,
        /// index 3 puts the item at position 1. A negative index throws from the list indexer.
        /// </summary>
        public virtual void SetValue(T value, int index)
        {
            if (index < Values.Count)
            {
                Values[index] = value;
            }
            else
            {
                Values.Add(value);
            }
            OnChanged();
        }
        #endregion Set

        #region Insert
        /// <summary>
        /// The list's Insert throws when index is greater than Count.
        /// </summary>
        public virtual void InsertValue(T value, int index)
        {
            Values.Insert(index, value);
            OnChanged();
        }
        #endregion Insert

        /// <summary>
        /// Removes the first equal item only, and raises a change notification even when nothing
        /// was removed.
        /// </summary>
        public virtual void RemoveValue(T value)
        {
            Values.Remove(value);
            OnChanged();
        }
        public virtual void RemoveValueAt(int index)
        {
            Values.RemoveAt(index);
            OnChanged();
        }

        /// <summary>
        /// Returns the live list, so changes made through it skip OnChanged.
        /// </summary>
        public virtual List<T> Values
        {
            get
            {
                return values;
            }
        }

        #endregion CRUD

        /// <summary>
        /// Version for read and write
        /// </summary>
        public int Version
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// The version after which the remotable object is serialized
        /// </summary>
        public int ReadVersion
        {
            get { return readVersion; }
            set { readVersion = (byte)value; }
        }
        #endregion Public Member Methods

        #region Public Properties
        public IElementWithProperties Owner
        {
            get
            {
                return owner;
            }
            set
            {
                owner = value;
            }
        }

        /// <summary>
        /// The lazy lookup needs Owner to be set whenever no template has been assigned.
        /// </summary>
        public PropertyTemplate PropertyTemplate
        {
            get
            {
                if (propertyTemplate == null)
                    propertyTemplate = Owner.GetPropertyTemplate(PropertyName);
                return propertyTemplate;
            }
            set
            {
                propertyTemplate = value;
            }
        }

        public RowPropertyHelper RowPropertyHelper
        {
            get
            {
                return Owner.RowPropertyHelper;
            }
        }


        public PropertyType PropertyType
        {
            get
            {
                return this.PropertyTemplate.Type;
            }
        }


        
        #endregion Public Properties

        #region IMultiValue

        PropertyTemplate IMultiValue.PropertyTemplate
        {
            get
            {
                return PropertyTemplate;
            }
            set
            {
                PropertyTemplate = value;
            }
        }

        PropertyType IMultiValue.PropertyType
        {
            get
            {
                return PropertyType;
            }
        }

        IElementWithProperties IMultiValue.Owner { get { return Owner; } set { Owner = value; } }
       

        /// <summary>
        /// Builds a new list of boxed items on each call, so changes to the returned list do not
        /// affect this object.
        /// </summary>
        List<object> IMultiValue.Values
        {
            get
            {
                List<object> list = new List<object>();
                foreach (T value in Values)
                {
                    list.Add(value);
                }
                return list;
            }
        }

        int IMultiValue.Count
        {
            get
            {
                return Count;
            }
        }

        /// <summary>
        /// Null becomes default(T); any other value is cast, and a mismatched type throws
        /// InvalidCastException.
        /// </summary>
        object IMultiValue.Value
        {
            get
            {
                return Value;
            }
            set
            {
                if (value != null)
                {
                    Value = (T)value;
                }
                else
                    Value = default(T);
            }
        }

        #endregion

        public string PropertyName 
        { 
            get 
            {
                return propertyName; 
            }
            set 
            { 
                propertyName = value;
            }
        }
        #region Equals

        /// <summary>
        /// Compares only the first item with b. Values [5, 7] compared with 5 give true, and an
        /// empty instance compares as unequal to a non-null b.
        /// </summary>
        public static bool operator ==(MultiValue<T> a, T b)
        {
            if (object.ReferenceEquals(a, b))
            {
                return true;
            }
            // If one is null, but not both, return false. 
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }
            if (object.ReferenceEquals(a.Value, b))
            {
                return true;
            }
            // If one is null, but not both, return false. 
            if (((object)a.Value == null) || ((object)b == null))
            {
                return false;
            }
            return a.Value.Equals(b);
        }

        public static bool operator !=(MultiValue<T> a, T b)
        {
            return !(a == b);
        }

        #endregion EQ

        #region ICloneable
        /// <summary>
        /// Only the values are copied; owner, property name and template are not carried over.
        /// CopyValues adds the items through AddValue.
        /// </summary>
        public object Clone()
        {
            MultiValue<T> newMultiValue = this.GetType().NewInstance() as MultiValue<T>;
            this.CopyValues(newMultiValue);
            return newMultiValue;
        }

        protected virtual void CopyValues(MultiValue<T> destination)
        {
            foreach (T item in Values)
            {
                destination.AddValue(item);
            }
        }
        #endregion ICloneable

        #region Serialization
        /// <summary>
        /// The stream holds the count followed by each item from WriteValue. Read consumes the
        /// count and calls ReadValue that many times, so every subclass must read back exactly what
        /// its WriteValue writes.
        /// </summary>
        public virtual void Write(SerializationWriter writer)
        {
            writer.Write(Count);
            for (int i = 0; i < this.Count; i++)
            {
                T value = Values[i];
                WriteValue(writer, value);
            }
        }

        protected virtual void WriteValue(SerializationWriter writer, object value)
        {
            writer.WriteObject(value);
        }

        /// <summary>
        /// Subclass ReadValue implementations call AddValue, so reading appends to any values
        /// already present rather than replacing them.
        /// </summary>
        public void Read(SerializationReader reader)
        {
            Int32 count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                ReadValue(reader, i);
            }
        }

        /// <summary>
        /// Reads part of the value
        /// </summary>
        /// <param name="reader">Readed stream</param>
        /// <param name="index">The value of the reading started from this index</param>
        protected virtual void ReadValue(SerializationReader reader, Int32 index)
        {
        }
        #endregion Serialization

        #region IMultiValue

        /// <summary>
        /// Null is stored as default(T), for example 0 for integers.
        /// </summary>
        void IMultiValue.AddValue(object value)
        {
            if (value != null)
                AddValue((T)value);
            else
                AddValue(default(T));
        }

        void IMultiValue.Clear()
        {
            Clear();
        }

        void IMultiValue.InsertValue(object value, int index)
        {
            if (value != null)
                InsertValue((T)value, index);
            else
                InsertValue(default(T), index);
        }
        
        /// <summary>
        /// There is no null check here: for a value-type T, null fails when it is unboxed.
        /// </summary>
        void IMultiValue.RemoveValue(object value)
        {
            RemoveValue((T)value);
        }
        
        void IMultiValue.RemoveValueAt(int index)
        {
            RemoveValueAt(index);
        }
        
        void IMultiValue.SetValue(object value, int index)
        {
            if (value != null)
                SetValue((T)value, index);
            else
                SetValue(default(T), index);
        }
        #endregion IMultiValue

        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            throw new NotSupportedException();
        }

        public void ReadXml(XmlReader reader)
        {
            throw new NotSupportedException();
        }

        public void WriteXml(XmlWriter writer)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region ToString
        /// <summary>
        /// Joins with ";" rather than Separator, so [1, 2] gives "1;2". This form is not the one
        /// the SetValue parsers read.
        /// </summary>
        public override string ToString()
        {
            return string.Join(";", Values.Select(x => Convert.ToString(x)).ToArray());
        }
        #endregion ToString
    }
}
