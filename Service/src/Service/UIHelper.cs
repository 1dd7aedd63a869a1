/*
 * Keeps two static, string-keyed registries of Type objects, one for editors and one for
 * converters. UIHelperConverter picks its real converter from the second registry by name. Setting
 * UIHelperConverter.Name creates an instance of the registered converter type. Every override then
 * forwards to that instance, or falls back to base TypeConverter behaviour when none was created.
 * The converters registry must therefore be filled before Name is set.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace Service
{
    public class UIHelper
    {
        static Dictionary<string, Type> editors = new Dictionary<string,Type>();
        static Dictionary<string, Type> converters = new Dictionary<string,Type>();

        /// <summary>
        /// Keys the editor by the type's short Name, without its namespace. Dictionary.Add throws
        /// ArgumentException when that name is already registered, for example two editor types
        /// both called ColorEditor in different namespaces.
        /// </summary>
        public static void AddEditor(Type editorType)
        {
            var name = editorType.Name;
            Editors.Add(name, editorType);
        }

        /// <summary>
        /// Both properties return the live dictionaries, so callers can add or remove entries
        /// directly. UIHelper offers no add method for converters, so converters are registered
        /// through Converters itself.
        /// </summary>
        public static Dictionary<string, Type> Editors
        {
            get { return editors; }
        }
        public static Dictionary<string, Type> Converters
        {
            get { return converters; }
        }
    }

    public class UIHelperConverter:TypeConverter
    {
        string name;
        /// <summary>
        /// Stays null until Name is set to a registered key whose type is a TypeConverter.
        /// </summary>
        System.ComponentModel.TypeConverter converter;

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                // A null name throws ArgumentNullException from ContainsKey. Activator needs a
                // public parameterless constructor. A registered type that is not a TypeConverter
                // yields null through the as cast, which sends calls to the base class.
                if (UIHelper.Converters.ContainsKey(name))
                    converter = Activator.CreateInstance(UIHelper.Converters[name]) as TypeConverter;
            }
        }
 


        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Each override below repeats this pattern: delegate to the inner converter when one
            // exists, otherwise use TypeConverter's own defaults.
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
