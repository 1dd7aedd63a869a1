// Stands in for DevExpress.XtraBars.BarEditItem: a bar item holding an EditValue, shown as a text box in the bar.
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
    public class BarEditItem : BarItem
    {
        private object editValue;
        private int width = 100;

        public event EventHandler EditValueChanged;

        public RepositoryItem Edit { get; set; }

        public object EditValue
        {
            get { return editValue; }
            set
            {
                if (Equals(editValue, value)) return;
                editValue = value;
                UpdateLinks();
                EditValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public int EditWidth
        {
            get { return Width; }
            set { Width = value; }
        }

        public int Width
        {
            get { return width; }
            set { width = value; UpdateLinks(); }
        }

        internal override ToolStripItem CreateToolStripItem(BarItemLink link, bool inMenu)
        {
            ToolStripTextBox box = new ToolStripTextBox();
            box.ToolTipText = Hint;
            box.Enabled = Enabled;
            box.Tag = link;
            box.Width = width;
            box.ReadOnly = Edit != null && Edit.ReadOnly;
            box.Text = Edit != null ? Edit.GetDisplayText(editValue) : Convert.ToString(editValue);
            box.Leave += (s, e) =>
            {
                if (box.Text != Convert.ToString(editValue)) EditValue = box.Text;
            };
            return box;
        }
    }
}
