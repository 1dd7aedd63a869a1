// Stands in for DevExpress.XtraTab.XtraTabControl: a WinForms tab control over XtraTabPages; switching pages raises Selecting,
// SelectedPageChanging (both cancelable) and SelectedPageChanged.
using System.Windows.Forms;

namespace DevExpress.XtraTab
{
    public class XtraTabControl : TabControl, System.ComponentModel.ISupportInitialize
    {
        private readonly XtraTabPageCollection pages;
        private readonly ImageList images = new ImageList();
        private XtraTabPage current;
        private TabHeaderLocation headerLocation = TabHeaderLocation.Top;

        public XtraTabControl()
        {
            pages = CreateTabCollection();
            ImageList = images;
        }

        public void BeginInit()
        {
            SuspendLayout();
        }

        public void EndInit()
        {
            ResumeLayout();
        }

        public event TabPageChangedEventHandler SelectedPageChanged;

        public event ViewInfo.CustomHeaderButtonEventHandler CustomHeaderButtonClick;

        /// <summary>
        /// Buttons of the tab header; a click on the tab strip beyond the last tab raises CustomHeaderButtonClick for the first one.
        /// </summary>
        public System.Collections.Generic.List<Buttons.CustomHeaderButton> CustomHeaderButtons { get; } = new System.Collections.Generic.List<Buttons.CustomHeaderButton>();

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (CustomHeaderButtons.Count == 0 || CustomHeaderButtonClick == null || TabCount == 0) return;
            System.Drawing.Rectangle last = GetTabRect(TabCount - 1);
            if (e.Y <= last.Bottom && e.X > last.Right)
                CustomHeaderButtonClick(this, new ViewInfo.CustomHeaderButtonEventArgs(CustomHeaderButtons[0]));
        }

        public void BeginUpdate()
        {
            SuspendLayout();
        }

        public void EndUpdate()
        {
            ResumeLayout();
        }

        public event TabPageChangingEventHandler SelectedPageChanging;

        public new event TabPageCancelEventHandler Selecting;

        public new XtraTabPageCollection TabPages
        {
            get { return pages; }
        }

        public XtraTabPage SelectedTabPage
        {
            get { return SelectedTab as XtraTabPage; }
            set { SelectedTab = value; }
        }

        public int SelectedTabPageIndex
        {
            get { return current == null ? -1 : pages.IndexOf(current); }
            set { SelectedTabPage = value >= 0 && value < pages.Count ? pages[value] : null; }
        }

        public TabHeaderLocation HeaderLocation
        {
            get { return headerLocation; }
            set
            {
                headerLocation = value;
                Alignment = value == TabHeaderLocation.Bottom ? TabAlignment.Bottom : value == TabHeaderLocation.Left ? TabAlignment.Left : value == TabHeaderLocation.Right ? TabAlignment.Right : TabAlignment.Top;
            }
        }

        public TabOrientation HeaderOrientation { get; set; }

        protected virtual XtraTabPageCollection CreateTabCollection()
        {
            return new XtraTabPageCollection(this);
        }

        protected override void OnSelecting(TabControlCancelEventArgs e)
        {
            base.OnSelecting(e);
            if (e.Cancel) return;
            XtraTabPage page = e.TabPage as XtraTabPage;
            TabPageCancelEventArgs ce = new TabPageCancelEventArgs(page, pages.IndexOf(page));
            Selecting?.Invoke(this, ce);
            TabPageChangingEventArgs che = new TabPageChangingEventArgs(current, page);
            if (!ce.Cancel) SelectedPageChanging?.Invoke(this, che);
            e.Cancel = ce.Cancel || che.Cancel;
        }

        protected override void OnSelectedIndexChanged(System.EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            SyncCurrent();
        }

        // Shows a page among the headers at its place in TabPages, or takes it away when it is hidden.
        internal void UpdatePageVisibility(XtraTabPage page)
        {
            if (!page.PageVisible || !pages.Contains(page))
            {
                RemoveShownPage(page);
                return;
            }
            if (base.TabPages.Contains(page)) return;
            int index = 0;
            foreach (XtraTabPage p in pages)
            {
                if (p == page) break;
                if (base.TabPages.Contains(p)) index++;
            }
            base.TabPages.Insert(index, page);
            UpdatePageImage(page);
            if (current == null) SyncCurrent();
        }

        internal void RemoveShownPage(XtraTabPage page)
        {
            if (!base.TabPages.Contains(page)) return;
            base.TabPages.Remove(page);
            if (page == current) SyncCurrent();
        }

        internal void UpdatePageImage(XtraTabPage page)
        {
            page.ImageKey = null;
            if (page.Image == null) return;
            string key = page.GetHashCode().ToString();
            if (!images.Images.ContainsKey(key)) images.Images.Add(key, page.Image);
            page.ImageKey = key;
        }

        // Takes up the page the base control shows now; a change raises SelectedPageChanged.
        private void SyncCurrent()
        {
            XtraTabPage prev = current;
            current = SelectedTabPage;
            if (prev != current) SelectedPageChanged?.Invoke(this, new TabPageChangedEventArgs(prev, current));
        }
    }
}
