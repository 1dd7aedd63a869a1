/*
 * Displays integer or byte property values as captions from an enumeration chapter and maps
 * captions back to values for a property editor. Every method finds the chapter the same way. The
 * edited object, or the first element when several objects arrive as an array, supplies the
 * property template named by the descriptor, and a Coefficient instead supplies its own property's
 * template. The chapter is that template's first property chapter when it is an EnumChapter. Flags
 * chapters are rendered as comma-joined captions and get no drop-down list, while plain chapters
 * offer their rows as an exclusive list.
 */
using System.ComponentModel;
using Calculation.Service;
using System.Collections.Generic;

namespace Calculation.Database.Service
{
    public class EnumChapterConverter : TypeConverter
    {
        public EnumChapterConverter(): base()
        {
        }

        /// <summary>
        /// A known value returns its row caption. In a flags chapter an unknown value is split into
        /// its set bits: with items 1 "A", 2 "B" and 4 "C", the value 5 gives "A,C". Key 0 is
        /// skipped because every value contains it, and a value matching no key gives an empty
        /// string. An unknown value in a plain chapter gives null. With no chapter found, numbers
        /// fall through to the base converter.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type destinationType)
        {
            EnumChapter EnumChapter = null;
            if (context != null)
            {
                IElementWithProperties row = context.Instance as IElementWithProperties;
                if (row == null && context.Instance is System.Array && (context.Instance as System.Array).Length > 0)
                    row = (context.Instance as System.Array).GetValue(0) as IElementWithProperties;

                PropertyTemplate pt = null;

                if (row != null)
                    pt = row.GetPropertyTemplate(context.PropertyDescriptor.Name);

                // A Coefficient overrides any template found above with the template of its
                // Property.
                var coeff = context.Instance as Coefficient;
                if (coeff != null)
                {
                    Property prop = coeff.Property;
                    pt = prop.PropertyTemplate;
                }

                if (pt != null)
                    EnumChapter = pt.PropertyChapters.Count > 0 ? pt.PropertyChapters[0] as EnumChapter : null;
            }

            if (value is int|| value is byte)
            {
                int n = System.Convert.ToInt32(value);
                if (EnumChapter != null)
                {
                    if (EnumChapter.Items.ContainsKey(n))
                    {

                        return EnumChapter.Items[n].Caption;
                    }
                    else if (EnumChapter.FlagsChapter)
                    {
                        string val="";
                        foreach (KeyValuePair<int, EnumRow> kv in EnumChapter.Items)
                        {
                            if (kv.Key != 0)
                            {
                                if ((n & kv.Key) == kv.Key)
                                {
                                    val += kv.Value.Caption+",";
                                }
                            }
                        }
                        val = val.TrimEnd(new char[] { ',' });
                        return val; 
                    }
                    else
                        return null;
                }
            }
            // EnumRow objects come from the standard values list and are shown by their caption.
            if (value is EnumRow)
            {
                return (value as EnumRow).Caption;
            }
            else
                return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// Returns the Value of the first row, in item order, whose caption equals the text
        /// exactly, compared case-sensitively. Unmatched text, non-string input or a missing
        /// chapter gives null. A flags combination such as "A,C" is not split, so it gives null
        /// unless some caption equals that whole text.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            EnumChapter EnumChapter = null;
            if (context != null)
            {
                IElementWithProperties row = context.Instance as IElementWithProperties;
                if (row == null && context.Instance is System.Array && (context.Instance as System.Array).Length > 0)
                    row = (context.Instance as System.Array).GetValue(0) as IElementWithProperties;

                PropertyTemplate pt = null;

                if (row != null)
                    pt = row.GetPropertyTemplate(context.PropertyDescriptor.Name);


                var coeff = context.Instance as Coefficient;
                if (coeff != null)
                {
                    Property prop = coeff.Property;
                    pt = prop.PropertyTemplate;
                }


                if (pt != null)
                    EnumChapter = pt.PropertyChapters.Count > 0 ? pt.PropertyChapters[0] as EnumChapter : null;
            }

            if (value is string)
            {
                string n = System.Convert.ToString(value);
                if (EnumChapter != null)
                {
                    foreach (KeyValuePair<int, EnumRow> kv in EnumChapter.Items)
                    {
                        if (kv.Value.Caption == n)
                            return kv.Value.Value;
                    }
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike the other methods, this one reads context without a null check, so it needs a
        /// non-null context. A list is offered only for non-flags chapters, because a combined
        /// flags value matches no single row.
        /// </summary>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            IElementWithProperties row = context.Instance as IElementWithProperties;
            if (row == null && context.Instance is System.Array && (context.Instance as System.Array).Length > 0)
                row = (context.Instance as System.Array).GetValue(0) as IElementWithProperties;

            PropertyTemplate pt = null;

            if (row != null)
                pt = row.GetPropertyTemplate(context.PropertyDescriptor.Name);

            var coeff = context.Instance as Coefficient;
            if (coeff != null)
            {
                Property prop = coeff.Property;
                pt = prop.PropertyTemplate;
            }

            EnumChapter EnumChapter = null;

            if (pt != null)
                EnumChapter = pt.PropertyChapters.Count > 0 ? pt.PropertyChapters[0] as EnumChapter : null;

            if (EnumChapter != null)
            {
                return !EnumChapter.FlagsChapter;
            }
            else
                return false;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType)
        {
            return false;
        }

        /// <summary>
        /// Returns the chapter's EnumRow objects in item order, and ConvertTo shows each one by
        /// caption. Returns null when context or the chapter is missing, or when the chapter is a
        /// flags chapter.
        /// </summary>
        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context)
        {
            if (context != null)
            {
                IElementWithProperties row = context.Instance as IElementWithProperties;
                if (row == null && context.Instance is System.Array && (context.Instance as System.Array).Length > 0)
                    row = (context.Instance as System.Array).GetValue(0) as IElementWithProperties;

                PropertyTemplate pt = null;

                if (row != null)
                    pt = row.GetPropertyTemplate(context.PropertyDescriptor.Name);

                var coeff = context.Instance as Coefficient;
                if (coeff != null)
                {
                    Property prop = coeff.Property;
                    pt = prop.PropertyTemplate;
                }

                EnumChapter EnumChapter = null;

                if (pt != null)
                    EnumChapter = pt.PropertyChapters.Count > 0 ? pt.PropertyChapters[0] as EnumChapter : null;

                if (EnumChapter != null && !EnumChapter.FlagsChapter)
                {
                    List<EnumRow> values = new List<EnumRow>();
                    foreach (KeyValuePair<int, EnumRow> kv in EnumChapter.Items)
                    {
                        values.Add(kv.Value);
                    }
                    return new System.ComponentModel.TypeConverter.StandardValuesCollection(values);
                }
                else
                    return null;
            }
            else
                return null;
        }

        /// <summary>
        /// Exclusive exactly when a list is supported, so the editor limits input to the listed
        /// rows.
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return GetStandardValuesSupported(context);
        }
    }
}
