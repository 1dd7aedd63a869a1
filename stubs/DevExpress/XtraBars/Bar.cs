// Stands in for DevExpress.XtraBars.Bar: a tool bar (ToolStrip), the main menu (MenuStrip) or the status bar (StatusStrip) of a BarManager.
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
    public class Bar : IBarLinksOwner
    {
        private BarDockStyle dockStyle = BarDockStyle.Top;
        private bool visible = true;
        private string text = string.Empty;
        private ToolStrip strip;

        public Bar()
        {
            ItemLinks = new BarItemLinkCollection(this);
            LinksPersistInfo = new LinksInfo(ItemLinks);
        }

        public Bar(BarManager manager, string name)
            : this()
        {
            BarName = name;
            Text = name;
            if (manager != null) manager.Bars.Add(this);
        }

        public BarManager Manager { get; internal set; }

        public string BarName { get; set; }

        public int DockCol { get; set; }

        public int DockRow { get; set; }

        public Point FloatLocation { get; set; }

        public int Offset { get; set; }

        public BarOptions OptionsBar { get; } = new BarOptions();

        public BarItemLinkCollection ItemLinks { get; }

        public LinksInfo LinksPersistInfo { get; }

        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                if (strip != null) strip.Text = value;
            }
        }

        public BarDockStyle DockStyle
        {
            get { return dockStyle; }
            set { dockStyle = value; Place(); }
        }

        public bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                if (strip != null) strip.Visible = value;
                Manager?.UpdateDockSizes();
            }
        }

        // The tool strip that shows this bar; null until the bar is placed on a form.
        public ToolStrip ToolStrip
        {
            get { return strip; }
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

        void IBarLinksOwner.OnLinksChanged()
        {
            if (strip == null)
            {
                Place();
                return;
            }
            strip.SuspendLayout();
            foreach (ToolStripItem t in new System.Collections.ArrayList(strip.Items)) t.Dispose();
            strip.Items.Clear();
            ItemLinks.Fill(strip.Items, strip is MenuStrip);
            strip.ResumeLayout();
            Manager?.UpdateDockSizes();
        }

        // Puts the strip into the dock control of the bar's side.
        internal void Place()
        {
            if (Manager == null || Manager.IsLoading) return;
            BarDockControl dock = Manager.GetDockControl(dockStyle);
            if (dock == null) return;
            if (strip == null)
            {
                if (Manager.MainMenu == this) strip = new MenuStrip();
                else if (Manager.StatusBar == this) strip = new StatusStrip();
                else strip = new ToolStrip();
                strip.Text = text;
                strip.GripStyle = OptionsBar.DrawDragBorder ? ToolStripGripStyle.Visible : ToolStripGripStyle.Hidden;
                strip.Visible = visible;
                ItemLinks.Fill(strip.Items, strip is MenuStrip);
            }
            bool vertical = dockStyle == BarDockStyle.Left || dockStyle == BarDockStyle.Right;
            strip.LayoutStyle = vertical ? ToolStripLayoutStyle.VerticalStackWithOverflow : ToolStripLayoutStyle.HorizontalStackWithOverflow;
            // Mono's MenuStrip has no overflow button: the main menu wraps onto more rows so that every menu stays reachable.
            if (strip is MenuStrip && !vertical)
            {
                strip.LayoutStyle = ToolStripLayoutStyle.Flow;
                strip.SizeChanged -= Strip_SizeChanged;
                strip.SizeChanged += Strip_SizeChanged;
            }
            strip.Dock = vertical ? System.Windows.Forms.DockStyle.Left : System.Windows.Forms.DockStyle.Top;
            if (strip.Parent != dock)
            {
                dock.Controls.Add(strip);
                strip.BringToFront();
            }
            Manager.UpdateDockSizes();
        }

        private void Strip_SizeChanged(object sender, System.EventArgs e)
        {
            Manager?.UpdateDockSizes();
        }

        public object Tag { get; set; }

        public void BeginUpdate()
        {
            ToolStrip.SuspendLayout();
        }

        public void EndUpdate()
        {
            ToolStrip.ResumeLayout();
        }

        public BarCanDockStyle CanDockStyle { get; set; } = BarCanDockStyle.All;
    }
}
