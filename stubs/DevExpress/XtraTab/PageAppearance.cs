// Stands in for DevExpress.XtraTab.PageAppearance: the appearances of a tab page (its client area).
using DevExpress.Utils;

namespace DevExpress.XtraTab
{
    public class PageAppearance
    {
        public AppearanceObject PageClient { get; } = new AppearanceObject();
    }
}
