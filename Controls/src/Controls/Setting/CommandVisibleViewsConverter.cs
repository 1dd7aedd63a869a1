using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Calculation.Controls.Converters;
using Calculation.Database;

namespace Calculation.Controls.Setting
{
    /// <summary>
    /// Shows the names of the commands that have a permission list; the value is changed only
    /// through the editor.
    /// </summary>
    public class CommandVisibleViewsConverter : DisplayTextConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            Dictionary<string, ObjectPermissionsList> dict = value as Dictionary<string, ObjectPermissionsList>;
            if (dict != null)
                return base.ConvertTo(context, culture, dict.Keys, destinationType);
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
