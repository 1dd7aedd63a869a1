// Stands in for DevExpress.XtraBars.Docking.EndDockingEventArgs: a dock panel after docking ended (or was cancelled).

namespace DevExpress.XtraBars.Docking
{
    public class EndDockingEventArgs : DockPanelEventArgs
    {
        public EndDockingEventArgs(DockPanel panel, bool canceled)
            : base(panel)
        {
            Canceled = canceled;
        }

        public bool Canceled { get; }
    }
}
