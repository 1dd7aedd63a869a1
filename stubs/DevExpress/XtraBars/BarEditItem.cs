// Stands in for DevExpress.XtraBars.BarEditItem: a bar item holding an EditValue, shown as a text box in the bar (a track bar for a track bar item).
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
            RepositoryItemTrackBar range = Edit as RepositoryItemTrackBar;
            if (range != null)
            {
                // a track bar, whose move the repository item sees as a change it may cancel
                TrackBar bar = new TrackBar { Minimum = range.Minimum, Maximum = range.Maximum, Width = width, AutoSize = false, Height = 22 };
                bar.Value = Math.Max(range.Minimum, Math.Min(range.Maximum, Convert.ToInt32(editValue)));
                bar.ValueChanged += (s, e) =>
                {
                    var args = new DevExpress.XtraEditors.Controls.ChangingEventArgs(editValue, bar.Value);
                    range.RaiseEditValueChanging(this, args);
                    if (!args.Cancel) EditValue = args.NewValue;
                };
                return new ToolStripControlHost(bar) { Tag = link, Enabled = Enabled };
            }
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
