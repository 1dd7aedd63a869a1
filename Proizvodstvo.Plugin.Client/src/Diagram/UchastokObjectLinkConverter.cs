/*
 * Property-grid converter for the area link. It shows a linked object as its caption and accepts
 * no typed input, since CanConvertFrom is false, and it offers no list of standard values.
 * ConvertTo string returns ObjectBase.Caption, and any other value, including null, goes to the
 * base TypeConverter, which gives an empty string for null.
 */
using System;
using System.ComponentModel;
using Calculation.Database;

namespace Proizvodstvo.Plugin.Client.Diagram
{
    public class UchastokObjectLinkConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return true;
        }
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return false;
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value is ObjectBase)
                    return (value as ObjectBase).Caption;
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return false;
        }
    }
}
