// Stands in for DevExpress.XtraEditors.DateEdit: a date value typed as text or picked from a MonthCalendar popup.
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class DateEdit : PopupBaseEdit
    {
        public new RepositoryItemDateEdit Properties
        {
            get { return (RepositoryItemDateEdit)base.Properties; }
        }

        public DateTime DateTime
        {
            get { return EditValue is DateTime ? (DateTime)EditValue : DateTime.MinValue; }
            set { EditValue = value; }
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            Properties.RaiseDoubleClick(this);
        }

        protected override RepositoryItem CreateRepositoryItem()
        {
            return new RepositoryItemDateEdit();
        }

        protected override bool ParseWhileTyping
        {
            get { return false; }
        }

        protected override object ConvertEditValue(object value)
        {
            if (value is string) return string.IsNullOrEmpty((string)value) ? null : (object)Convert.ToDateTime(value);
            return value;
        }

        protected override bool TryParseText(string text, out object value)
        {
            value = null;
            if (string.IsNullOrEmpty(text)) return true;
            DateTime d;
            if (!DateTime.TryParse(text, out d)) return false;
            value = d;
            return true;
        }

        protected override Control CreatePopupControl()
        {
            MonthCalendar calendar = new MonthCalendar();
            calendar.MaxSelectionCount = 1;
            if (EditValue is DateTime) calendar.SetDate(DateTime);
            calendar.DateSelected += (s, e) =>
            {
                DateTime time = EditValue is DateTime ? DateTime : e.Start.Date;
                EditValue = e.Start.Date + time.TimeOfDay;
                ClosePopup();
            };
            return calendar;
        }
    }
}
