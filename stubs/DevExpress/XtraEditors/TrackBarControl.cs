// Stands in for DevExpress.XtraEditors.TrackBarControl: a WinForms TrackBar whose position is the (integer) EditValue.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class TrackBarControl : BaseEdit
    {
        private readonly TrackBar trackBar = new TrackBar();
        private bool updating;

        public TrackBarControl()
        {
            trackBar.Dock = DockStyle.Fill;
            trackBar.AutoSize = false;
            trackBar.TickStyle = TickStyle.None;
            trackBar.ValueChanged += TrackBar_ValueChanged;
            Controls.Add(trackBar);
            EditValue = 0;
            Size = new Size(100, 45);
        }

        public new RepositoryItemTrackBar Properties
        {
            get { return (RepositoryItemTrackBar)base.Properties; }
        }

        public int Value
        {
            get { return EditValue == null ? 0 : (int)EditValue; }
            set { EditValue = value; }
        }

        public void MoveLeft()
        {
            Value -= Properties.SmallChange;
        }

        public void MoveRight()
        {
            Value += Properties.SmallChange;
        }

        protected virtual bool AllowPaintBackground
        {
            get { return false; }
        }

        protected override RepositoryItem CreateRepositoryItem()
        {
            return new RepositoryItemTrackBar();
        }

        protected override object ConvertEditValue(object value)
        {
            if (value == null || value is DBNull) return Properties.CheckValue(0);
            return Properties.CheckValue(Convert.ToInt32(value));
        }

        protected override void UpdateDisplay()
        {
            if (updating) return;
            updating = true;
            try
            {
                RepositoryItemTrackBar p = Properties;
                trackBar.Minimum = Math.Min(p.Minimum, p.Maximum);
                trackBar.Maximum = Math.Max(p.Minimum, p.Maximum);
                trackBar.Value = Math.Max(trackBar.Minimum, Math.Min(trackBar.Maximum, Value));
            }
            finally { updating = false; }
        }

        protected override void OnPropertiesChanged()
        {
            RepositoryItemTrackBar p = Properties;
            trackBar.Orientation = p.Orientation;
            trackBar.SmallChange = p.SmallChange;
            trackBar.LargeChange = p.LargeChange;
            trackBar.TickFrequency = p.TickFrequency;
            trackBar.TabStop = p.AllowFocused;
            trackBar.Enabled = !p.ReadOnly;
            if (!IsLoading) EditValue = Value;
            UpdateDisplay();
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (AllowPaintBackground || Parent == null) base.OnPaintBackground(e);
            else
                using (SolidBrush b = new SolidBrush(Parent.BackColor)) e.Graphics.FillRectangle(b, ClientRectangle);
        }

        private void TrackBar_ValueChanged(object sender, EventArgs e)
        {
            if (updating) return;
            updating = true;
            try { EditValue = trackBar.Value; }
            finally { updating = false; }
        }
    }
}
