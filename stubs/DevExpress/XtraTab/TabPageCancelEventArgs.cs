// Stands in for DevExpress.XtraTab.TabPageCancelEventArgs: the page about to be selected; Cancel keeps the current one.
using System.ComponentModel;

namespace DevExpress.XtraTab
{
    public class TabPageCancelEventArgs : CancelEventArgs
    {
        public TabPageCancelEventArgs(XtraTabPage page, int pageIndex)
        {
            Page = page;
            PageIndex = pageIndex;
        }

        public XtraTabPage Page { get; }

        public int PageIndex { get; }
    }
}
