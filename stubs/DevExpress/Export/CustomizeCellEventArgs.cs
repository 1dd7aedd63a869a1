// Stands in for DevExpress.Export.CustomizeCellEventArgs: one cell about to be exported; the handler may change its value and format.
using DevExpress.Export.Xl;

namespace DevExpress.Export
{
    public class CustomizeCellEventArgs
    {
        public CustomizeCellEventArgs(int rowHandle, string columnFieldName, object value)
        {
            RowHandle = rowHandle;
            ColumnFieldName = columnFieldName;
            Value = value;
        }

        public int RowHandle { get; }

        public string ColumnFieldName { get; }

        public object Value { get; set; }

        public XlFormattingObject Formatting { get; } = new XlFormattingObject();

        public bool Handled { get; set; }
    }
}
