// Stands in for DevExpress.XtraBars.BarDockStyle: the side of the form a bar docks to.
namespace DevExpress.XtraBars
{
    public enum BarDockStyle
    {
        None,
        Left,
        Top,
        Right,
        Bottom,
        Standalone
    }
}
