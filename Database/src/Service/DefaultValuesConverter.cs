/*
 * Turns booleans into display words and checks text entered for a PropertyTemplate value against
 * the template's PropertyType. ConvertTo maps a bool to TrueString or FalseString. ConvertFrom
 * reads the template from context.Instance and returns the entered string unchanged when it suits
 * the type, and it throws for Boolean or Enum text that does not. The pair of words is set per
 * instance by the two-argument constructor, so ConvertTo and the Boolean check in ConvertFrom
 * always use the same words.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.ComponentModel;

namespace Calculation.Database.Service
{
    /// <summary>
    /// Коневертер булевых свойств
    /// </summary>
    public class DefaultValuesConverter : TypeConverter
    {
        /// <summary>
        /// Text shown for true and accepted back as true, together with "1".
        /// </summary>
        public string TrueString = "Да";
        public string FalseString = "Нет";
        public DefaultValuesConverter()
        {
        }

        /// <summary>
        /// Replaces both words. For example, ("Yes", "No") makes true display as "Yes" and makes a
        /// Boolean template accept "Yes" or "1" as true.
        /// </summary>
        public DefaultValuesConverter(string trueString, string falseString)
        {
            this.TrueString = trueString;
            this.FalseString = falseString;
        }

        /// <summary>
        /// Claims every destination type, but ConvertTo itself translates only bool to string and
        /// hands every other case to TypeConverter.ConvertTo.
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return true;
        }
        /// <summary>
        /// Claims every source type, because ConvertFrom works only on value.ToString().
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return true;
        }
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return false;
        }
        public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
        {
            return base.CreateInstance(context, propertyValues);
        }
        public override object ConvertTo(ITypeDescriptorContext context,
            CultureInfo culture, object value,
            Type destinationType)
        {
            // Only a bool going to string is translated here; other values or destinations fall
            // through to the base conversion.
            if (destinationType == typeof(string))
            {
                if (value is bool)
                    return (bool)value ? TrueString : FalseString;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // The property's template supplies the type that decides how the text is checked.
            PropertyTemplate pt = context.Instance as PropertyTemplate;
            // Конвертируем только когда совпадает тип.
            if (value != null)
            {
                String sval = value.ToString();
                // Every accepted branch returns the original text rather than a parsed value; the
                // cases differ only in whether bad text throws.
                switch (pt.Type)
                {
                    case PropertyType.String:
                        return sval;
                    case PropertyType.Integer:
                        return sval;
                    case PropertyType.Long:
                        return sval;
                    case PropertyType.Boolean:
                        // With the default words, "Да" or "1" and "Нет" or "0" pass; any other
                        // text, such as "true", throws.
                        if (sval == TrueString || sval == "1")
                            return sval;
                        else if (sval == FalseString || sval == "0")
                        {
                            return sval;
                        }
                        else
                            throw new Exception();
                    case PropertyType.Double:
                        // IxsafenDoubleConverter.Parse returns 0 instead of throwing on text it
                        // cannot read, so this case returns the string whatever it holds.
                        double d = IxsafenDoubleConverter.Parse(sval);
                        return sval;
                    case PropertyType.Enum:
                        // int.Parse throws FormatException on text such as "2.5", so only whole
                        // numbers get through for Enum.
                        int i = int.Parse(sval);
                        return sval;
                }
            }
            // Reached for a null value or for a PropertyType with no case above.
            return base.ConvertFrom(context, culture, value);
        }
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return false;
        }
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            PropertyTemplate pt = context.Instance as PropertyTemplate;
            // Offers false and true for Boolean templates; every other type gets null.
            if (pt.Type == PropertyType.Boolean)
                return new StandardValuesCollection(new bool[] { false, true });
            else
                return null;
        }
    }
}
