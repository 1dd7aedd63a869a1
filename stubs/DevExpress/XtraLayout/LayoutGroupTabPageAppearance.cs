// Stands in for the tab page appearances of a DevExpress.XtraLayout.LayoutGroup (header and page client).
using DevExpress.Utils;

namespace DevExpress.XtraLayout
{
    public class LayoutGroupTabPageAppearance
    {
        public AppearanceObject Header { get; } = new AppearanceObject();

        public AppearanceObject PageClient { get; } = new AppearanceObject();
    }
}
