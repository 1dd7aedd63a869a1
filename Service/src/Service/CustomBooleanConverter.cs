using System.ComponentModel;
using System.Globalization;

namespace Service
{
	/// <summary>
	/// Shows booleans as the given words, which default to Russian yes and no, and limits editing
	/// to those two values.
	/// </summary>
	public class CustomBooleanConverter : BooleanConverter
	{
        public string TrueString = "Да";
        public string FalseString = "Нет";

		public CustomBooleanConverter(){}

		public CustomBooleanConverter(string trueString, string falseString)
		{
			TrueString = trueString;
			FalseString = falseString;
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture,
			object value, System.Type destinationType)
		{
			if (destinationType == typeof(string) && value is bool)
				return (bool)value ? TrueString : FalseString;

			return base.ConvertTo(context, culture, value, destinationType);
		}
		public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture,
			object value)
		{
			if (value != null && value is string)
			{
				string stringValue = value as string;
				// Only an exact, case-sensitive match is converted; any other text goes to the
				// base converter, which parses "True" and "False".
				if (stringValue == TrueString)
					return true;
				if (stringValue == FalseString)
					return false;
			}

			return base.ConvertFrom(context, culture, value);
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// The drop-down lists false first, then true.
			return new StandardValuesCollection(new bool[] { false, true });
		}

		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			// Exclusive, so the grid allows only the listed values and no free text.
			return true;
		}
	}
}
