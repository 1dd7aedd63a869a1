using System;
using System.ComponentModel;
using System.Globalization;
using Calculation.Database.Filters;

namespace Calculation.Controls.Converters
{
	/// <summary>
	/// Converter of a column filter: shows the visible fields of the filter.
	/// </summary>
	public class FilterConverter : DisplayTextConverter
	{
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			BaseObjectLinkColumnFilter filter = value as BaseObjectLinkColumnFilter;
			if (destinationType == typeof(string) && filter != null)
				return base.ConvertTo(context, culture, filter.VisibleFields, destinationType);
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
