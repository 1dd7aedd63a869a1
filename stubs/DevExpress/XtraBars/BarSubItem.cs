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
            // A sub-menu closed as the mouse moves on to another item stays the keyboard capture of Mono's message loop, which asks
            // it, disposed with the item, for its handle at the next click: the menu it drops from takes the capture back, as on Escape
            t.DropDownClosed += (s, e) =>
            {
                if (t.Owner is ToolStripDropDown)
                    typeof(ToolStripManager).GetMethod("SetActiveToolStrip", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)?.Invoke(null, new object[] { t.Owner, false });
            };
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
