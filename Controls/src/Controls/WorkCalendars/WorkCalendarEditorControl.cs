using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Calculation.Database;
using AlnezaMonthWorkCalendar;

namespace Calculation.Controls.WorkCalendars
{
    /// <summary>
    /// Month view of one or more work calendars with the properties of the selected day beside it.
    /// WorkCalendarRows and WorkCalendars keep one entry per row, in the same order.
    /// </summary>
    public class WorkCalendarEditorControl : XtraUserControl
    {
        private AlnezaWorkCalendar monthCalendar;
        private WorkCalendarPropertiesControl propertiesControl;
        private PanelControl topPanel;
        private SimpleButton bPrev;
        private SimpleButton bNext;
        private LabelControl lMonth;

        private ObjectBaseList workCalendarRows = new ObjectBaseList();
        private List<WorkCalendar> workCalendars = new List<WorkCalendar>();
        private bool editMode = false;

        public WorkCalendarEditorControl()
        {
            InitializeComponent();
            propertiesControl.EditorControl = this;
            propertiesControl.WorkCalendars = workCalendars;
            UpdateMonthCaption();
        }

        public bool EditMode
        {
            get { return editMode; }
            set
            {
                editMode = value;
                propertiesControl.Enabled = value;
                foreach (WorkCalendar calendar in workCalendars)
                    if (calendar != null) calendar.EditMode = value;
            }
        }

        /// <summary>
        /// Calendar rows to edit; each one is loaded into WorkCalendars. A null row keeps a null calendar.
        /// </summary>
        public ObjectBaseList WorkCalendarRows
        {
            get { return workCalendarRows; }
            set
            {
                workCalendarRows = value ?? new ObjectBaseList();
                workCalendars.Clear();
                foreach (ObjectBase row in workCalendarRows)
                {
                    WorkCalendar calendar = row is Row ? WorkCalendar.LoadWorkCalendar(row as Row) : null;
                    if (calendar != null) calendar.EditMode = editMode;
                    workCalendars.Add(calendar);
                }
                UpdateWorkCalendar();
                UpdateActiveDays();
            }
        }

        public List<WorkCalendar> WorkCalendars
        {
            get { return workCalendars; }
        }

        public WorkCalendar WorkCalendar1
        {
            get { return workCalendars.Count > 0 ? workCalendars[0] : null; }
        }

        /// <summary>
        /// Repaints the days of the shown month from the calendars.
        /// </summary>
        public void UpdateWorkCalendar()
        {
            if (WorkCalendar1 == null)
            {
                monthCalendar.Dates.Clear();
                return;
            }
            WorkCalendarEditor.UpdateWorkCalendar(monthCalendar, workCalendars);
            monthCalendar.Invalidate();
        }

        /// <summary>
        /// Shows the items of the selected day of every calendar in the properties panel.
        /// </summary>
        public void UpdateActiveDays()
        {
            DateTime date = monthCalendar.SelectedDate;
            List<WorkCalendarItem> items = new List<WorkCalendarItem>();
            foreach (WorkCalendar calendar in workCalendars)
            {
                if (calendar == null) continue;
                WorkCalendarItem item = calendar.GetItemByDate(date);
                // In edit mode a day missing from the calendar is not kept by it, so it is added
                // before its values can be changed.
                if (editMode && !calendar.DateExist(date))
                    calendar.SetDate(date, item);
                items.Add(item);
            }
            propertiesControl.WorkCalendarItems = items.Count > 0 ? items.ToArray() : null;
        }

        private void UpdateMonthCaption()
        {
            lMonth.Text = monthCalendar.SelectedDate.ToString("MMMM yyyy");
        }

        private void ShiftMonth(int months)
        {
            monthCalendar.SelectedDate = monthCalendar.SelectedDate.AddMonths(months);
            UpdateMonthCaption();
            UpdateWorkCalendar();
            UpdateActiveDays();
        }

        private void monthCalendar_MouseUp(object sender, MouseEventArgs e)
        {
            UpdateMonthCaption();
            UpdateWorkCalendar();
            UpdateActiveDays();
        }

        private void InitializeComponent()
        {
            this.monthCalendar = new AlnezaWorkCalendar();
            this.propertiesControl = new WorkCalendarPropertiesControl();
            this.topPanel = new PanelControl();
            this.bPrev = new SimpleButton();
            this.bNext = new SimpleButton();
            this.lMonth = new LabelControl();
            this.SuspendLayout();
            // 
            // bPrev
            // 
            this.bPrev.Dock = DockStyle.Left;
            this.bPrev.Name = "bPrev";
            this.bPrev.Size = new Size(30, 26);
            this.bPrev.Text = "<";
            this.bPrev.Click += (sender, e) => ShiftMonth(-1);
            // 
            // bNext
            // 
            this.bNext.Dock = DockStyle.Right;
            this.bNext.Name = "bNext";
            this.bNext.Size = new Size(30, 26);
            this.bNext.Text = ">";
            this.bNext.Click += (sender, e) => ShiftMonth(1);
            // 
            // lMonth
            // 
            this.lMonth.Dock = DockStyle.Fill;
            this.lMonth.Name = "lMonth";
            // 
            // topPanel
            // 
            this.topPanel.Controls.Add(this.lMonth);
            this.topPanel.Controls.Add(this.bNext);
            this.topPanel.Controls.Add(this.bPrev);
            this.topPanel.Dock = DockStyle.Top;
            this.topPanel.Name = "topPanel";
            this.topPanel.Size = new Size(400, 26);
            // 
            // monthCalendar
            // 
            this.monthCalendar.Dock = DockStyle.Fill;
            this.monthCalendar.Name = "monthCalendar";
            this.monthCalendar.MouseUp += new MouseEventHandler(this.monthCalendar_MouseUp);
            // 
            // propertiesControl
            // 
            this.propertiesControl.Dock = DockStyle.Right;
            this.propertiesControl.Name = "propertiesControl";
            this.propertiesControl.Enabled = false;
            // 
            // WorkCalendarEditorControl
            // 
            this.Controls.Add(this.monthCalendar);
            this.Controls.Add(this.topPanel);
            this.Controls.Add(this.propertiesControl);
            this.Name = "WorkCalendarEditorControl";
            this.Size = new Size(800, 360);
            this.ResumeLayout(false);
        }
    }
}
