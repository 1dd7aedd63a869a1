/*
 * Stores one or more boolean values. A string is split on the separator, and each non-empty piece
 * is parsed with bool.Parse and stored at its index, so "True║False║" gives [True, False]. A bool
 * replaces the list with one value. Items are written as single booleans and read back by
 * appending.
 */
using System;
using System.Globalization;
using Calculation.Service;

namespace Calculation.Database
{
    /// <summary>
    /// Логическое свойство
    /// </summary>
    public class MultiValueBoolean : MultiValue<bool>
    {
        #region Constructors

        public MultiValueBoolean()
            : base()
        {
        }

        public MultiValueBoolean(bool value)
            : base()
        {
            this.Value = value;
        }

        public static implicit operator bool(MultiValueBoolean obj)
        {
            return obj.Value;
        }

        public static implicit operator MultiValueBoolean(bool obj)
        {
            MultiValueBoolean res = new MultiValueBoolean();
            res.Value = obj;
            return res;
        }

        public static implicit operator MultiValueBoolean(string value)
        {
            MultiValueBoolean res = new MultiValueBoolean();
            res.SetValue(value);
            return res;
        }

        /// <summary>
        /// A piece other than "True" or "False", ignoring case, makes bool.Parse throw
        /// FormatException. Existing items are overwritten by index rather than cleared first.
        /// </summary>
        public override void SetValue(object value)
        {
            if (value is string)
            {
                string s = (string)value;
                string[] stra = s.Split(Separator);
                if (!string.IsNullOrEmpty(s))
                {
                    for (int i = 0; i < stra.Length; i++)
                    {
                        if (!string.IsNullOrEmpty(stra[i]))
                            this.SetValue(bool.Parse(stra[i]), i);
                    }
                }
            }

            if (value is bool)
            {
                bool val = (bool)value;

                this.Value = val;
            }
            base.SetValue(value);
        }

        /// <summary>
        /// The invariant form "True"/"False" is exactly what bool.Parse accepts when the string
        /// form is read back.
        /// </summary>
        protected override string GetItemFieldValue(bool item)
        {
            return item.ToString(CultureInfo.InvariantCulture);
        }

        #endregion Constructors

        #region Read & Write
        /// <summary>
        /// Each stored item is one boolean, appended in stream order.
        /// </summary>
        protected override void ReadValue(SerializationReader reader, int index)
        {
            bool value = reader.ReadBoolean();
            AddValue(value);
        }

        protected override void WriteValue(SerializationWriter writer, object value)
        {
            writer.Write((bool)value);
        }
        #endregion Read & Write
    }
}
