// Stands in for DevExpress.XtraBars.Docking.DockPanelOptions: what the user may do with a dock panel.
namespace DevExpress.XtraBars.Docking
{
    public class DockPanelOptions
    {
        public bool ShowCloseButton { get; set; } = true;

        public bool AllowFloating { get; set; } = true;

        public bool AllowDockFill { get; set; } = true;

        public bool ShowAutoHideButton { get; set; } = true;
    }
}
