// Stands in for DevExpress.XtraBars.BarItem: a command shown through links as tool strip buttons or menu items; a click raises ItemClick.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraBars
{
    public class BarItem : Component
    {
        private readonly List<BarItemLink> links = new List<BarItemLink>();
        private string caption = string.Empty;
        private Image glyph;
        private Image largeGlyph;
        private string hint;
        private bool enabled = true;
        private BarItemVisibility visibility = BarItemVisibility.Always;
        private BarItemPaintStyle paintStyle = BarItemPaintStyle.Standard;
        private BarShortcut itemShortcut = BarShortcut.Empty;
        private int imageIndex = -1;

        public event ItemClickEventHandler ItemClick;

        public BarManager Manager { get; set; }

        public int Id { get; set; } = -1;

        public string Name { get; set; }

        public object Tag { get; set; }

        public string Description { get; set; }

        public IList<BarItemLink> Links
        {
            get { return links.AsReadOnly(); }
        }

        public virtual string Caption
        {
            get { return caption; }
            set { if (Equals(caption, value)) return; caption = value; UpdateLinks(); }
        }

        public virtual Image Glyph
        {
            get { return glyph; }
            set { if (Equals(glyph, value)) return; glyph = value; UpdateLinks(); }
        }

        public Image LargeGlyph
        {
            get { return largeGlyph; }
            set { largeGlyph = value; UpdateLinks(); }
        }

        public int ImageIndex
        {
            get { return imageIndex; }
            set { imageIndex = value; UpdateLinks(); }
        }

        public string Hint
        {
            get { return hint; }
            set { if (Equals(hint, value)) return; hint = value; UpdateLinks(); }
        }

        public bool Enabled
        {
            get { return enabled; }
            set { if (Equals(enabled, value)) return; enabled = value; UpdateLinks(); }
        }

        public BarItemVisibility Visibility
        {
            get { return visibility; }
            set { if (Equals(visibility, value)) return; visibility = value; UpdateLinks(); }
        }

        public BarItemPaintStyle PaintStyle
        {
            get { return paintStyle; }
            set { if (Equals(paintStyle, value)) return; paintStyle = value; UpdateLinks(); }
        }

        public BarShortcut ItemShortcut
        {
            get { return itemShortcut; }
            set { itemShortcut = value ?? BarShortcut.Empty; UpdateLinks(); }
        }

        public void PerformClick()
        {
            PerformClick(links.Count > 0 ? links[0] : null);
        }

        internal void PerformClick(BarItemLink link)
        {
            if (!enabled) return;
            OnClick(link);
        }

        protected virtual void OnClick(BarItemLink link)
        {
            ItemClickEventArgs e = new ItemClickEventArgs(this, link);
            ItemClick?.Invoke(this, e);
            Manager?.RaiseItemClick(e);
        }

        internal void AddLink(BarItemLink link)
        {
            links.Add(link);
        }

        // A disposed item leaves the bars and menus that show it, and its manager.
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                foreach (BarItemLink link in links.ToArray())
                    link.Links.Remove(link);
            if (disposing) Manager?.Items.Remove(this);
            base.Dispose(disposing);
        }

        internal void RemoveLink(BarItemLink link)
        {
            links.Remove(link);
        }

        // Rebuilds the strips showing this item, so they show its current state.
        protected void UpdateLinks()
        {
            foreach (BarItemLink link in links.ToArray()) link.Links.OnChanged();
        }

        internal virtual ToolStripItem CreateToolStripItem(BarItemLink link, bool inMenu)
        {
            ToolStripItem t = inMenu ? new ToolStripMenuItem() : (ToolStripItem)new ToolStripButton();
            ApplyTo(t, link, inMenu);
            t.Click += (s, e) => PerformClick(link);
            return t;
        }

        protected void ApplyTo(ToolStripItem t, BarItemLink link, bool inMenu)
        {
            t.Text = link.Caption;
            t.Image = link.Glyph ?? GetManagerImage();
            t.ToolTipText = hint;
            t.Enabled = enabled;
            t.Tag = link;
            BarItemPaintStyle style = link.PaintStyle;
            if (t.Image == null || style == BarItemPaintStyle.Caption) t.DisplayStyle = ToolStripItemDisplayStyle.Text;
            else if (inMenu || style == BarItemPaintStyle.CaptionGlyph || string.IsNullOrEmpty(t.Text)) t.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            else t.DisplayStyle = ToolStripItemDisplayStyle.Image;
            ToolStripMenuItem menuItem = t as ToolStripMenuItem;
            // The manager handles the key itself (see BarManager.ShortcutItemClick); the menu only shows it.
            if (menuItem != null && itemShortcut.Key != Keys.None) menuItem.ShortcutKeyDisplayString = new KeysConverter().ConvertToString(itemShortcut.Key);
        }

        private Image GetManagerImage()
        {
            ImageList images = Manager?.Images as ImageList;
            if (images != null && imageIndex >= 0 && imageIndex < images.Images.Count) return images.Images[imageIndex];
            return null;
        }

        public SuperToolTip SuperTip
        {
            get { return superTip; }
            set
            {
                superTip = value;
                Hint = value == null ? Hint : value.ToString();
            }
        }

        private SuperToolTip superTip;
    }
}
