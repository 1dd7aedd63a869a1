// Part of the DevExpress stand-in: what holds a BarItemLinkCollection (bar, sub-item, popup menu) and rebuilds its strip when links change.
namespace DevExpress.XtraBars
{
    internal interface IBarLinksOwner
    {
        BarManager Manager { get; }

        void OnLinksChanged();
    }
}
