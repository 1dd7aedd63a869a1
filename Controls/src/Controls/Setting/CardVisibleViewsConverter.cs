using System;
using System.ComponentModel;
using System.Globalization;
using Calculation.Controls.Converters;

namespace Calculation.Controls.Setting
{
    /// <summary>
    /// Shows the hidden card tabs as a list; the value is changed only through the editor.
    /// </summary>
    public class CardVisibleViewsConverter : DisplayTextConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            string names = value as string;
            if (names != null)
                return base.ConvertTo(context, culture, names.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries), destinationType);
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
