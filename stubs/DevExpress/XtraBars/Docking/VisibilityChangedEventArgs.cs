// Stands in for DevExpress.XtraBars.Docking.VisibilityChangedEventArgs: a dock panel's visibility before and after.
namespace DevExpress.XtraBars.Docking
{
    public class VisibilityChangedEventArgs : DockPanelEventArgs
    {
        public VisibilityChangedEventArgs(DockPanel panel, DockVisibility oldVisibility)
            : base(panel)
        {
            OldVisibility = oldVisibility;
        }

        public DockVisibility OldVisibility { get; }

        public DockVisibility Visibility
        {
            get { return Panel.Visibility; }
        }
    }
}
