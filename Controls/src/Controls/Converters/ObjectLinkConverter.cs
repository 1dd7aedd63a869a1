/*
 * Converts link-property values between text and row objects for the property grid. A row object
 * shows as its Caption. Typed text becomes a row by taking the property template behind the grid
 * property and resolving its chapter: a selection chapter stands for its chapter for selection,
 * except type FCH, which resolves to none. The converter then loads the first actual row whose
 * edit property equals the text. CanConvertFrom follows the same resolution, so text is accepted
 * only where such a lookup can run.
 */
using System;
using System.ComponentModel;
using System.Globalization;

using Calculation.Database;
using Calculation.Service;
using Service;

namespace Calculation.Controls.Converters
{
	/// <summary>
	/// Конвертор для ObjectLink
	/// </summary>
	public class ObjectLinkConverter : TypeConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			// Returning true for every destination leaves all but string to the base ConvertTo.
			return true;
		}
		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			return base.GetCreateInstanceSupported(context);
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			// A row picked in the link editor's dialog is taken as it is (Mono's property grid converts an editor's
			// value that is not of the property's type).
			if (typeof(ObjectBase).IsAssignableFrom(sourceType))
				return true;
			IElementWithProperties iOwner = context.Instance as IElementWithProperties;
			if (iOwner != null)
			{
				PropertyTemplate propTempl = iOwner.GetPropertyTemplate(context.PropertyDescriptor.Name);
				if (propTempl != null && propTempl != null && propTempl.PropertyChapter != null)
				{
					BaseChapter chapter = propTempl.PropertyChapter;
					if (chapter is SelectionChapter)
					{
						// For FCH the chapter becomes null, so the following Chapter test fails
						// and the method ends with false.
						chapter = chapter.ChapterType != ChapterType.FCH ? (chapter as SelectionChapter).ChapterForSelection : null;
					}

					if (chapter is Chapter)
					{
						ChapterElement elem = (chapter as Chapter).ChapterElement;
						// EditProp selects which of the element's templates typed text is matched
						// against; text is accepted only if it names an existing template.
						PropertyTemplate lProp = elem.Properties[elem.EditProp];
						if (lProp != null)
						{
							return true;
						}
					}
				}
			}

			return false;
		}
		
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				if (value is ObjectBase)
					return (value as ObjectBase).Caption;
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is ObjectBase)
				return value;
			// Convert.ToString gives an empty string for null as well, so both empty text and null
			// clear the link.
			if (Convert.ToString(value) == String.Empty)
				return null;
			else
			{
				IElementWithProperties iOwner = context.Instance as IElementWithProperties;
				if (iOwner != null)
				{
					PropertyTemplate propTempl = iOwner.GetPropertyTemplate(context.PropertyDescriptor.Name);
					if (propTempl != null && propTempl != null && propTempl.PropertyChapter != null)
					{
						BaseChapter chapter = propTempl.PropertyChapter;
						if (chapter is SelectionChapter)
						{
							chapter = chapter.ChapterType != ChapterType.FCH ? (chapter as SelectionChapter).ChapterForSelection : null;
						}

						if (chapter is Chapter)
						{
							ChapterElement elem = (chapter as Chapter).ChapterElement;
							PropertyTemplate lProp = elem.Properties[elem.EditProp];
							if (lProp != null)
							{
								// The condition requires the edit property to equal the typed
								// text, restricted to the element's type and part; typing "A-12"
								// queries actual rows whose edit property is "A-12".
								PropertyCondition condition = new PropertyCondition(lProp.Name, elem.PartId, new string[] { elem.Type },
								  LogicalOperators.and, RelationalOperators.eq, lProp.Type, Convert.ToString(value));
								Query query = new Query(null, new PropertyCondition[] { condition }, null, ObjectType.Actual);
								query.PartId = elem.PartId;
								query.ChapterGuid = elem.ProductId;
								ObjectBaseList loadRows = elem.LoadRows(query);
								Row row = null;
								// When several rows match, the first one returned by LoadRows is
								// used; no match gives null.
								if (loadRows.Count > 0)
								{
									row = loadRows[0] as Row;

								}
								return row;
							}
						}
					}
				}
				// Reached when no template, chapter or edit property resolves, so unresolvable
				// text also clears the value.
				return null;
			}
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return false;
		}
	}
}
