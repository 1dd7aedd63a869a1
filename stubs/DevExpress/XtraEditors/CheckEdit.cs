// Stands in for DevExpress.XtraEditors.CheckEdit: a WinForms check box whose EditValue is the checked state (true, false, or null when grayed).
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class CheckEdit : BaseEdit
    {
        private readonly CheckBox checkBox = new CheckBox();
        private bool updating;

        public CheckEdit()
        {
            checkBox.Dock = DockStyle.Fill;
            checkBox.AutoCheck = false;
            checkBox.Click += (s, e) => Toggle();
            checkBox.MouseClick += (s, e) => OnMouseClick(e);
            Controls.Add(checkBox);
            Size = new System.Drawing.Size(75, 19);
            SetEditValue(false);
            OnPropertiesChanged();
        }

        public event EventHandler CheckedChanged;

        public event EventHandler CheckStateChanged;

        public new RepositoryItemCheckEdit Properties
        {
            get { return (RepositoryItemCheckEdit)base.Properties; }
        }

        public bool Checked
        {
            get { return CheckState == CheckState.Checked; }
            set { EditValue = value; }
        }

        public CheckState CheckState
        {
            get { return EditValue == null ? CheckState.Indeterminate : (bool)EditValue ? CheckState.Checked : CheckState.Unchecked; }
            set { EditValue = value == CheckState.Indeterminate ? null : (object)(value == CheckState.Checked); }
        }

        public override string Text
        {
            get { return Properties.Caption; }
            set { Properties.Caption = value; }
        }

        protected override RepositoryItem CreateRepositoryItem()
        {
            return new RepositoryItemCheckEdit();
        }

        protected override object ConvertEditValue(object value)
        {
            if (value == null || value is DBNull) return Properties.AllowGrayed ? null : (object)false;
            return Convert.ToBoolean(value);
        }

        protected override void OnEditValueChanged()
        {
            base.OnEditValueChanged();
            CheckedChanged?.Invoke(this, EventArgs.Empty);
            CheckStateChanged?.Invoke(this, EventArgs.Empty);
            if (Checked && Properties.CheckStyle == CheckStyles.Radio && Properties.RadioGroupIndex >= 0 && Parent != null)
            {
                foreach (Control c in Parent.Controls)
                {
                    CheckEdit other = c as CheckEdit;
                    if (other != null && other != this && other.Properties.RadioGroupIndex == Properties.RadioGroupIndex) other.Checked = false;
                }
            }
        }

        protected override void UpdateDisplay()
        {
            if (updating) return;
            updating = true;
            try { checkBox.CheckState = CheckState; }
            finally { updating = false; }
        }

        protected override void OnPropertiesChanged()
        {
            checkBox.Text = Properties.Caption;
            checkBox.ThreeState = Properties.AllowGrayed;
            checkBox.Enabled = !Properties.ReadOnly;
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            checkBox.Enabled = Enabled && !Properties.ReadOnly;
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            checkBox.Font = Font;
        }

        // Moves to the next check state, as a click does.
        public void Toggle()
        {
            if (Properties.ReadOnly) return;
            if (Properties.CheckStyle == CheckStyles.Radio) { Checked = true; return; }
            switch (CheckState)
            {
                case CheckState.Unchecked: Checked = true; break;
                case CheckState.Checked: if (Properties.AllowGrayed) CheckState = CheckState.Indeterminate; else Checked = false; break;
                default: Checked = false; break;
            }
        }
    }
}
