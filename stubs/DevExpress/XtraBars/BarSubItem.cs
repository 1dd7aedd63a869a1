// Stands in for DevExpress.XtraBars.BarSubItem: a bar item that opens a sub-menu of its own links.
using System;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
    public class BarSubItem : BarItem, IBarLinksOwner
    {
        public BarSubItem()
        {
            ItemLinks = new BarItemLinkCollection(this);
            LinksPersistInfo = new LinksInfo(ItemLinks);
        }

        public BarSubItem(BarManager manager, string caption)
            : this()
        {
            Caption = caption;
            if (manager != null) manager.Items.Add(this);
        }

        public event EventHandler Popup;

        public BarItemLinkCollection ItemLinks { get; }

        public LinksInfo LinksPersistInfo { get; }

        public BarItemLink AddItem(BarItem item)
        {
            return ItemLinks.Add(item);
        }

        public void AddItems(BarItem[] items)
        {
            foreach (BarItem item in items) ItemLinks.Add(item);
        }

        public void ClearLinks()
        {
            ItemLinks.Clear();
        }

        void IBarLinksOwner.OnLinksChanged()
        {
            UpdateLinks();
        }

        internal override ToolStripItem CreateToolStripItem(BarItemLink link, bool inMenu)
        {
            ToolStripDropDownItem t = inMenu ? new ToolStripMenuItem() : (ToolStripDropDownItem)new ToolStripDropDownButton();
            ApplyTo(t, link, inMenu);
            ItemLinks.Fill(t.DropDownItems, true);
            // Mono's menu item leaves the window of its drop-down behind: the drop-down goes with the item
            t.Disposed += (s, e) => t.DropDown.Dispose();
            t.DropDownOpening += (s, e) => Popup?.Invoke(this, EventArgs.Empty);
            return t;
        }

        public void BeginUpdate()
        {
            ItemLinks.UpdateCount++;
        }

        public void EndUpdate()
        {
            if (ItemLinks.UpdateCount > 0) ItemLinks.UpdateCount--;
            if (ItemLinks.UpdateCount == 0 && ItemLinks.ChangedWhileUpdating)
            {
                ItemLinks.ChangedWhileUpdating = false;
                ItemLinks.OnChanged();
            }
        }
    }
}
