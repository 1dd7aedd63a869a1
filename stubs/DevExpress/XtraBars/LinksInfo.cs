// Stands in for DevExpress.XtraBars.LinksInfo: the designer's list of links; each entry becomes a link of the owner.
using System.Collections.ObjectModel;

namespace DevExpress.XtraBars
{
    public class LinksInfo : Collection<LinkPersistInfo>
    {
        private readonly BarItemLinkCollection links;

        internal LinksInfo(BarItemLinkCollection links)
        {
            this.links = links;
        }

        /// <summary>
        /// The entry of the owner's link at the index, whichever way the link was added.
        /// </summary>
        public new LinkPersistInfo this[int index]
        {
            get { return new LinkPersistInfo(links[index]); }
        }

        public void AddRange(LinkPersistInfo[] infos)
        {
            foreach (LinkPersistInfo info in infos) Add(info);
        }

        protected override void InsertItem(int index, LinkPersistInfo item)
        {
            base.InsertItem(index, item);
            if (item.Item != null) links.Add(item.Item, item.BeginGroup);
        }

        protected override void RemoveItem(int index)
        {
            BarItem item = Items[index].Item;
            base.RemoveItem(index);
            foreach (BarItemLink link in links)
                if (link.Item == item) { links.Remove(link); break; }
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            links.Clear();
        }
    }
}
