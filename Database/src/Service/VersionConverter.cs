/*
 * Shows integer version kinds in a property grid as text labels: 0 is the copy label, 1 the base
 * label and 2 the work label. Both directions map unknown input to the work version, and the grid
 * offers only these three values as an exclusive list.
 */
using System;
using System.ComponentModel;
using System.Globalization;


namespace Calculation.Database.Service
{
	/// <summary>
	/// Классы для отображения переменных типа VersionType
	/// </summary>
	public class VersionConverter : TypeConverter
	{
		const string BaseVersion = "Базовая версия";
		const string WorkVersion = "Рабочая версия";
		const string CloneVersion = "Копия";

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// Ignores destinationType and unboxes value as int, so null throws; 5, for example,
			// gives the work label.
			int t = (int)value;
			switch (t)
			{
				case 0: return CloneVersion;
				case 1: return BaseVersion;
				case 2: return WorkVersion;
				default: return WorkVersion;
			}
		}
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// Casts to string; any other text, an empty string included, returns 2.
			string t = (string)value;
			switch (t)
			{
				case CloneVersion:
					return 0;
				case BaseVersion:
					return 1;
				case WorkVersion:
					return 2;
				default: return 2;
			}
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// The values are boxed ints, so the grid shows them through ConvertTo.
			object[] values = { 0, 1, 2 };
			return new StandardValuesCollection(values);
		}

		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return true;
		}

	}
}
