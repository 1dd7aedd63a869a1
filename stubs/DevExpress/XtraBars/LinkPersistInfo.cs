// Stands in for DevExpress.XtraBars.LinkPersistInfo: a designer entry naming an item to link into a bar, menu or sub-item.
namespace DevExpress.XtraBars
{
    public class LinkPersistInfo
    {
        public LinkPersistInfo(BarItem item)
            : this(item, false)
        {
        }

        public LinkPersistInfo(BarItem item, bool beginGroup)
        {
            Item = item;
            BeginGroup = beginGroup;
        }

        // The entry of a link already in the bar: its BeginGroup is the link's.
        internal LinkPersistInfo(BarItemLink link)
            : this(link.Item, link.BeginGroup)
        {
            this.link = link;
        }

        private readonly BarItemLink link;
        private bool beginGroup;

        public BarItem Item { get; }

        public bool BeginGroup
        {
            get { return beginGroup; }
            set { beginGroup = value; if (link != null) link.BeginGroup = value; }
        }
    }
}
