// Stands in for DevExpress.XtraBars.Docking.DockingEventHandler: the handler of Docking.

namespace DevExpress.XtraBars.Docking
{
    public delegate void DockingEventHandler(object sender, DockingEventArgs e);
}
