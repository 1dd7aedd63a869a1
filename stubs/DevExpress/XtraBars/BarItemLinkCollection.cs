// Stands in for DevExpress.XtraBars.BarItemLinkCollection: the ordered links of a bar, sub-item or popup menu.
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.XtraBars
{
    public class BarItemLinkCollection : IEnumerable<BarItemLink>
    {
        private readonly List<BarItemLink> links = new List<BarItemLink>();
        private readonly IBarLinksOwner owner;

        internal BarItemLinkCollection(IBarLinksOwner owner)
        {
            this.owner = owner;
        }

        public int Count
        {
            get { return links.Count; }
        }

        public BarItemLink this[int index]
        {
            get { return links[index]; }
        }

        internal IBarLinksOwner Owner
        {
            get { return owner; }
        }

        public BarItemLink Add(BarItem item)
        {
            return Insert(links.Count, item);
        }

        public BarItemLink Add(BarItem item, bool beginGroup)
        {
            BarItemLink link = Insert(links.Count, item);
            link.BeginGroup = beginGroup;
            return link;
        }

        public BarItemLink Insert(int index, BarItem item)
        {
            BarItemLink link = new BarItemLink(item, this);
            links.Insert(index, link);
            item.AddLink(link);
            if (item.Manager == null && owner.Manager != null) owner.Manager.Items.Add(item);
            OnChanged();
            return link;
        }

        public BarItemLink Insert(BarItemLink beforeLink, BarItem item)
        {
            int index = links.IndexOf(beforeLink);
            return Insert(index < 0 ? links.Count : index, item);
        }

        public int IndexOf(BarItemLink link)
        {
            return links.IndexOf(link);
        }

        public void Remove(BarItemLink link)
        {
            if (links.Remove(link))
            {
                link.Item.RemoveLink(link);
                OnChanged();
            }
        }

        public void RemoveAt(int index)
        {
            Remove(links[index]);
        }

        public void Clear()
        {
            foreach (BarItemLink link in links) link.Item.RemoveLink(link);
            links.Clear();
            OnChanged();
        }

        public IEnumerator<BarItemLink> GetEnumerator()
        {
            return links.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return links.GetEnumerator();
        }

        // Adds a tool strip item for every shown link, with a separator before each group.
        internal void Fill(System.Windows.Forms.ToolStripItemCollection items, bool inMenu)
        {
            foreach (BarItemLink link in links)
            {
                BarItemVisibility v = link.Item.Visibility;
                if (!link.Visible || v == BarItemVisibility.Never || v == BarItemVisibility.OnlyInCustomizing) continue;
                if (link.BeginGroup && items.Count > 0) items.Add(new System.Windows.Forms.ToolStripSeparator());
                items.Add(link.Item.CreateToolStripItem(link, inMenu));
            }
        }

        // While updating, changes are gathered and applied once at the end.
        internal int UpdateCount { get; set; }

        internal bool ChangedWhileUpdating { get; set; }

        internal void OnChanged()
        {
            if (UpdateCount > 0)
            {
                ChangedWhileUpdating = true;
                return;
            }
            owner.OnLinksChanged();
        }
    }
}
