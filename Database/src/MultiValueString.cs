/*
 * Stores one or more strings. The string form is split on the separator and every piece, including
 * empty ones, is stored at its index, so "a║b" gives [a, b]. Each item is written and read as a
 * string, appending on read.
 */
using System;
using Calculation.Service;

namespace Calculation.Database
{
    /// <summary>
    /// Строковое свойство
    /// </summary>
    public class MultiValueString : MultiValue<string>
    {
        #region Constructors

        public MultiValueString()
            : base()
        {
        }

        public MultiValueString(string value)
            : base()
        {
            this.Value = value;
        }

        #endregion Constructors

        #region Public Member Methods

        public static implicit operator string(MultiValueString obj)
        {
            return obj.Value;
        }

        /// <summary>
        /// This conversion goes through SetValue, so text containing the separator becomes several
        /// items. A null string fails the type test and leaves the list empty.
        /// </summary>
        public static implicit operator MultiValueString(string obj)
        {
            MultiValueString res = new MultiValueString();
            res.SetValue(obj);
            return res;
        }

        /// <summary>
        /// Unlike the numeric subclasses, empty pieces are not skipped; they are stored as empty
        /// strings.
        /// </summary>
        public override void SetValue(object value)
        {
            if (value is string)
            {
                string s = (string)value;
                string[] stra = s.Split(Separator);
                for (int i = 0; i < stra.Length; i++)
                {
                    this.SetValue(stra[i], i);
                }
            }
            base.SetValue(value);
        }

        #endregion Public Member Methods

        #region Private/Protected Methods
        protected override void ReadValue(SerializationReader reader, int index)
        {
            string value = reader.ReadString();
            AddValue(value);
        }

        protected override void WriteValue(SerializationWriter writer, object value)
        {
            writer.Write((string)value);
        }
        #endregion        
    }
}
