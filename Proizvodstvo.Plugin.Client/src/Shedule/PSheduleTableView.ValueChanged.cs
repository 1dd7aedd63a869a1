/*
 * Handles edits to a schedule row in the grid. On certain property changes it may create a
 * follow-up plan row, forward a comment or a start-after date, or recompute setup time (TPz) and
 * per-piece time (TSh) from the work calendar of the row's work place. It then derives the
 * operation status, shift and completion flag. LockUpdateChart is called on entry, with a nested
 * call around the calculation and save, and each is matched by UnLockUpdateChart in a finally. Row
 * members are reached through dynamic, so they are resolved only at run time.
 */
using System;
using System.Windows.Forms;

using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.ViewInfo;
using DevExpress.XtraPrinting;

using Proizvodstvo.Plugin.Server;
using Calculation.Database;
using Calculation.Controls;
using Service;
using Calculation.Controls.FormsDesigner;
using Calculation.Controls.FormsDesigner.Controls;
using GanttChart;
using DevExpress.XtraGrid.Columns;
namespace Proizvodstvo.Plugin.Client.Shedule
{
    /// <summary>
    /// Пользовательский элемент управления для плана графика работ.
    /// </summary>
    public partial class PSheduleTableView : Calculation.Controls.IxsafenUserControl
    {
        private void grid_ValueChanged(object sender, ValueChangedEventArgs e)
        { 
            // This call is paired with the outer finally, so the early returns below still release
            // the lock.
            Form.LockUpdateChart();
            try{
                dynamic shedulle = e.Object;

                Row currentRowInGrid = e.Object as Row;

                // Rows marked ReadOnly skip every step below; only the lock and unlock happen for
                // them.
                if (!currentRowInGrid.ReadOnly)   
                 {
                     if (e.PropertyName == "ItemApplied")
                     {
                         // A next plan row is created only when ItemApplied is switched on for a
                         // completed operation (status 3) that is still short of its quantity. For
                         // example, Kolvo 10 and KolvoCreated 6 qualify, but 10 and 10 do not. The
                         // new rows are added, placed after the current row and selected.
                         if (shedulle.KolvoCreated < shedulle.Kolvo && shedulle.OperStatus == 3)
                         {
                             if (shedulle.ItemApplied)
                             {
                                 dynamic newRows = shedulle.CreateNextRowDocPlane();
                                 tableView.AddDocPlaneRow(newRows);
                                 tableView.SetObjectsAfter(new ObjectBaseList(newRows), shedulle);
                                 grid.Selected = (DBObjectList)newRows;
                             }
                         }
                     }

                     if (e.PropertyName == "CommentSchedulle")
                     {
                         // This change returns before the time and status recalculation.
                         CommentSchedulle(shedulle);
                         return;
                     }

                     if (e.PropertyName == "StartAfter")
                     {
                         // The start-after date is copied to the operation found by Oper and saved
                         // at once. Nothing happens when that operation is not found, and no
                         // recalculation follows either way.
                         dynamic oper = sd.PSchedule.FindRow(shedulle.Oper);
                         if (oper != null)
                         {
                             oper.StartAfter = (DateTime)shedulle.StartAfter;
                             oper.Save();
                         }
                         return;
                     }

                     if (e.PropertyName == "KolvoCreated")
                     {
                         // Entering a quantity on a row with no times fills both with the current
                         // time. The status checks below then mark the row completed.
                         if (shedulle.TimeStart == Service.IxsafenDateTime.MinValue)
                             shedulle.TimeStart = Service.IxsafenDateTime.CurrentTime;
                         if (shedulle.TimeEnd == Service.IxsafenDateTime.MinValue)
                             shedulle.TimeEnd = Service.IxsafenDateTime.CurrentTime;
                     }

                     // KolvoCreated and ItemApplied also reach this block after their own branches
                     // above.
                     if (e.PropertyName == "TimeStart" || e.PropertyName == "TimeEnd" || e.PropertyName == "TimePz" || e.PropertyName == "KolvoCreated" || e.PropertyName == "ItemApplied")
                     {
                         // Top-level rows (ParentObjId 0) are also passed to AddPlanes with all
                         // three flags false.
                         if ((e.Object as ObjectBase).ParentObjId == 0)
                             AddPlanes(new ObjectBaseList((DBObjectList)e.Object), false, false, false);

                         Row rab = (Row)shedulle.RabMesto;

                         // TPz is the working time from TimePz to TimeStart, or to TimeEnd when
                         // there is no start. It stays 0 when no end point exists.
                         shedulle.TPz = 0;
                         if (shedulle.TimePz != Service.IxsafenDateTime.MinValue)
                         {
                             DateTime dtPz = (DateTime)shedulle.TimePz;
                             DateTime dtPzEnd = (DateTime)shedulle.TimeStart;
                             if (dtPzEnd == Service.IxsafenDateTime.MinValue)
                             {
                                 dtPzEnd = (DateTime)shedulle.TimeEnd;
                             }
                             if (dtPzEnd != Service.IxsafenDateTime.MinValue)
                             {
                                 WorkCalendar workCalendarPz = WorkCalendar.LoadObjectWorkCalendar(rab, true);
                                 TimeSpan ts4 = workCalendarPz.GetWorkingTime(dtPz, dtPzEnd);
                                 shedulle.TPz = Service.IxsafenDateTime.GetTimeSpan(ts4);
                             }
                         }

                         // TSh is the working time from start to end divided by the produced
                         // quantity. For example, a converted time of 120 with KolvoCreated 4
                         // gives 30, and a quantity of 0 keeps the whole 120.
                         shedulle.TSh = 0;
                         if (shedulle.TimeStart != Service.IxsafenDateTime.MinValue)
                         {
                             DateTime dtStart = (DateTime)shedulle.TimeStart;
                             DateTime dtEnd = (DateTime)shedulle.TimeEnd;
                             int ts3 = (int)shedulle.KolvoCreated;
                             if (dtEnd != Service.IxsafenDateTime.MinValue)
                             {
                                 WorkCalendar workCalendar = WorkCalendar.LoadObjectWorkCalendar(rab, true);
                                 TimeSpan ts = workCalendar.GetWorkingTime(dtStart, dtEnd);
                                 double ts2 = (double)Service.IxsafenDateTime.GetTimeSpan(ts);
                                 if (ts3 > 0)
                                     shedulle.TSh = ts2 / ts3;
                                 else
                                     shedulle.TSh = ts2;
                             }
                         }

                         // A zero result, from a missing date or no working time, falls back to
                         // the planned value.
                         if (shedulle.TPz == 0)
                             shedulle.TPz = shedulle.TPzPlan;
                         if (shedulle.TSh == 0)
                             shedulle.TSh = shedulle.TShPlan;
                     }

                     // This runs for every change except comments and start-after. Any end time,
                     // or a start time alone, sets status 2. Because the next check runs
                     // afterwards, a row with both times ends at 3, and one that loses its start
                     // drops from 3 to 2.
                     if (shedulle.TimeEnd != Service.IxsafenDateTime.MinValue || (shedulle.TimeStart != Service.IxsafenDateTime.MinValue && shedulle.OperStatus != 2))
                     {
                         shedulle.OperStatus = 2;
                     }

                     if (shedulle.TimeEnd != Service.IxsafenDateTime.MinValue && shedulle.TimeStart != Service.IxsafenDateTime.MinValue && shedulle.OperStatus != 3)
                     {
                         shedulle.OperStatus = 3;
                     }

                     if (shedulle.OperStatus == 3)
                     {
                         // For a completed row, the master is set and the shift is taken from the
                         // calendar period at TimeEnd, or 3 when no period type is found.
                         shedulle.Master = CurrentMaster;

                         WorkCalendar workCalendar1 = WorkCalendar.LoadObjectWorkCalendar(shedulle.RabMesto);
                         WorkCalendarItem smen3 = workCalendar1.GetItem(shedulle.TimeEnd);
                         WorkPeriodType? TU = smen3.GetPeriodType(shedulle.TimeEnd);
                         if (TU != null)
                             shedulle.Smena = (int)TU;
                         else
                             shedulle.Smena = 3;

                         shedulle.Completed = true;
                     }
                     else
                     {
                         // Any status other than 3 clears the completion flag.
                         shedulle.Completed = false;
                     }

                     Form.LockUpdateChart();
                     try
                     {
                         SetCalculated(shedulle);

                         // Without AutoSave, the calculated values stay on the row unsaved.
                         if (AutoSave) shedulle.Save();
                     }
                     finally
                     {
                         Form.UnLockUpdateChart();
                     }
                 }

            }
             finally
            {
                Form.UnLockUpdateChart();
            }
        }
    }
}
