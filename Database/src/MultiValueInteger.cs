/*
 * Stores one or more 32-bit integers; CreateMultiValue also uses this class for Enum properties. A
 * string is split on the separator and each non-empty piece is parsed with int.Parse, so "12║-3║"
 * gives [12, -3]. An int replaces the list with that single value. Each item is written as an
 * Int32 and read back by appending.
 */
using System;
using System.Globalization;
using Calculation.Service;

namespace Calculation.Database
{
    /// <summary>
    /// Числовое поле
    /// </summary>
    public class MultiValueInteger : MultiValue<int>
    {
        #region Constructors

        public MultiValueInteger()
            : base()
        {
        }

        public MultiValueInteger(int value)
            : base()
        {
            this.Value = value;
        }

        public static implicit operator int(MultiValueInteger obj)
        {
            return obj.Value;
        }

        public static implicit operator MultiValueInteger(int obj)
        {
            MultiValueInteger res = new MultiValueInteger();
            res.Value = obj;
            return res;
        }

        public static implicit operator MultiValueInteger(string value)
        {
            MultiValueInteger res = new MultiValueInteger();
            res.SetValue(value);
            return res;
        }

        /// <summary>
        /// A piece that is not a number, or that lies outside the int range, makes int.Parse throw.
        /// Items are set by index, so index i overwrites an existing item or appends.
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
                            this.SetValue(int.Parse(stra[i]), i);
                    }
                }
            }

            if (value is int)
            {
                int val = (int)value;

                this.Value = val;
            }

            base.SetValue(value);
        }

        protected override string GetItemFieldValue(int item)
        {
            return item.ToString(CultureInfo.InvariantCulture);
        }
        #endregion Constructors

        #region Read & Write
        /// <summary>
        /// Each item takes four bytes from ReadInt32 and is appended in stream order.
        /// </summary>
        protected override void ReadValue(SerializationReader reader, int index)
        {
            int value = reader.ReadInt32();
            AddValue(value);
        }

        protected override void WriteValue(SerializationWriter writer, object value)
        {
            writer.Write((int)value);
        }
        #endregion Read & Write
    }
}
