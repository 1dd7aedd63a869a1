using System;
using System.ComponentModel;
using Calculation.Interfaces;

namespace Calculation.Database.Service
{
	/// <summary>
	/// Класс для конвертации даты создания объекта
	/// </summary>
	class CreationTimeConverter : DateTimeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return false;
		}
	}
}
