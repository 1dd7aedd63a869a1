/*
 * Stores one or more 64-bit integers. A string is split on the separator and each non-empty piece
 * is parsed with long.Parse, so "5000000000║7║" gives [5000000000, 7]. A long replaces the list
 * with that single value. Each item is written as an Int64 and read back by appending.
 */
using System;
using System.Globalization;
using Calculation.Service;

namespace Calculation.Database
{
    /// <summary>
    /// Числовое свойство с типом long
    /// </summary>
    public class MultiValueLong : MultiValue<long>
    {
        #region Constructors

        public MultiValueLong()
            : base()
        {
        }

        public MultiValueLong(long value)
            : base()
        {
            this.Value = value;
        }

        public static implicit operator long(MultiValueLong obj)
        {
            return obj.Value;
        }

        public static implicit operator MultiValueLong(long obj)
        {
            MultiValueLong res = new MultiValueLong();
            res.Value = obj;
            return res;
        }

        public static implicit operator MultiValueLong(string value)
        {
            MultiValueLong res = new MultiValueLong();
            res.SetValue(value);
            return res;
        }

        /// <summary>
        /// Only a boxed long takes the single-value path; a boxed int fails the type test and
        /// changes nothing. Pieces outside the long range make long.Parse throw OverflowException.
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
                            this.SetValue(long.Parse(stra[i]), i);
                    }
                }
            }

            if (value is long)
            {
                long val = (long)value;

                this.Value = val;
            }

            base.SetValue(value);
        }

        protected override string GetItemFieldValue(long item)
        {
            return item.ToString(CultureInfo.InvariantCulture);
        }

        #endregion Public Member Methods

        #region Private/Protected Methods
        /// <summary>
        /// Each item takes eight bytes from ReadInt64 and must match the Int64 cast in WriteValue.
        /// </summary>
        protected override void ReadValue(SerializationReader reader, int index)
        {
            Int64 value = reader.ReadInt64();
            AddValue(value);
        }

        protected override void WriteValue(SerializationWriter writer, object value)
        {
            writer.Write((Int64)value);
        }
        #endregion
    }
}
