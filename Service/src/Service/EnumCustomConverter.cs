using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Service
{
    /// <summary>
    /// Показывает значения перечисления их описаниями (DescriptionAttribute)
    /// </summary>
    public class EnumCustomConverter : EnumConverter
    {
        public EnumCustomConverter(Type type)
            : base(type)
        {
        }

        /// <summary>
        /// The Description of the member, or its name when it has none.
        /// </summary>
        public static string GetEnumDescription(Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            if (field == null) return value.ToString();
            DescriptionAttribute attribute = Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) as DescriptionAttribute;
            return attribute != null ? attribute.Description : value.ToString();
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is Enum)
                return GetEnumDescription((Enum)value);
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                foreach (FieldInfo field in EnumType.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    object member = field.GetValue(null);
                    if (GetEnumDescription((Enum)member) == (string)value)
                        return member;
                }
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
