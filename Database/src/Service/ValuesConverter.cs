/*
 * Converts text entered for a property through the PropertyTemplate that describes it, and offers
 * the template's predefined values as a drop-down list. Each override finds the template the same
 * way. If context.Instance is an IElementWithProperties, the template is looked up on it by the
 * property descriptor's name; if it is an array, the same lookup is done on its first element. A
 * Coefficient that has a Property replaces that result with the Property's template. The
 * predefined values come as one string split on Environment.NewLine, and each entry is converted
 * with PropertyTemplate.GetValue. Whenever a list is offered it is also exclusive.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Calculation.Database.Service
{
    /// <summary>
    /// конвертер значений
    /// </summary>
    public class ValuesConverter : TypeConverter
    {
        public ValuesConverter()
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context,
            CultureInfo culture, object value,
            Type destinationType)
        {
            // Left to TypeConverter, so a value shown as text uses its own ToString.
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Конвертируем только строки
            if (value is string)
            {
                IElementWithProperties elm = context.Instance as IElementWithProperties;
                PropertyTemplate pt = null;

                // For an array the template comes from element 0 only, whatever the other elements
                // hold.
                if ((elm == null) && (context.Instance is Array) && ((context.Instance as Array).Length > 0))
                    elm = (context.Instance as Array).GetValue(0) as IElementWithProperties;

                if (elm != null)
                {
                    pt = elm.GetPropertyTemplate(context.PropertyDescriptor.Name);
                }

                // Костылик для норматива.
                if (context.Instance is Coefficient && (context.Instance as Coefficient).Property != null)
                {
                    // Takes priority over any template found through the element.
                    pt = (context.Instance as Coefficient).Property.PropertyTemplate;
                }

                // With no template, any string turns into "" and the typed text is dropped; values
                // that are not strings are returned unchanged.
                if (pt != null)
                {
                    PropertyTemplate dpt = pt;
                    // The result of GetValue, called with false, becomes the property's new value.
                    return dpt.GetValue((value as string), false);
                }
                else
                    return "";
            }
            else
                return value;
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            IElementWithProperties elm = context.Instance as IElementWithProperties;
            PropertyTemplate pt = null;

            if ((elm == null) && (context.Instance is Array) && ((context.Instance as Array).Length > 0))
                elm = (context.Instance as Array).GetValue(0) as IElementWithProperties;

            if (elm != null)
            {
                pt = elm.GetPropertyTemplate(context.PropertyDescriptor.Name);
            }

            // Костылик для норматива.
            if (context.Instance is Coefficient && (context.Instance as Coefficient).Property != null)
            {
                pt = (context.Instance as Coefficient).Property.PropertyTemplate;
            }

            if (pt != null)
            {
                PropertyTemplate dpt = pt;
                // есть определённые значения.
                string vals = dpt.GetDefaultValues();
                // Отсекаю «непечатные»
                if (!string.IsNullOrWhiteSpace(vals))
                {
                    // Text with no line break gives one entry, so a single predefined value is
                    // enough to show a list.
                    string[] valsArray = vals.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
                    // Если кол-во > 0 то рисуем селектор
                    if (valsArray.Length > 0)
                        return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Strings are claimed on top of the base cases, matching ConvertFrom, which converts
        /// strings only.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;
            return base.CanConvertFrom(context, sourceType);
        }
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            if (context != null)
            {
                IElementWithProperties elm = context.Instance as IElementWithProperties;
                PropertyTemplate pt = null;

                if ((elm == null) && (context.Instance is Array) && ((context.Instance as Array).Length > 0))
                    elm = (context.Instance as Array).GetValue(0) as IElementWithProperties;

                if (elm != null)
                {
                    pt = elm.GetPropertyTemplate(context.PropertyDescriptor.Name);
                }

                // Костылик для норматива.
                if (context.Instance is Coefficient && (context.Instance as Coefficient).Property != null)
                {
                    pt = (context.Instance as Coefficient).Property.PropertyTemplate;
                }

                if (pt != null)
                {
                    PropertyTemplate dpt = pt;
                    // есть определённые значения.
                    string vals = dpt.GetDefaultValues();
                    // Отсекаю «непечатные»
                    if ((vals != null) && (vals != String.Empty))
                    {
                        // Example on Windows: "A\r\nB\r\n" splits into "A", "B" and a trailing "",
                        // and each of the three is passed to GetValue.
                        string[] valsArray = vals.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
                        object[] values = new object[valsArray.Length];
                        for (int i = 0; i < valsArray.Length; i++)
                        {
                            values[i] = dpt.GetValue(valsArray[i], false);
                        }
                        return new StandardValuesCollection(values);
                    }
                    else
                        return null;
                }
                else
                    return null;
            }
            else
                return null;
        }
        /// <summary>
        /// The list is exclusive exactly when it is supported, so the editor allows only the listed
        /// values whenever a list exists.
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return GetStandardValuesSupported(context);
        }


    }
}
