// Stands in for DevExpress.XtraBars.Docking.Helpers.BaseLayoutInfo: the place a dock panel is being docked into (the target panel, or none for the form).
namespace DevExpress.XtraBars.Docking.Helpers
{
    public class BaseLayoutInfo
    {
        public BaseLayoutInfo(DockPanel panel)
        {
            Panel = panel;
        }

        public DockPanel Panel { get; }
    }
}
