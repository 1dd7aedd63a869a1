/*
 * Type converter that renders any value as one fixed string and reports that no source type can be
 * converted from.
 */
using System.ComponentModel;
using Calculation.Service;

namespace Calculation.Database.Service
{
    internal class ConfigInfoConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType)
        {
            return false;
        }

        public override object ConvertTo(ITypeDescriptorContext context,
        System.Globalization.CultureInfo culture, object value, System.Type destinationType)
        {
            return "Текст справки";
        }
    }
}
