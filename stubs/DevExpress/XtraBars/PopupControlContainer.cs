// Stands in for DevExpress.XtraBars.PopupControlContainer: a drop-down that shows controls (a panel) instead of menu items.
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
    public class PopupControlContainer : PopupMenu
    {
        private readonly Panel panel = new Panel();

        public Control.ControlCollection Controls
        {
            get { return panel.Controls; }
        }

        public Size Size
        {
            get { return panel.Size; }
            set { panel.Size = value; }
        }

        internal override ContextMenuStrip CreateStrip()
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.Items.Add(new ToolStripControlHost(panel) { AutoSize = false, Size = panel.Size });
            return menu;
        }

        // The panel outlives the strip that showed it.
        internal override void Release(ContextMenuStrip menu)
        {
            menu.Items.Clear();
            menu.Dispose();
        }
    }
}
