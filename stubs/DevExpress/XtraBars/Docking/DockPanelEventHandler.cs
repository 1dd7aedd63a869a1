// Stands in for DevExpress.XtraBars.Docking.DockPanelEventHandler.
namespace DevExpress.XtraBars.Docking
{
    public delegate void DockPanelEventHandler(object sender, DockPanelEventArgs e);
}
