// Stands in for DevExpress.Utils.VertAlignment: vertical text alignment of an appearance.
namespace DevExpress.Utils
{
    public enum VertAlignment
    {
        Default,
        Top,
        Center,
        Bottom
    }
}
