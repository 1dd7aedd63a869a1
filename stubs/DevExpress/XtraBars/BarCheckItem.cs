// Stands in for DevExpress.XtraBars.BarCheckItem: a bar item that toggles Checked on each click.
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
    public class BarCheckItem : BarItem
    {
        private bool isChecked;

        public event ItemClickEventHandler CheckedChanged;

        public bool Checked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                UpdateLinks();
                CheckedChanged?.Invoke(this, new ItemClickEventArgs(this, null));
            }
        }

        protected override void OnClick(BarItemLink link)
        {
            Checked = !isChecked;
            base.OnClick(link);
        }

        internal override ToolStripItem CreateToolStripItem(BarItemLink link, bool inMenu)
        {
            ToolStripItem t = base.CreateToolStripItem(link, inMenu);
            if (t is ToolStripButton) ((ToolStripButton)t).Checked = isChecked;
            if (t is ToolStripMenuItem) ((ToolStripMenuItem)t).Checked = isChecked;
            return t;
        }
    }
}
