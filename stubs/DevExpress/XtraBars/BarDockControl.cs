// Stands in for DevExpress.XtraBars.BarDockControl: the strip of a form's edge that holds the bars docked to it.
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
    public class BarDockControl : Control
    {
        public BarManager Manager { get; set; }

        // Sizes the control to the bars it holds (zero when it holds none).
        internal void UpdateSize()
        {
            int size = 0;
            if (Manager != null)
                foreach (Bar bar in Manager.Bars)
                {
                    Control c = bar.ToolStrip;
                    if (c == null || c.Parent != this || !bar.Visible) continue;
                    size += Dock == DockStyle.Left || Dock == DockStyle.Right ? c.PreferredSize.Width : c.GetPreferredSize(new System.Drawing.Size(Width, 0)).Height;
                }
            if (Dock == DockStyle.Left || Dock == DockStyle.Right) Width = size;
            else Height = size;
        }
    }
}
