// Stands in for DevExpress.XtraBars.BarStaticItem: a caption shown in a bar (a tool strip label).
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
    public class BarStaticItem : BarItem
    {
        public StringAlignment TextAlignment { get; set; } = StringAlignment.Near;

        public int Width { get; set; }

        public BarStaticItemSize AutoSize { get; set; }

        /// <summary>
        /// The size of a fixed-size item; its width is the item's width.
        /// </summary>
        public Size Size
        {
            get { return new Size(Width, 0); }
            set { Width = value.Width; }
        }

        internal override ToolStripItem CreateToolStripItem(BarItemLink link, bool inMenu)
        {
            ToolStripLabel label = new ToolStripLabel();
            ApplyTo(label, link, false);
            if (Width > 0)
            {
                label.AutoSize = false;
                label.Width = Width;
            }
            label.TextAlign = TextAlignment == StringAlignment.Center ? ContentAlignment.MiddleCenter
                : TextAlignment == StringAlignment.Far ? ContentAlignment.MiddleRight : ContentAlignment.MiddleLeft;
            label.Click += (s, e) => PerformClick(link);
            return label;
        }
    }
}
