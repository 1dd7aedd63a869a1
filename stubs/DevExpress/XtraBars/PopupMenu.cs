// Stands in for DevExpress.XtraBars.PopupMenu: a context menu (ContextMenuStrip) built from its links; item clicks raise ItemClick.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
    public class PopupMenu : Component, IBarLinksOwner, ISupportInitialize
    {
        private ContextMenuStrip strip;

        public PopupMenu()
        {
            ItemLinks = new BarItemLinkCollection(this);
            LinksPersistInfo = new LinksInfo(ItemLinks);
        }

        public PopupMenu(IContainer container)
            : this()
        {
            if (container != null) container.Add(this);
        }

        public PopupMenu(BarManager manager)
            : this()
        {
            Manager = manager;
        }

        // The menu builds its strip when it is shown, so there is nothing to defer.
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public event CancelEventHandler BeforePopup;

        public event EventHandler Popup;

        public event EventHandler CloseUp;

        public BarManager Manager { get; set; }

        public string Name { get; set; }

        public bool ShowCaption { get; set; }

        public BarItemLinkCollection ItemLinks { get; }

        public LinksInfo LinksPersistInfo { get; }

        public bool Visible
        {
            get { return strip != null && strip.Visible; }
        }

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

        public void ShowPopup(Point screenPosition)
        {
            ShowPopup(Manager, screenPosition);
        }

        public void ShowPopup(BarManager manager, Point screenPosition)
        {
            if (manager != null) Manager = manager;
            CancelEventArgs e = new CancelEventArgs();
            BeforePopup?.Invoke(this, e);
            if (e.Cancel) return;
            HidePopup();
            ContextMenuStrip shown = CreateStrip();
            // A menu without items is not shown; a closed one is disposed once its click has run.
            if (shown.Items.Count == 0)
            {
                Release(shown);
                return;
            }
            strip = shown;
            strip.Closed += (s, a) =>
            {
                CloseUp?.Invoke(this, EventArgs.Empty);
                shown.BeginInvoke((MethodInvoker)(() => Release(shown)));
            };
            strip.Show(screenPosition);
            Popup?.Invoke(this, EventArgs.Empty);
        }

        public void HidePopup()
        {
            if (strip != null && strip.Visible) strip.Close();
        }

        internal virtual ContextMenuStrip CreateStrip()
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            ItemLinks.Fill(menu.Items, true);
            return menu;
        }

        internal virtual void Release(ContextMenuStrip menu)
        {
            menu.Dispose();
        }

        void IBarLinksOwner.OnLinksChanged()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && strip != null) strip.Dispose();
            base.Dispose(disposing);
        }
    }
}
