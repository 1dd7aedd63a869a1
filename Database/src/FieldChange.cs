/*
 * Records one field change as a name plus old and new values in string form, and converts between
 * those strings and typed values. GetValue parses a stored string according to the element's
 * property template, GetViewValue turns the parsed value into display text, and
 * GetChangeStringValue produces the invariant-culture text that GetValue can parse back. Names
 * ending in "_F" are treated as integer flag fields, not template lookups.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Service;

namespace Calculation.Database
{
	public class FieldChange
	{
		private string name;
		private string oldValue;
		private string newValue;

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}

		public string OldValue
		{
			get
			{
				return oldValue;
			}
			set
			{
				oldValue = value;
			}
		}

		public string NewValue
		{
			get
			{
				return newValue;
			}
			set
			{
				newValue = value;
			}
		}

		/// <summary>
		/// A parse failure comes back from GetValue as the marker "InvalidValue" and is shown as a
		/// fixed message. "_F" fields are shown as PropertyFlags names; other values go through the
		/// descriptor's TypeConverter for visual elements, or through Convert.ToString otherwise.
		/// </summary>
		public static string GetViewValue(IElementWithProperties elem, string propName, string value)
		{
			string result = "";
			object obj = GetValue(elem, propName, value);
			if (Convert.ToString(obj) == "InvalidValue")
			{
				result = "Значение не распознано";
			}
			else
			{
				if (propName.EndsWith("_F"))
				{
					// A non-numeric flag value arrives as "" and so leaves the result empty.
					if (obj is int)
					{
						result = ((PropertyFlags)((int)obj)).ToString();
					}
				}
				else
				{
					IVisualElementWithProperties visualElementWithProperties = null;
					visualElementWithProperties = elem as IVisualElementWithProperties;
					if (visualElementWithProperties != null)
					{
						PropertyDescriptor descriptor = visualElementWithProperties.GetDescriptor(propName);
						TypeConverter converter = descriptor.Converter;
						// When the descriptor has no converter, the result stays empty.
						if ( converter != null) result = Convert.ToString(converter.ConvertTo(null, CultureInfo.CurrentCulture, obj, typeof(string)));
					}
					else
					{
						result = Convert.ToString(obj);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Any exception during parsing is caught, and the method returns the string
		/// "InvalidValue", which GetViewValue checks for.
		/// </summary>
		public static object GetValue(IElementWithProperties elem, string propName, string value)
		{
			object result = null;
			try
			{
				if (!propName.EndsWith("_F"))
				{
					PropertyTemplate propertyTemplate = elem.PropertiesTemplates[propName];
					if (propertyTemplate != null)
					{
						// Multi-value templates get a MultiValue filled from the string and bound
						// to the element and property name.
						if (propertyTemplate.MultiValue)
						{
							result = MultiValue<string>.CreateMultiValue(propertyTemplate);
							(result as IMultiValue).SetValue(value);
							(result as IMultiValue).Owner = elem;
							(result as IMultiValue).PropertyName = propName;
						}
						else
						{
							// Numbers and dates are parsed with the invariant culture, so "1.5"
							// reads as 1.5 in any locale. Enum values are read as a byte, so "300"
							// throws and becomes "InvalidValue", and types not listed leave the
							// result null.
							switch (propertyTemplate.Type)
							{
								case PropertyType.String:
									result = value;
									break;
								case PropertyType.Integer:
									result = int.Parse(value, CultureInfo.InvariantCulture.NumberFormat);
									break;
								case PropertyType.Long:
									result = long.Parse(value, CultureInfo.InvariantCulture.NumberFormat);
									break;
								case PropertyType.Enum:
									result = byte.Parse(value, CultureInfo.InvariantCulture.NumberFormat);
									break;
								case PropertyType.Boolean:
									result = bool.Parse(value);
									break;
								case PropertyType.Double:
									result = double.Parse(value, CultureInfo.InvariantCulture.NumberFormat);
									break;
								case PropertyType.DateTime:
								case PropertyType.Date:
									result = DateTime.Parse(value, CultureInfo.InvariantCulture);
									break;
								case PropertyType.Link:
								case PropertyType.ProductLink:
									// Links are resolved only from a valid GUID string; any other
									// text gives null.
									if (GuidHelper.IsGuid(value))
									{
										result = elem.RowPropertyHelper.GetValueForLink(null, propertyTemplate.Type, propertyTemplate, Guid.Parse(value));
									}
									else
									{
										result = null;
									}
									break;
								case PropertyType.TimeSpan:
									result = TimeSpan.Parse(value);
									break;
							}
						}
					}
					else
					{
						// Without a template, the raw string is returned unchanged.
						result = value;
					}
				}
				else
				{
					// Flag fields parse as int, and a non-numeric value gives an empty string, not
					// the invalid marker.
					if (int.TryParse(value, out int v))
					{
						result = v;
					}
					else
					{
						result = "";
					}
				}
			}
			catch
			{
				result = "InvalidValue";
			}
			return result;
		}

		/// <summary>
		/// Formats with the invariant culture so GetValue can parse the result back; for example
		/// 1.5 becomes "1.5". ObjectBase values become their ObjectId, and null or any type not
		/// listed gives an empty string.
		/// </summary>
		public static string GetChangeStringValue(string propName, object value)
		{
			string result = "";
			if (value is IMultiValue)
			{
				result = (value as IMultiValue).GetFieldStringValue();
			}
			else
			{
				if (value is ObjectBase) result = ((ObjectBase)value).ObjectId.ToString();
				if (value is int)
				{
					result = ((int)value).ToString(CultureInfo.InvariantCulture.NumberFormat);
				}
				if (value is long)
				{
					result = ((long)value).ToString(CultureInfo.InvariantCulture.NumberFormat);
				}
				if (value is bool)
				{
					result = ((bool)value).ToString(CultureInfo.InvariantCulture);
				}
				if (value is byte)
				{
					result = ((byte)value).ToString(CultureInfo.InvariantCulture.NumberFormat);
				}
				if (value is double)
				{
					result = ((double)value).ToString(CultureInfo.InvariantCulture.NumberFormat);
				}
				if (value is string)
				{
					result = (string)value;
				}
				if (value is DateTime)
				{
					result = ((DateTime)value).ToString(CultureInfo.InvariantCulture);
				}
				if (value is Guid)
				{
					result = ((Guid)value).ToString();
				}
				if (value is TimeSpan)
				{
					result = ((TimeSpan)value).ToString();
				}
			}
			return result;
		}
	}
}
