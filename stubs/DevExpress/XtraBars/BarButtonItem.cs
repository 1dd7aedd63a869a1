// Stands in for DevExpress.XtraBars.BarButtonItem: a bar button; as a check button it toggles Down, as a drop-down it opens its DropDownControl.
using System;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
    public class BarButtonItem : BarItem
    {
        private bool down;
        private BarButtonStyle buttonStyle = BarButtonStyle.Default;

        public BarButtonItem()
        {
        }

        public BarButtonItem(BarManager manager, string caption)
        {
            Caption = caption;
            if (manager != null) manager.Items.Add(this);
        }

        public event EventHandler DownChanged;

        public BarButtonStyle ButtonStyle
        {
            get { return buttonStyle; }
            set { buttonStyle = value; UpdateLinks(); }
        }

        public bool Down
        {
            get { return down; }
            set
            {
                if (down == value) return;
                down = value;
                UpdateLinks();
                DownChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool ActAsDropDown { get; set; }

        public bool AllowAllUp { get; set; }

        public PopupMenu DropDownControl { get; set; }

        protected override void OnClick(BarItemLink link)
        {
            if (buttonStyle == BarButtonStyle.Check || buttonStyle == BarButtonStyle.CheckDropDown) Down = !down;
            if (ActAsDropDown && DropDownControl != null)
            {
                DropDownControl.ShowPopup(Cursor.Position);
                return;
            }
            base.OnClick(link);
        }

        internal override ToolStripItem CreateToolStripItem(BarItemLink link, bool inMenu)
        {
            bool dropDown = (buttonStyle == BarButtonStyle.DropDown || buttonStyle == BarButtonStyle.CheckDropDown) && DropDownControl != null;
            if (!dropDown || inMenu)
            {
                ToolStripItem t = base.CreateToolStripItem(link, inMenu);
                if (t is ToolStripButton) ((ToolStripButton)t).Checked = down;
                if (t is ToolStripMenuItem) ((ToolStripMenuItem)t).Checked = down;
                return t;
            }
            ToolStripSplitButton split = new ToolStripSplitButton();
            ApplyTo(split, link, false);
            split.ButtonClick += (s, e) => PerformClick(link);
            split.DropDown = DropDownControl.CreateStrip();
            return split;
        }

        public BarItemLinkAlignment Alignment { get; set; }
    }
}
