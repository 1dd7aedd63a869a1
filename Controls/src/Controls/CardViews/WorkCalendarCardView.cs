/*
 * Edits, in a WorkCalendarEditorControl with its own toolbar, the work calendar of each selected
 * row, or selected calendar rows themselves. ShowView reloads the rows when the card is not
 * cached, resolves one calendar row per object through CreateRowWorkCalendar, which may create and
 * link a new calendar, and passes that list to the editor. WorkCalendar_Save writes each edited
 * calendar between a check-out and a check-in, WorkCalendar_Cancel reloads, and
 * WorkCalendar_OpenCommon opens, creating it if absent, the shared calendar in a modal card.
 * Status hides that last button while the common calendar is edited.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Calculation.Database;
using Calculation.Controls.WorkCalendars;
using Calculation.Interfaces;
using DevExpress.XtraBars;
using Calculation.Controls.Dialogs;

namespace Calculation.Controls.CardViews
{
    public class WorkCalendarCardView : BaseCardView
    {
        private DevExpress.XtraBars.BarManager barManager1;
        private DevExpress.XtraBars.Bar bar;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        /// <summary>
        /// Holds the parallel WorkCalendarRows and WorkCalendars lists that Save walks by index,
        /// and the WorkCalendar1 that Status inspects.
        /// </summary>
        private Calculation.Controls.WorkCalendars.WorkCalendarEditorControl calendarEditorControl;
        private System.ComponentModel.IContainer components = null;

        public WorkCalendarCardView(Card card, ObjectBaseList obj, bool init)
            : base(card, obj, init)
        {
            if (init)
            {
                this.SetStyle(ControlStyles.UserPaint, true);
                this.SetStyle(ControlStyles.DoubleBuffer, true);
                this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
                this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
                this.SetStyle(ControlStyles.UserPaint, true);
                // This call is required by the Windows Form Designer.
                InitializeComponent();
            }
            // Checked in this order so that a null, empty or non-Row list falls to 40 without a
            // null or cast error; a first Row whose chapter element type is Calendar gets 5.
            if (obj != null && obj.Count > 0 && obj[0] is Row && (obj[0] as Row).ChapterElement.Type == "Calendar")
            {
                Order = 5;
            }
            else
            {
                Order = 40;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Command cmd;
            // All three commands are placed on this view's own toolbar bar, with this view as
            // their handler, before UpdateStatus runs.
            cmd = manager.AddCommand("WorkCalendar_Save", "Сохранить", ImageLoader.LoadImage(""), false, null, true, null, true, bar, this);
            cmd = manager.AddCommand("WorkCalendar_Cancel", "Отменить", ImageLoader.LoadImage(""), false, null, true, null, true, bar, this);
            cmd = manager.AddCommand("WorkCalendar_OpenCommon", "Общий календарь", ImageLoader.LoadImage(""), false, null, true, null, true, bar, this);
            UpdateStatus();
        }

        /// <summary>
        /// Gives the base class this view's own barManager1, the manager that owns bar.
        /// </summary>
        protected override DevExpress.XtraBars.BarManager BarManager
        {
            get
            {
                return barManager1;
            }
        }

        private void pgProps_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            // Если значение не изменилось, то ничего не делаем по событию
            if (e.OldValue == null || !e.OldValue.Equals(e.ChangedItem.Value))
            {
                if (!card.UseCachedObject)
                    return;
                card.OnChanged();
            }
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            ShowView();
        }

        private void ApplyButton_Click(object sender, EventArgs e)
        {
            try
            {
                foreach (ObjectBase r in Objects)
                {
                    // Only uncached cards write to the database; with a cached card the loop saves
                    // nothing, but ShowView still runs.
                    if (!card.UseCachedObject)
                    {
                        bool needCheckIn = false;
                        // needCheckIn records whether this method checked the object out, so only
                        // such objects are checked back in, including when SaveRow throws.
                        if (r.CanCheckOut())
                        {
                            // Сохранение само вызывает проверку, но указатель не будет передаваться обратно!
                            DatabaseHelper.Connector.CheckOut(r);
                            r.SetCheckOut();
                            needCheckIn = true;
                        }
                        try
                        {
                            DatabaseHelper.Connector.SaveRow(r);
                        }
                        finally
                        {
                            if (needCheckIn)
                            {
                                DatabaseHelper.Connector.CheckIn(r, true);
                                r.SetCheckIn();
                            }
                        }
                    }
                }
            }
            finally
            {
                // Runs even when a save throws, so the view is rebuilt after every apply attempt.
                ShowView();
            }
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }

        /// <summary>Designer support constructor.</summary>
        public WorkCalendarCardView()
        {
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            // This call is required by the Windows Form Designer.
            InitializeComponent();
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.UserPaint, true);

        }


        public override string ToString()
        {
            return "Календарь";
        }

        /// <summary>
        /// Only the first object is tested: it must be a Row whose chapter element has a Calendar
        /// property, or a row of the work-calendar chapter itself; otherwise, and for a null or
        /// empty list, the view is hidden.
        /// </summary>
        protected override bool CanShowView()
        {
            bool show = false;
            if (Objects != null && Objects.Count > 0)
            {
                Row r = Objects[0] as Row;
                if (r != null)
                {
                    // Календарь должен быть описан с дополнительным значением WorksCalendar
                    show = (r.Chapter as Chapter).ChapterElement.Properties["Calendar"] != null;
                    if (!show)
                    {
                        show = r.ChapterId == global::Service.GuidHelper.WorkCalendar;
                    }
                }
            }
            return show;
        }


        /// <summary>
        /// Returns the calendar linked through the row's Calendar field, loading it when the link
        /// is set. If nothing loads and the row can be edited, the row is checked out and a new
        /// calendar row, named after the row's caption, is created and saved. It is then linked
        /// into row["Calendar"] and the row is saved; CheckIn runs in finally even if a step
        /// throws. Returns null when no calendar exists and the row cannot be edited. Example: a
        /// row with an empty link gets a new calendar on the first call and loads that one on the
        /// next.
        /// </summary>
        public ObjectBase CreateRowWorkCalendar(Row row)
        {
            System.Guid id = row.GetLinkValue("Calendar");
            ObjectBase wc = null;
            if (id != System.Guid.Empty)
                wc = DatabaseHelper.Connector.LoadObject(id, typeof(ObjectBase), true, Part.ActivePart.FindChapter(global::Service.GuidHelper.WorkCalendar)) as ObjectBase;
            if (wc == null && row.CanEdit())
            {
                row.CheckOut();
                try
                {
                    wc = Part.ActivePart.FindChapter(global::Service.GuidHelper.WorkCalendar).CreateObject();
                    wc = DatabaseHelper.Connector.CreateRow(wc, false);
                    (wc as Row)["Name"] = "Календарь для " + row.Caption;
                    DatabaseHelper.Connector.SaveRow(wc);
                    row["Calendar"] = wc;
                    DatabaseHelper.Connector.SaveRow((ObjectBase)row);
                }
                finally
                {
                    row.CheckIn(true);
                }
            }
            return wc;
        }


        public override bool Execute(ICommand sender)
        {
            string cmd = sender.CommandName;
            switch (cmd)
            {
                case "WorkCalendar_Save":
                    // WorkCalendarRows and WorkCalendars are read at the same index, so the editor
                    // must keep them the same length and order; null rows, which ShowView adds for
                    // objects without a calendar, are skipped.
                    for (int i = 0; i < calendarEditorControl.WorkCalendarRows.Count; i++)
                    {
                        Row row = calendarEditorControl.WorkCalendarRows[i] as Row;
                        WorkCalendar wc = calendarEditorControl.WorkCalendars[i];
                        if (row == null)
                            continue;
                        row.CheckOut();
                        try
                        {
                            // The second argument is true only when the editor holds exactly one
                            // calendar row.
                            wc.SaveWorkCalendar(row, calendarEditorControl.WorkCalendarRows.Count == 1);
                        }
                        finally
                        {
                            row.CheckIn(true);
                        }
                        // Saving the common calendar also replaces the static
                        // WorkCalendar.CommonWorkCalendar with the edited one.
                        if (wc.IsCommonWorkCalendar)
                            WorkCalendar.CommonWorkCalendar = wc;
                    }
                    return true;

                case "WorkCalendar_Cancel":
                    ShowView();
                    return true;

                case "WorkCalendar_OpenCommon":
                    {
                        // The common calendar is loaded by the fixed id CommonWorkCalendar; if
                        // nothing loads, a row of the work-calendar chapter is created with that
                        // id as its ProductId.
                        ObjectBase ob = DatabaseHelper.Connector.LoadObject(global::Service.GuidHelper.CommonWorkCalendar, typeof(ObjectBase), true,
                            Part.ActivePart.FindChapter(global::Service.GuidHelper.WorkCalendar)) as ObjectBase;
                        if (ob == null)
                        {
                            BaseChapter ch = Part.ActivePart.FindChapter(global::Service.GuidHelper.WorkCalendar);
                            Row r = ch.CreateObject() as Row;
                            r.ProductId = global::Service.GuidHelper.CommonWorkCalendar;
                            r["Name"] = "Общий календарь";
                            ob = DatabaseHelper.Connector.CreateRow(r, true);
                        }
                        CardForm form = new CardForm();
                        form.CurrentObject = ob;
                        // The card is modal and is disposed once it closes.
                        form.ShowDialog();
                        form.Dispose();
                        return true;
                    }
            }
            return base.Execute(sender);
        }

        public override bool Status(ICommand sender)
        {
            string cmd = sender.CommandName;
            switch (cmd)
            {
                case "WorkCalendar_OpenCommon":
                    {
                        // Visible only while a calendar is loaded in the editor and it is not the
                        // common one, so the button is hidden while the common calendar itself is
                        // shown.
                        sender.Visible = calendarEditorControl.WorkCalendar1 != null && !calendarEditorControl.WorkCalendar1.IsCommonWorkCalendar;
                        return true;
                    }
            }
            return base.Status(sender);
        }

        public override void ShowView()
        {
            base.ShowView();
            // Uncached cards replace Objects with fresh copies loaded from the database, and rows
            // that no longer load are dropped.
            if (!card.UseCachedObject)
            {
                ObjectBaseList objs = new ObjectBaseList();
                foreach (Row row in Objects)
                {
                    ObjectBase ob = DatabaseHelper.Connector.LoadObject(row.Id, row.GetType(), true, row.ObjectType, row.Chapter) as ObjectBase;
                    if (ob != null)
                        objs.Add(ob);
                }
                Objects = objs;
            }

            // Editing is allowed only when the card does not use cached objects.
            bool editable = !card.UseCachedObject;
            ObjectBaseList wc = new ObjectBaseList();
            foreach (Row row in Objects)
            {
                Row calendarRow = null;
                // A row whose chapter has a Calendar property resolves to its linked calendar,
                // which CreateRowWorkCalendar may create and save, so ShowView can write to the
                // database; a row of the calendar chapter stands for itself.
                if ((row.Chapter as Chapter).ChapterElement.Properties["Calendar"] != null)
                {
                    calendarRow = CreateRowWorkCalendar(row) as Row;
                }
                else
                {
                    if (row.ChapterId == global::Service.GuidHelper.WorkCalendar)
                    {
                        calendarRow = row;
                    }
                }
                // null is added too, so wc has one entry per object in the same order; for
                // example, a linked row followed by a row of an unrelated chapter gives [calendar,
                // null].
                wc.Add(calendarRow);
            }
            if (wc.Count > 0)
            {
                // Skipped when Objects is empty, which leaves the editor's previous rows in place;
                // EditMode is set before the rows are handed over.
                calendarEditorControl.EditMode = editable;
                calendarEditorControl.WorkCalendarRows = wc;
            }

            // Called after the editor content has changed, which the visibility rule for
            // WorkCalendar_OpenCommon depends on.
            UpdateStatus();
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this.bar = new DevExpress.XtraBars.Bar();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.calendarEditorControl = new Calculation.Controls.WorkCalendars.WorkCalendarEditorControl();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            this.SuspendLayout();
            // 
            // barManager1
            // 
            this.barManager1.AllowCustomization = false;
            this.barManager1.AllowMoveBarOnToolbar = false;
            this.barManager1.AllowQuickCustomization = false;
            this.barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.bar});
            this.barManager1.Form = this;
            this.barManager1.MaxItemId = 0;
            // 
            // bar
            // 
            this.bar.BarName = "Tools";
            this.bar.DockCol = 0;
            this.bar.DockRow = 0;
            this.bar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar.Text = "Tools";
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 29);
            this.barDockControlTop.Size = new System.Drawing.Size(892, 29);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 425);
            this.barDockControlBottom.Size = new System.Drawing.Size(892, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 58);
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 367);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(892, 58);
            this.barDockControlRight.Size = new System.Drawing.Size(0, 367);
            // 
            // calendarEditorControl
            // 
            this.calendarEditorControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.calendarEditorControl.Location = new System.Drawing.Point(0, 58);
            this.calendarEditorControl.Name = "calendarEditorControl";
            this.calendarEditorControl.Size = new System.Drawing.Size(892, 367);
            this.calendarEditorControl.TabIndex = 5;
            // 
            // WorkCalendarCardView
            // 
            this.Appearance.BackColor = System.Drawing.SystemColors.Control;
            this.Appearance.Options.UseBackColor = true;
            this.Controls.Add(this.calendarEditorControl);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "WorkCalendarCardView";
            this.Size = new System.Drawing.Size(892, 425);
            this.Controls.SetChildIndex(this.barDockControlTop, 0);
            this.Controls.SetChildIndex(this.barDockControlBottom, 0);
            this.Controls.SetChildIndex(this.barDockControlRight, 0);
            this.Controls.SetChildIndex(this.barDockControlLeft, 0);
            this.Controls.SetChildIndex(this.calendarEditorControl, 0);
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
