// Stands in for DevExpress.Utils.Locations: a side of a control.
namespace DevExpress.Utils
{
    public enum Locations
    {
        Default,
        Top,
        Bottom,
        Left,
        Right
    }
}
