// Stands in for DevExpress.Utils.FormatInfo: a format string applied to a value through string.Format.
using System;

namespace DevExpress.Utils
{
    public class FormatInfo
    {
        public string FormatString { get; set; } = string.Empty;

        public FormatType FormatType { get; set; } = FormatType.None;

        public IFormatProvider Format { get; set; }

        public string GetDisplayText(object val)
        {
            if (val == null || val is DBNull) return string.Empty;
            if (FormatType == FormatType.None || string.IsNullOrEmpty(FormatString)) return Convert.ToString(val, Format);
            string fmt = FormatString.Contains("{") ? FormatString : "{0:" + FormatString + "}";
            return string.Format(Format, fmt, val);
        }
    }
}
