// Stands in for DevExpress.XtraBars.Docking.DockPanelCancelEventHandler.
namespace DevExpress.XtraBars.Docking
{
    public delegate void DockPanelCancelEventHandler(object sender, DockPanelCancelEventArgs e);
}
