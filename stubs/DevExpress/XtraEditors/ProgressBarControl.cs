// Stands in for DevExpress.XtraEditors.ProgressBarControl: a progress bar editor whose EditValue is the position.
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class ProgressBarControl : BaseEdit
    {
        private readonly System.Windows.Forms.ProgressBar bar = new System.Windows.Forms.ProgressBar { Dock = DockStyle.Fill };
        private readonly Label text = new Label { Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleCenter, BackColor = System.Drawing.Color.Transparent };

        public ProgressBarControl()
        {
            Controls.Add(text);
            Controls.Add(bar);
            text.BringToFront();
            Size = new System.Drawing.Size(100, 18);
        }

        public event CustomDisplayTextEventHandler CustomDisplayText;

        public new RepositoryItemProgressBar Properties
        {
            get { return (RepositoryItemProgressBar)base.Properties; }
        }

        public int Position
        {
            get { return EditValue == null ? 0 : Convert.ToInt32(EditValue); }
            set { EditValue = value; }
        }

        public void Increment(int val)
        {
            Position += val;
        }

        public void PerformStep()
        {
            Position += Properties.Step;
        }

        protected override RepositoryItem CreateRepositoryItem()
        {
            return new RepositoryItemProgressBar();
        }

        protected override void OnPropertiesChanged()
        {
            bar.Minimum = Properties.Minimum;
            bar.Maximum = Math.Max(Properties.Minimum, Properties.Maximum);
            bar.Step = Properties.Step;
            UpdateDisplay();
        }

        protected override void UpdateDisplay()
        {
            int pos = Math.Max(bar.Minimum, Math.Min(bar.Maximum, Position));
            bar.Value = pos;
            if (!Properties.ShowTitle) { text.Text = string.Empty; return; }
            int range = bar.Maximum - bar.Minimum;
            CustomDisplayTextEventArgs e = new CustomDisplayTextEventArgs(EditValue, range == 0 ? "0%" : (pos - bar.Minimum) * 100 / range + "%");
            CustomDisplayText?.Invoke(this, e);
            text.Text = e.DisplayText;
        }
    }
}
