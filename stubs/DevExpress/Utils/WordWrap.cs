// Stands in for DevExpress.Utils.WordWrap: whether an appearance wraps its text.
namespace DevExpress.Utils
{
    public enum WordWrap
    {
        Default,
        Wrap,
        NoWrap
    }
}
