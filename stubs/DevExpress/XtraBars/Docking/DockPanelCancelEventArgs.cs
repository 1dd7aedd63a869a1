// Stands in for DevExpress.XtraBars.Docking.DockPanelCancelEventArgs: a dock panel action a handler may cancel.
namespace DevExpress.XtraBars.Docking
{
    public class DockPanelCancelEventArgs : DockPanelEventArgs
    {
        public DockPanelCancelEventArgs(DockPanel panel)
            : base(panel)
        {
        }

        public bool Cancel { get; set; }
    }
}
