// Stands in for DevExpress.XtraBars.Docking.EndDockingEventHandler: the handler of EndDocking.

namespace DevExpress.XtraBars.Docking
{
    public delegate void EndDockingEventHandler(object sender, EndDockingEventArgs e);
}
