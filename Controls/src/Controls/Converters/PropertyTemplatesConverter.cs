/*
 * Shows a property-template list in the grid as the fixed text "Коллекция" and expands it into one
 * child property per named template. GetProps finds the list on the edited instance, which must be
 * a chapter element or a link template. It builds a descriptor for each template, keyed by the
 * template's name. Templates with a null or empty name are skipped, and expansion is offered only
 * when at least one descriptor results.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Calculation.Database;
using Calculation.Database.Service;
using Service;
using Calculation.Controls.Converters;

namespace Calculation.Controls.Converters
{
	/// <summary>
	/// Конвертор для PropertyTemplateList
	/// </summary>
	public class PropertyTemplatesConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			// Rejecting strings keeps the list from being typed into the grid row.
			if (sourceType == typeof(string))
				return false;

			return base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(string))
				return true;
			return base.CanConvertTo(context, destinationType);
		}
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture,
		  object value, Type destinationType)
		{
			// The same text is returned for any value and destination type.
			return "Коллекция";
		}

		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return false;
		}

		public override bool GetPropertiesSupported(ITypeDescriptorContext context)
		{
			// GetProps is rebuilt on every call, so the child properties follow changes to the
			// list.
			return GetProps(context).Count > 0;
		}

		public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
		{
			return GetProps(context);
		}

		private PropertyDescriptorCollection GetProps(ITypeDescriptorContext context)
		{
			List<PropertyDescriptor> propDescriptors = new List<PropertyDescriptor>();
      PropertyTemplateList propTemplates = null;

      if (context.Instance is ChapterElement) propTemplates = (context.Instance as ChapterElement).Properties;
      // If the instance were both a chapter element and a link template, the link template's list
      // would win.
      if (context.Instance is LinkTemplate) propTemplates = (context.Instance as LinkTemplate).Properties;
      if (propTemplates != null)
			{
				foreach (PropertyTemplate propTmpl in propTemplates)
				{
					if (propTmpl.Name != null && propTmpl.Name != String.Empty)
					{
						PropertyTemplateDescriptor newPropDescr = new PropertyTemplateDescriptor(propTemplates, propTmpl.Name);
						propDescriptors.Add(newPropDescr);
					}
				}
			}

			return new PropertyDescriptorCollection(propDescriptors.ToArray());
		}
	}
}
