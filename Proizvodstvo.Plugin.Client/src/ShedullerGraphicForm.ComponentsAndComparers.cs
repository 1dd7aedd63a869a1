/*
 * Supplies part of a tool window built around a Gantt chart: the reports it offers, its teardown,
 * and small nested types for sorting and pairing data. Reports are offered only in DocPlanes mode,
 * where the table view supplies them. Teardown detaches handlers from the timers, the Gantt view,
 * the grid and the database change service before the base class disposes. This stops those event
 * sources from calling into a disposed window. The comparers order operation times and work places
 * grouped by their parent units.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Calculation.Controls;
using Calculation.Controls.Interfaces;
using Calculation.Forms;
using Calculation.Database;
using Calculation.Database.Interfaces;
using Calculation.Database.Service;
using GanttChart;
using System.ComponentModel;
using System.Collections;
using Proizvodstvo.Plugin.Client.Shedule;


namespace Proizvodstvo.Plugin.Client
{

    public partial class ShedullerGraphicForm : IxsafenToolWindow, ICustomCreateReports,ICustomCreateDocuments
    {
        
        public List<ICustomCreateReport> GetReports()
        {
            List<ICustomCreateReport> list = new List<ICustomCreateReport>();
            // In any other mode the caller gets an empty list, never null.
            if (this.Mode == Mode.DocPlanes)
            {
                list.AddRange(pTableView.GetReports());
            }
            return list;
        }

        /// <summary>
        /// Runs on both the disposing and the finalizer path. Disposing this form also disposes the
        /// Gantt control and sets it to null, so a second Dispose call skips the Gantt chart view.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (sd != null)
            {
                this.sd.Dispose();
            }
            // Clearing sd after disposing it means a second Dispose call skips it instead of
            // disposing it twice.
            this.sd = null;
            if (updateStructureList != null) this.updateStructureList.Clear();
            this.updateStructureList = null;
            // Removing a newly built delegate works because delegates compare equal by target and
            // method; the null check covers the case where no EventsForm instance exists.
            if (EventsForm.Instance != null) EventsForm.Instance.MouseDoubleClick -= new MouseEventHandler(Instance_MouseDoubleClick);

            // t and timer are used without null checks, so both must exist whenever Dispose runs;
            // t is disposed here, while timer only loses its handler.
            t.Tick -= new EventHandler(t_Tick);
            t.Dispose();
            timer.Tick -= new EventHandler(timer_Tick);

            if (ganttChartControl != null)
            {
                // The mouse handlers are removed from the inner view before the control is
                // disposed, while that view is still reachable.
                ganttChartControl.GanttChartView.MouseDoubleClick -= new MouseEventHandler(this.ganttChartControl_MouseDoubleClick);
                ganttChartControl.GanttChartView.MouseMove -= new MouseEventHandler(this.ganttChartControl_MouseMove);

                ganttChartControl.Dispose();
                ganttChartControl = null;
            }
            if (grid != null)
            {
                grid.Grid.GetCustomCard -= new DBObjectEventHandler(Grid_GetCustomCard);
                grid.Grid.Grid.GetAllRowTagEvent -= new CellTagEventHandler(Grid_GetAllRowTagEvent);
            }
            // AfterObjectChanges is reached through the type name, so the service would keep this
            // form reachable and keep calling its handler if it were not detached.
            DBMessagesService.AfterObjectChanges -= new AfterDBObjectActionEventHandler(DBMessagesService_AfterObjectChanges);
            
            base.Dispose(disposing);
            
        }
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ganttChartControl = new GanttChart.GanttChartControl();
            this.SuspendLayout();
            // ganttChartControl
            this.ganttChartControl.CurrentTime = new System.DateTime(((long)(0)));
            this.ganttChartControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ganttChartControl.ElementAtCursor = null;
            this.ganttChartControl.EnableChangeItemHeader = true;
            this.ganttChartControl.End = new System.DateTime(2010, 12, 10, 0, 0, 0, 0);
            this.ganttChartControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.ganttChartControl.HeaderOnLine = null;
            this.ganttChartControl.HeaderWidth = 400;
            this.ganttChartControl.Location = new System.Drawing.Point(0, 0);
            this.ganttChartControl.Name = "ganttChartControl";
            this.ganttChartControl.Size = new System.Drawing.Size(689, 405);
            this.ganttChartControl.Start = new System.DateTime(2010, 12, 9, 0, 0, 0, 0);
            this.ganttChartControl.TabIndex = 1;
            this.ganttChartControl.TimeLinePoint = new System.DateTime(((long)(0)));
            this.ganttChartControl.XScale = 4;
            this.ganttChartControl.YScale = 1;
            this.ganttChartControl.SelectionChanged += new System.EventHandler(this.ganttChartControl_SelectionChanged);
            this.ganttChartControl.ItemChanged += new GanttChart.ItemChangedEventHandler(this.ganttChartControl_ItemChanged);

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ganttChartControl);
            this.Name = "ShedullerGraphicForm";
            this.Size = new System.Drawing.Size(689, 405);
            this.TabText = "Производственный график";
            this.Controls.SetChildIndex(this.ganttChartControl, 0);
            this.ResumeLayout(false);

        }
        #endregion


        private void ganttChartControl_SelectionChanged(object sender, EventArgs e)
        {
            // Refreshes the main window's status so it reflects the new Gantt selection.
            ServiceManager.Instance.MainForm.UpdateStatus();
        }



        /// <summary>
        /// Pairs any tag object with a flag that marks it as the main selected item.
        /// </summary>
        private class SelectionTag
        {
            object tag;
            public object Tag { get { return this.tag; } set { this.tag = value; } }
            bool mainSelected;
            public bool MainSelected { get { return mainSelected; } set { this.mainSelected = value; } }
        }

        private class POperTimesComparer : IComparer<POperTime>
        {
            #region IComparer<POperTime> Members

            int IComparer<POperTime>.Compare(POperTime x, POperTime y)
            {
                // Sorts by end time first, then by start time; for example, 9:00–11:00 comes
                // before 8:00–12:00 because 11:00 is earlier than 12:00.
                int res = x.TimeEnd.CompareTo(y.TimeEnd);
                if (res == 0)
                    res = x.TimeStart.CompareTo(y.TimeStart);
                return res;
                                 
            }

            #endregion
        }

        private class HeadersNotZakazComparer : IComparer<PRabMesto>
        {
            #region IComparer<PRabMesto> Members

            /// <summary>
            /// Sorts by the Podrazd of the Uchastok, then by the Uchastok, then by Name. At each
            /// level a missing value sorts first.
            /// </summary>
            int IComparer<PRabMesto>.Compare(PRabMesto x, PRabMesto y)
            {
                Row xP = x.Uchastok; Row xU = null;
                if (xP != null)
                    xU = ((dynamic)xP).Podrazd;
                Row yP = y.Uchastok; Row yU = null;
                if (yP != null)
                    yU = ((dynamic)yP).Podrazd;
                int res = 0;
                // This is a reference comparison: identical rows, or two nulls, move on to the
                // next level, and distinct rows with equal captions also fall through.
                if (xU != yU)
                {
                    if (xU == null)
                        return -1;
                    if (yU == null)
                        return 1;
                    res = xU.Caption.CompareTo(yU.Caption);
                    if (res != 0)
                        return res;
                }


                if (xP != yP)
                {
                    if (xP == null)
                        return -1;
                    if (yP == null)
                        return 1;
                    res = xP.Caption.CompareTo(yP.Caption);
                    if (res != 0)
                        return res;
                }

                return x.Name.CompareTo(y.Name);
            }

            #endregion
        }


        /// <summary>
        /// Holds a Header and the Link paired with it, with no logic of its own.
        /// </summary>
        private class IzdClass
        {
            private Header h;

            public Header Header
            {
                get { return h; }
                set { h = value; }
            }
            private Link lnk;

            public Link Link
            {
                get { return lnk; }
                set { lnk = value; }
            }


            public IzdClass(Header h, Link lnk)
            {
                this.Header = h;
                this.Link = lnk;
            }
        }

       
    }
}
