/*
 * Reads numbers typed with either a comma or a dot as the decimal separator and writes them in a
 * fixed invariant format with spaces between digit groups. Each parse helper first passes the text
 * through CorrectDecimal, which rewrites both ',' and '.' to the separator of the given or current
 * culture, and then hands it to double or float parsing. The static CorrectDecimalSeparator flag
 * turns that rewrite off for the whole process. As a TypeConverter, ConvertFrom sends strings
 * through ConvertFromString, and ConvertTo formats any non-null value as a double.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Calculation.Database.Service
{
    /// <summary>
    /// Конвертер доубл
    /// </summary>
    public class IxsafenDoubleConverter : ValuesConverter
    {
        /// <summary>
        /// Shared by all callers; when it is false, CorrectDecimal returns its input unchanged.
        /// </summary>
        static public bool CorrectDecimalSeparator = true;
        public static String CorrectDecimal(String value)
        {
            return CorrectDecimal(value, null);
        }

        /// <summary>
        /// Returns 0 when the corrected text does not parse, because the TryParse result is not
        /// checked; ParseFloat behaves the same way.
        /// </summary>
        public static Double Parse(String value)
        {
            String val = CorrectDecimal(value, null);
            Double res;
            Double.TryParse(val, out res);
            return res;
        }

        public static bool TryParse(string value, out double res)
        {
            String val = CorrectDecimal(value, null);
            return double.TryParse(val, out res);
        }

        public static bool TryParse(string value, out float res)
        {
            String val = CorrectDecimal(value, null);
            return float.TryParse(val, out res);
        }

        public static float ParseFloat(string value)
        {
            String val = CorrectDecimal(value, null);
            float res;
            float.TryParse(val, out res);
            return res;
        }

        /// <summary>
        /// Example: under a culture whose separator is ',', "1.5" becomes "1,5"; under one using
        /// '.', "1,5" becomes "1.5". Null or empty text is returned as it is.
        /// </summary>
        public static string CorrectDecimal(String value, CultureInfo culture)
        {
            if (culture == null)
                culture = CultureInfo.CurrentCulture;
            if ((value != null) && (value != "") && (CorrectDecimalSeparator))
            {
                // Each replace is skipped when that character already is the culture's separator,
                // so only the other character is rewritten.
                if (culture.NumberFormat.NumberDecimalSeparator != ",")
                    value = value.Replace(",", culture.NumberFormat.NumberDecimalSeparator);
                if (culture.NumberFormat.NumberDecimalSeparator != ".")
                    value = value.Replace(".", culture.NumberFormat.NumberDecimalSeparator);
            }
            return value;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;
            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Empty text becomes the default of a value-type property (0 for int or double) and
            // null for any other property type.
            String sValue = value as String;
            if (sValue != null)
                if (sValue.Length == 0)
                    return context?.PropertyDescriptor?.PropertyType.IsValueType == true ? Activator.CreateInstance(context.PropertyDescriptor.PropertyType) : null;
                else if (context?.PropertyDescriptor?.PropertyType == typeof(int) || context?.PropertyDescriptor?.PropertyType == typeof(long))
                    return System.Convert.ChangeType(ConvertFromString(sValue, culture), context.PropertyDescriptor.PropertyType);
                else
                    return ConvertFromString(sValue, culture);
            // Values that are not strings go to the base conversion.
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value != null)
            {
                double d = System.Convert.ToDouble(value);
                NumberFormatInfo nfi = CultureInfo.InvariantCulture.NumberFormat.Clone() as NumberFormatInfo;
                nfi.NumberGroupSeparator = " ";
                // Groups are separated by a space and the decimal mark is '.', with up to 17
                // fractional digits and no trailing zeros. For example, 1234567.5 gives "1 234
                // 567.5" and 3.0 gives "3".
                return d.ToString("##,0.#################", nfi);
            }
            else
                return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Formats with the current culture, unlike ConvertTo.
        /// </summary>
        public static string ConvertToString(float value)
        {
            return value.ToString();
        }

        /// <summary>
        /// Throws ArgumentException for blank text or text that will not parse. Spaces are removed
        /// after the separator is corrected, so "1 234,5" parses as 1234.5 under a culture using
        /// ','.
        /// </summary>
        public static Double ConvertFromString(string value, CultureInfo culture)
        {
            if (value == null)
                throw new ArgumentNullException("value");
            String strValue = value.Trim();
            if (strValue.Length == 0)
                throw new ArgumentException("Задано неверное число:"+value);
            strValue = CorrectDecimal(strValue, culture);
            strValue = strValue.Replace(" ", "");
            double v = 0;
            // NumberStyles.Float allows a sign, an exponent and surrounding whitespace but not
            // group separators, which is why inner spaces are stripped first.
            if (Double.TryParse(strValue, NumberStyles.Float, culture, out v))
                return v;
            else
                throw new ArgumentException("Задано неверное число:" + value);

        }
    }
}
