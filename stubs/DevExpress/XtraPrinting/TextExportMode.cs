// Stands in for DevExpress.XtraPrinting.TextExportMode: whether cells are exported as values or as shown text.

namespace DevExpress.XtraPrinting
{
    public enum TextExportMode
    {
        Value = 0,
        Text = 1
    }
}
