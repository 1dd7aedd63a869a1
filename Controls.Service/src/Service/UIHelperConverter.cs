/*
 * Wraps a TypeConverter that is chosen by a string key. Setting Name looks the key up in
 * UIHelper.Converters and, when the key is found, creates an instance of the registered type with
 * Activator.CreateInstance. Every override then forwards its call, with the same arguments, to
 * that instance. While no instance exists, each override falls back to the base TypeConverter
 * behaviour. Name must therefore be set before any conversion is requested, or only the base
 * behaviour applies.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Service
{
    /// <summary>
    /// Хранит имя конвертора. это удобно при переносе на другой проект.
    /// </summary>
    public class UIHelperConverter : TypeConverter
    { 
        private string name;
        /// <summary>
        /// Stays null until Name is set to a registered key. It is also null when the created
        /// object is not a TypeConverter, because the as cast then yields null.
        /// </summary>
        private TypeConverter converter;

        public string Name
        {
            get
            {
                return name;
            }
            // Each assignment of a registered key creates a new instance, which needs a public
            // parameterless constructor. Assigning a key that is not registered leaves any
            // instance from an earlier key in place, and that converter keeps being used.
            set
            {
                name = value;
                if(UIHelper.Converters.ContainsKey(name))
                    converter = Activator.CreateInstance(UIHelper.Converters[name]) as TypeConverter;
            }
        }

        /// <summary>
        /// Non-virtual TypeConverter helpers such as ConvertFromString, ConvertToInvariantString
        /// and IsValid(object) call these virtual overloads, so they are forwarded as well.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (converter != null)
                return converter.CanConvertFrom(context, sourceType);
            return base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (converter != null)
                return converter.CanConvertTo(context, destinationType);
            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// With no wrapped converter, the base implementation throws NotSupportedException for most
        /// source types.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (converter != null)
                return converter.ConvertFrom(context, culture, value);
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (converter != null)
                return converter.ConvertTo(context, culture, value, destinationType);
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
        {
            if (converter != null)
                return converter.CreateInstance(context, propertyValues);
            return base.CreateInstance(context, propertyValues);
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            if (converter != null)
                return converter.GetCreateInstanceSupported(context);
            return base.GetCreateInstanceSupported(context);
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            if (converter != null)
                return converter.GetProperties(context, value, attributes);
            return base.GetProperties(context, value, attributes);
        }

        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            if (converter != null)
                return converter.GetPropertiesSupported(context);
            return base.GetPropertiesSupported(context);
        }

        /// <summary>
        /// With no wrapped converter, the base returns null here and false from
        /// GetStandardValuesSupported, so a property grid offers no drop-down list of values.
        /// </summary>
        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            if (converter != null)
                return converter.GetStandardValues(context);
            return base.GetStandardValues(context);
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            if (converter != null)
                return converter.GetStandardValuesExclusive(context);
            return base.GetStandardValuesExclusive(context);
        }

        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            if (converter != null)
                return converter.GetStandardValuesSupported(context);
            return base.GetStandardValuesSupported(context);
        }   

        public override bool IsValid(ITypeDescriptorContext context, object value)
        {
            if (converter != null)
                return converter.IsValid(context, value);
            return base.IsValid(context, value);
        }
    }
}
