/*
 * Stores one or more time spans. A string is split on the separator and each non-empty piece is
 * parsed with TimeSpan.Parse, so "01:30:00║00:00:05║" gives a span of ninety minutes and one of
 * five seconds. A TimeSpan replaces the list with that single value. Items are written with the
 * serializer's TimeSpan support and read back by appending.
 */
using System;
using Calculation.Service;

namespace Calculation.Database
{
    /// <summary>
    /// Свойство для хранения интервала времени
    /// </summary>
    public class MultiValueTimeSpan : MultiValue<TimeSpan>
    {
        #region Constructors

        public MultiValueTimeSpan()
            : base()
        {
        }

        public MultiValueTimeSpan(TimeSpan value)
            : base()
        {
            this.Value = value;
        }
        #endregion Constructors

        #region Public Member Methods

        public static implicit operator TimeSpan(MultiValueTimeSpan obj)
        {
            return obj.Value;
        }

        public static implicit operator MultiValueTimeSpan(TimeSpan obj)
        {
            MultiValueTimeSpan res = new MultiValueTimeSpan();
            res.Value = obj;
            return res;
        }

        public static implicit operator MultiValueTimeSpan(string value)
        {
            MultiValueTimeSpan res = new MultiValueTimeSpan();
            res.SetValue(value);
            return res;
        }

        /// <summary>
        /// Text that TimeSpan.Parse cannot read throws FormatException or OverflowException. Items
        /// are set by index, overwriting or appending.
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
                            this.SetValue(TimeSpan.Parse(stra[i]), i);
                    }
                }
            }

            if (value is TimeSpan)
            {
                TimeSpan val = (TimeSpan)value;

                this.Value = val;
            }

            base.SetValue(value);
        }

        /// <summary>
        /// The default TimeSpan format, such as "1.02:03:04", is one that TimeSpan.Parse reads
        /// back.
        /// </summary>
        protected override string GetItemFieldValue(TimeSpan item)
        {
            return item.ToString();
        }

        #endregion Public Member Methods

        #region Private/Protected Methods
        /// <summary>
        /// Each item is read with ReadTimeSpan, mirroring the TimeSpan write in WriteValue, and
        /// appended in stream order.
        /// </summary>
        protected override void ReadValue(SerializationReader reader, int index)
        {
            TimeSpan value = reader.ReadTimeSpan();
            AddValue(value);
        }

        protected override void WriteValue(SerializationWriter writer, object value)
        {
            writer.Write((TimeSpan)value);
        }
        #endregion        
    }
}
