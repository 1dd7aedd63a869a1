// Stands in for DevExpress.Utils.FormatType: how a FormatInfo formats a value.
namespace DevExpress.Utils
{
    public enum FormatType
    {
        None,
        Numeric,
        DateTime,
        Custom
    }
}
