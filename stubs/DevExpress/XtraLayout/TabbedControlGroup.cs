// Stands in for DevExpress.XtraLayout.TabbedControlGroup: layout groups shown one at a time under a row of tab headers.
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraLayout
{
    public class TabbedControlGroup : BaseLayoutItem
    {
        private const int HeaderHeight = 22;
        private readonly TabControl header = new TabControl();
        private LayoutGroup selectedTabPage;
        private bool syncing;

        public TabbedControlGroup()
        {
            TabPages = new LayoutGroupCollection(this);
            header.SelectedIndexChanged += (s, e) =>
            {
                if (!syncing && header.SelectedIndex >= 0 && header.SelectedIndex < TabPages.Count) SelectedTabPage = TabPages[header.SelectedIndex];
            };
        }

        public LayoutGroupCollection TabPages { get; }

        public LayoutGroup SelectedTabPage
        {
            get { return selectedTabPage ?? (TabPages.Count > 0 ? TabPages[0] : null); }
            set { selectedTabPage = value; OnChanged(); }
        }

        public int SelectedTabPageIndex
        {
            get { return SelectedTabPage == null ? -1 : TabPages.IndexOf(SelectedTabPage); }
            set { if (value >= 0 && value < TabPages.Count) SelectedTabPage = TabPages[value]; }
        }

        internal override void Arrange(LayoutControl control, Point origin, bool visible)
        {
            visible = visible && !IsHidden;
            Point o = new Point(origin.X + Location.X, origin.Y + Location.Y);
            syncing = true;
            try
            {
                while (header.TabPages.Count > TabPages.Count) header.TabPages.RemoveAt(header.TabPages.Count - 1);
                while (header.TabPages.Count < TabPages.Count) header.TabPages.Add(new TabPage());
                for (int i = 0; i < TabPages.Count; i++) header.TabPages[i].Text = TabPages[i].Text;
                if (SelectedTabPageIndex >= 0) header.SelectedIndex = SelectedTabPageIndex;
            }
            finally { syncing = false; }
            if (header.Parent != control) control.Controls.Add(header);
            header.Bounds = new Rectangle(o.X, o.Y, Size.Width, HeaderHeight);
            header.Visible = visible;
            Point inner = new Point(o.X + Padding.Left, o.Y + HeaderHeight + Padding.Top);
            foreach (LayoutGroup page in TabPages)
            {
                // The pages lie over each other; each is placed from the group's client origin.
                page.Arrange(control, new Point(inner.X - page.Location.X, inner.Y - page.Location.Y), visible && page == SelectedTabPage);
            }
        }
    }
}
