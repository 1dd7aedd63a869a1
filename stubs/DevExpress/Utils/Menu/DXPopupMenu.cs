// Stands in for DevExpress.Utils.Menu.DXPopupMenu: a context menu of DXMenuItems, shown as a ContextMenuStrip.
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils.Menu
{
    public class DXPopupMenu : DXSubMenuItem
    {
        public DXPopupMenu()
        {
        }

        // Shows the items at a point in the control's client coordinates.
        public void ShowPopup(Control control, Point pos)
        {
            if (Items.Count == 0) return;
            ContextMenuStrip strip = new ContextMenuStrip();
            foreach (DXMenuItem child in Items)
            {
                if (child.BeginGroup && strip.Items.Count > 0) strip.Items.Add(new ToolStripSeparator());
                strip.Items.Add(child.CreateItem());
            }
            strip.Closed += (s, e) => control.BeginInvoke((MethodInvoker)strip.Dispose);
            strip.Show(control, pos);
        }
    }
}
