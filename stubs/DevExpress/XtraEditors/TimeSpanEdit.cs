// Stands in for DevExpress.XtraEditors.TimeSpanEdit: a TimeEdit whose value is a duration typed as text ([d.]hh:mm[:ss]).
using System;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class TimeSpanEdit : TimeEdit
    {
        public new RepositoryItemTimeSpanEdit Properties
        {
            get { return (RepositoryItemTimeSpanEdit)base.Properties; }
        }

        public TimeSpan TimeSpan
        {
            get { return EditValue is TimeSpan ? (TimeSpan)EditValue : TimeSpan.Zero; }
            set { EditValue = value; }
        }

        protected override RepositoryItem CreateRepositoryItem()
        {
            return new RepositoryItemTimeSpanEdit();
        }

        protected override bool ParseWhileTyping
        {
            get { return false; }
        }

        protected override object ConvertEditValue(object value)
        {
            if (value is string) return string.IsNullOrEmpty((string)value) ? null : (object)TimeSpan.Parse((string)value);
            return value;
        }

        protected override bool TryParseText(string text, out object value)
        {
            value = null;
            if (string.IsNullOrEmpty(text)) return true;
            TimeSpan t;
            if (!TimeSpan.TryParse(text, out t)) return false;
            value = t;
            return true;
        }

        protected override void OnClickButton(EditorButton button)
        {
            RaiseButtonClick(button);
            if (Properties.ReadOnly) return;
            if (button.Kind == ButtonPredefines.Up) TimeSpan = TimeSpan.Add(TimeSpan.FromMinutes(1));
            else if (button.Kind == ButtonPredefines.Down) TimeSpan = TimeSpan.Subtract(TimeSpan.FromMinutes(1));
        }
    }
}
