/*
 * Keeps a list of doubles for a property. It converts from one Double or from separated text, and
 * it writes each item as a typed double in binary form. Parsing and GetItemFieldValue both use the
 * invariant culture, so the decimal point is "." whatever the locale.
 */
using System;
using System.Globalization;
using Calculation.Service;

namespace Calculation.Database
{
    /// <summary>
    /// Дробное свойство с плавающей точкой
    /// </summary>
    public class MultiValueDouble : MultiValue<Double>
    {
        #region Constructors

        public MultiValueDouble()
            : base()
        {
        }

        public MultiValueDouble(double value)
            : base()
        {
            // The Value setter clears first, so the new instance starts with exactly one item.
            this.Value = value;
        }

        /// <summary>
        /// Conversion from an empty list yields 0, the default for Double.
        /// </summary>
        public static implicit operator Double(MultiValueDouble obj)
        {
            return obj.Value;
        }

        public static implicit operator MultiValueDouble(Double obj)
        {
            MultiValueDouble res = new MultiValueDouble();
            res.Value = obj;
            return res;
        }

        public static implicit operator MultiValueDouble(string value)
        {
            MultiValueDouble res = new MultiValueDouble();
            res.SetValue(value);
            return res;
        }

        /// <summary>
        /// Text is split on the separator; each non-empty part is parsed and set at its index, and
        /// a double replaces the whole list.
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
                        // Parts overwrite items at their own index, and items past the last part
                        // are kept, so "5║" on the list [1,2,3] gives [5,2,3].
                        if (!string.IsNullOrEmpty(stra[i]))
                            this.SetValue(Double.Parse(stra[i], CultureInfo.InvariantCulture), i);
                    }
                }
            }

            if (value is Double)
            {
                Double val = (Double)value;

                this.Value = val;
            }

            base.SetValue(value);
        }

        protected override string GetItemFieldValue(double item)
        {
            return item.ToString(CultureInfo.InvariantCulture);
        }

        #endregion Constructors

        #region Read & Write
        protected override void ReadValue(SerializationReader reader, int index)
        {
            Double value = reader.ReadDouble();
            // Reads a raw double to match WriteValue, which writes the typed value rather than
            // calling WriteObject; the index is ignored.
            AddValue(value);
        }

        protected override void WriteValue(SerializationWriter writer, object value)
        {
            writer.Write((Double)value);
        }
        #endregion Read & Write
    }
}
