using System.Windows.Forms;
using Calculation.Controls.WorkCalendars;
using Calculation.Database;

namespace Calculation.Controls
{
    /// <summary>
    /// Document window editing one work calendar row; "Сохранить" writes the calendar back to
    /// the row.
    /// </summary>
    public class WorkCalendarEditorForm : IxsafenToolWindow
    {
        private WorkCalendarEditorControl editorControl;
        private Button bSave;
        private Row workCalendarRow;

        public WorkCalendarEditorForm(BaseForm form)
            : base(form)
        {
            editorControl = new WorkCalendarEditorControl();
            editorControl.Dock = DockStyle.Fill;
            bSave = new Button();
            bSave.Text = "Сохранить";
            bSave.Dock = DockStyle.Bottom;
            bSave.Click += (sender, e) => Save();
            Controls.Add(editorControl);
            Controls.Add(bSave);
            editorControl.BringToFront();
            Text = "Рабочий календарь";
        }

        public Row WorkCalendarRow
        {
            get { return workCalendarRow; }
            set
            {
                workCalendarRow = value;
                editorControl.EditMode = value != null && value.CanModify();
                editorControl.WorkCalendarRows = value != null ? new ObjectBaseList(value) : null;
                if (value != null) Text = "Рабочий календарь '" + value.Caption + "'";
            }
        }

        public void Save()
        {
            WorkCalendar wc = editorControl.WorkCalendar1;
            if (workCalendarRow == null || wc == null) return;
            // a row the user already holds (the editor edits only such a row) is not taken again
            bool ochin = !workCalendarRow.CanModify() && workCalendarRow.CheckOut();
            wc.SaveWorkCalendar(workCalendarRow, true);
            if (ochin) workCalendarRow.CheckIn(true);
            if (wc.IsCommonWorkCalendar)
                WorkCalendar.CommonWorkCalendar = wc;
        }
    }
}
