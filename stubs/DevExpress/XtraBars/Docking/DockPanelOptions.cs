// Stands in for DevExpress.XtraBars.Docking.DockPanelOptions: what the user may do with a dock panel.
namespace DevExpress.XtraBars.Docking
{
    public class DockPanelOptions
    {
        public bool ShowCloseButton { get; set; } = true;

        public bool AllowFloating { get; set; } = true;

        public bool AllowDockFill { get; set; } = true;

        public bool AllowDockTop { get; set; } = true;

        public bool AllowDockBottom { get; set; } = true;

        public bool AllowDockLeft { get; set; } = true;

        public bool AllowDockRight { get; set; } = true;

        public bool AllowDockAsTabbedDocument { get; set; } = true;

        public bool ShowAutoHideButton { get; set; } = true;
    }
}
