using System;
using System.ComponentModel;
using Calculation.Interfaces;

namespace Calculation.Database.Service
{
	/// <summary>
	/// These converters refuse every source type, so values can be shown but not typed in from
	/// text.
	/// </summary>
	class PropertyTimeSpanConverter : DateTimeConverter
	{
		
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return false;
		}
	}

	/// <summary>
	/// Класс для конвертации дат без времени
	/// </summary>
	class PropertyDateConverter : DateTimeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return false;
		}
	}

	class PropertyDateTimeConverter : DateTimeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return false;
		}
	}
}
