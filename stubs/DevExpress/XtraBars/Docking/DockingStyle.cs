// Stands in for DevExpress.XtraBars.Docking.DockingStyle: where a dock panel sits.
namespace DevExpress.XtraBars.Docking
{
    public enum DockingStyle
    {
        Float,
        Top,
        Bottom,
        Left,
        Right,
        Fill
    }
}
