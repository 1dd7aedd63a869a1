using System;
using System.ComponentModel;
using System.Globalization;
using Calculation.Interfaces;

namespace Calculation.Database.Service
{
	/// <summary>
	/// These converters take only a value of their own type, the one set in the editor's drop-down
	/// (Mono's property grid converts an editor's value that is not of the property's type), so
	/// values can be shown but not typed in from text.
	/// </summary>
	class PropertyTimeSpanConverter : DateTimeConverter
	{
		
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(TimeSpan);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			return value is TimeSpan ? value : base.ConvertFrom(context, culture, value);
		}
	}

	/// <summary>
	/// Класс для конвертации дат без времени
	/// </summary>
	class PropertyDateConverter : DateTimeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(DateTime);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			// The day alone, as a date property stores it: the grid takes the value as set only when it reads it back.
			return value is DateTime ? (object)((DateTime)value).Date : base.ConvertFrom(context, culture, value);
		}
	}

	class PropertyDateTimeConverter : DateTimeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(DateTime);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			return value is DateTime ? value : base.ConvertFrom(context, culture, value);
		}
	}
}
