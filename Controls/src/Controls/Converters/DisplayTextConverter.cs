using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace Calculation.Controls.Converters
{
	/// <summary>
	/// Shows a value as text: a list as its items joined with ", ", anything else by its ToString.
	/// The text cannot be typed in; the value is changed through the property's editor.
	/// </summary>
	public class DisplayTextConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return false;
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				if (value == null)
					return string.Empty;
				IEnumerable items = value as IEnumerable;
				if (items != null && !(value is string))
				{
					List<string> texts = new List<string>();
					foreach (object item in items)
						if (item != null)
							texts.Add(item.ToString());
					return string.Join(", ", texts);
				}
				return value.ToString();
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
