/*
 * Keeps a list of dates for a property and converts it to and from a single DateTime, separated
 * text and a typed binary form. Text goes through SetValue. GetItemFieldValue writes each item
 * with the same invariant culture that SetValue parses with, so the text form reads back the same
 * way on any locale.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;
using System.Xml.Schema;
using Calculation.Service;

namespace Calculation.Database
{
    /// <summary>
    /// Дата
    /// </summary>
    public class MultiValueDate : MultiValue<DateTime>
    {
        #region Constructors

        public MultiValueDate()
            : base()
        {
        }

        public MultiValueDate(DateTime value)
            : base()
        {
            this.Value = value;
        }

        #endregion Constructors

        #region Public Member Methods

        /// <summary>
        /// An empty list converts to default(DateTime), since Value returns the first item or the
        /// default.
        /// </summary>
        public static implicit operator DateTime(MultiValueDate obj)
        {
            return obj.Value;
        }

        public static implicit operator MultiValueDate(DateTime obj)
        {
            MultiValueDate res = new MultiValueDate();
            res.Value = obj;
            return res;
        }

        public static implicit operator MultiValueDate(string value)
        {
            MultiValueDate res = new MultiValueDate();
            // A null string matches neither case in SetValue, so the result is an empty list.
            res.SetValue(value);
            return res;
        }

        /// <summary>
        /// Text is split on the separator, and each non-empty part is parsed and placed at its own
        /// index. Empty parts are skipped, so the trailing empty part from "a║b║" adds nothing.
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
                        // Index i still counts skipped parts, and SetValue appends when i is past
                        // the end, so "a║║b" sets index 0 and then appends b at position 1. A part
                        // that fails to parse throws, and the parts before it stay set.
                        if (!string.IsNullOrEmpty(stra[i]))
                            this.SetValue(DateTime.Parse(stra[i], CultureInfo.InvariantCulture), i);
                    }
                }
            }

            // A DateTime replaces the whole list with this single value.
            if (value is DateTime)
            {
                DateTime val = (DateTime)value;

                this.Value = val;
            }

            base.SetValue(value);
        }

        protected override string GetItemFieldValue(DateTime item)
        {
            return item.ToString(CultureInfo.InvariantCulture);
        }

        #endregion Public Member Methods

        #region Private/Protected Methods
        protected override void ReadValue(SerializationReader reader, int index)
        {
            DateTime value = reader.ReadDateTime();
            // The index is not used; items are appended in the order WriteValue wrote them, each
            // read as a typed date rather than a general object.
            AddValue(value);
        }

        protected override void WriteValue(SerializationWriter writer, object value)
        {
            writer.Write((DateTime)value);
        }
        #endregion
        
    }
}
