// Stands in for DevExpress.XtraBars.Docking.DockVisibility: whether a dock panel is shown, hidden or auto-hidden.
namespace DevExpress.XtraBars.Docking
{
    public enum DockVisibility
    {
        Visible,
        Hidden,
        AutoHide
    }
}
