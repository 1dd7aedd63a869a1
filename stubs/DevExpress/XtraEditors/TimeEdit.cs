// Stands in for DevExpress.XtraEditors.TimeEdit: a time of day (a DateTime) typed as text, changed with up/down buttons.
using System;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class TimeEdit : ButtonEdit
    {
        public TimeEdit()
        {
            Properties.Buttons.Add(new EditorButton(ButtonPredefines.Up) { Width = 12 });
            Properties.Buttons.Add(new EditorButton(ButtonPredefines.Down) { Width = 12 });
        }

        // The up and down buttons are the editor's button: a button the form adds is not shown beside them, so a narrow
        // editor keeps room for its time.
        protected override void OnPropertiesChanged()
        {
            foreach (EditorButton b in Properties.Buttons)
                if (b.Visible && b.Kind != ButtonPredefines.Up && b.Kind != ButtonPredefines.Down) b.Visible = false;
            base.OnPropertiesChanged();
        }

        public new RepositoryItemTimeEdit Properties
        {
            get { return (RepositoryItemTimeEdit)base.Properties; }
        }

        public DateTime Time
        {
            get { return EditValue is DateTime ? (DateTime)EditValue : DateTime.MinValue; }
            set { EditValue = value; }
        }

        // The base click (the ButtonClick event) without the time steps of this class.
        protected void RaiseButtonClick(EditorButton button)
        {
            base.OnClickButton(button);
        }

        protected override RepositoryItem CreateRepositoryItem()
        {
            return new RepositoryItemTimeEdit();
        }

        protected override bool ParseWhileTyping
        {
            get { return false; }
        }

        protected override object ConvertEditValue(object value)
        {
            if (value is TimeSpan) return DateTime.MinValue + (TimeSpan)value;
            if (value is string) return string.IsNullOrEmpty((string)value) ? null : (object)Convert.ToDateTime(value);
            return value;
        }

        protected override bool TryParseText(string text, out object value)
        {
            value = null;
            if (string.IsNullOrEmpty(text)) return true;
            DateTime d;
            if (!DateTime.TryParse(text, out d)) return false;
            value = Time.Date + d.TimeOfDay;
            return true;
        }

        // Up and down step the time by a minute.
        protected override void OnClickButton(EditorButton button)
        {
            RaiseButtonClick(button);
            if (Properties.ReadOnly) return;
            if (button.Kind == ButtonPredefines.Up) Time = Time.AddMinutes(1);
            else if (button.Kind == ButtonPredefines.Down && Time > DateTime.MinValue.AddMinutes(1)) Time = Time.AddMinutes(-1);
        }
    }
}
