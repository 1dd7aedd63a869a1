// Stands in for DevExpress.XtraBars.Docking.DockingEventArgs: a dock panel about to be docked to a side.

namespace DevExpress.XtraBars.Docking
{
    public class DockingEventArgs : DockPanelCancelEventArgs
    {
        public DockingEventArgs(DockPanel panel, DockingStyle dock)
            : base(panel)
        {
            Dock = dock;
        }

        public DockingStyle Dock { get; }
    }
}
