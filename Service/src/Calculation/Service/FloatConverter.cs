using System;
using System.ComponentModel;
using System.Globalization;

namespace Calculation.Service
{
    /// <summary>
    /// Редактирование дробных чисел в сетке свойств: принимает и точку, и запятую
    /// </summary>
    public class FloatConverter : SingleConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                string text = ((string)value).Trim().Replace(',', '.');
                return float.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
