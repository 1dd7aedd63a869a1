// Stands in for DevExpress.Export.Xl.XlFormattingObject: the colours and number format of an exported cell.
using System.Drawing;
using DevExpress.Utils;

namespace DevExpress.Export.Xl
{
    public class XlFormattingObject
    {
        public Color BackColor { get; set; } = Color.Empty;

        public Color ForeColor { get; set; } = Color.Empty;

        public FormatType FormatType { get; set; } = FormatType.None;

        public string FormatString { get; set; }
    }
}
