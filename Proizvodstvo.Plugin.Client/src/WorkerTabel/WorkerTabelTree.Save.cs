/*
 * Writes the edits held in the tabelRows cache back through Objects.TabelRow and the per-RabMesto
 * work calendars. Save gathers every Row from the nested date dictionaries into one list, then
 * handles each one: child rows flagged Deleted are deleted, a deleted row removes all tabel
 * workers for its RabMesto and Date, and a changed row pushes each of its three shift workers and
 * then its shift flags, Holiday and Celebration into the calendar item for that date. The wait
 * form stays up for the whole pass.
 */
using System;
using System.Collections.Generic;
using Calculation.Controls;
using Calculation.BaseControls;
using Calculation.Database;

namespace Proizvodstvo.Plugin.Client.WorkerTabel
{
    public partial class WorkerTabelTree : ObjectLinkTree
    {               
        public void Save()
        {
            // Shown before the try so that the finally block always pairs it with HideWaitForm.
            Wait.ShowWaitForm();
            try { 
                // Flattening first lets the loop below work on one list, however the rows are
                // grouped by date.
                ObjectBaseList rows = new ObjectBaseList();
                foreach (Dictionary<DateTime, Row> x in this.tabelRows.Values)
                {
                    foreach (Row r in x.Values)
                    {
                        rows.Add(r);
                    }
                }
                // The walk runs from last to first but only reads by index, so nothing is removed
                // from rows during it.
                for (int i = rows.Count - 1; i >= 0; i--)
                {
                    // dynamic gives access to Rows, RabMesto, Date and the shift properties
                    // without a compile-time type.
                    dynamic r = rows[i];
                    // Nested rows flagged Deleted are deleted even when the parent row is
                    // unchanged or itself deleted.
                    foreach (DBObject dr in (ObjectBaseList)r.Rows)
                    {
                        if (dr.Deleted)
                            dr.Delete();
                    }

                    if (r.Deleted)
                    {
                        // A deleted row drops every worker entry stored for its RabMesto on that
                        // Date, and the continue skips the shift and calendar updates.
                        foreach (Row cr in (ObjectBaseList)((dynamic)Objects.TabelRow).GetTabelWorkers(r.RabMesto, r.Date))
                        {
                            cr.Delete();
                        }
                        continue;
                    }

                    if (r.IsChanged)
                    {
                        // Shift 1 is written when a worker was picked with no stored row yet, or
                        // when the picked worker differs from the stored one; the last argument 0
                        // selects this shift, and 1 and 2 select the next two.
                        if ((r.Smena1Row == null && r.Smena1Worker != null) || (r.Smena1Row != null && r.Smena1Worker != r.Smena1Row.Worker))
                        {
                            if (r.Smena1Worker != null)
                                ((dynamic)Objects.TabelRow).SetToTabel(r.RabMesto, r.Smena1Worker, r.Date, 0);
                            else
                                ((dynamic)Objects.TabelRow).RemoveFromTabel(r.RabMesto, r.Smena1Worker, r.Date, 0);
                        }
                        if ((r.Smena2Row == null && r.Smena2Worker != null) || (r.Smena2Row != null && r.Smena2Worker != r.Smena2Row.Worker))
                        {
                            if (r.Smena2Worker != null)
                                ((dynamic)Objects.TabelRow).SetToTabel(r.RabMesto, r.Smena2Worker, r.Date, 1);
                            else
                                ((dynamic)Objects.TabelRow).RemoveFromTabel(r.RabMesto, r.Smena2Worker, r.Date, 1);
                        }
                        if ((r.Smena3Row == null && r.Smena3Worker != null) || (r.Smena3Row != null && r.Smena3Worker != r.Smena3Row.Worker))
                        {
                            if (r.Smena3Worker != null)
                                ((dynamic)Objects.TabelRow).SetToTabel(r.RabMesto, r.Smena3Worker, r.Date, 2);
                            else
                                ((dynamic)Objects.TabelRow).RemoveFromTabel(r.RabMesto, r.Smena3Worker, r.Date, 2);
                        }

                        // Cleared before the calendar step, so an exception from the calendar
                        // still leaves the row marked unchanged.
                        r.IsChanged = false;

                        Row rab = r.RabMesto;
                        DateTime date = r.Date;
                        WorkCalendar calendar = null;
                        // calendars must already hold an entry for this RabMesto.
                        calendar = calendars[rab];
                        WorkCalendarItem calendarItem = calendar.GetItemByDate(date);

                        // Each of the five checks below sets changed only when the item differs,
                        // so an item that already matches the row is not saved again; Smena1Work
                        // maps to the Work period, Smena2Work to Rest and Smena3Work to Tonus.
                        bool changed = false;
                        if (calendarItem.UsePeriod(WorkPeriodType.Work) != r.Smena1Work)
                        {
                            changed = true;
                            calendarItem.SetUsePeriod(r.Smena1Work, WorkPeriodType.Work);
                        }
                        if (calendarItem.UsePeriod(WorkPeriodType.Rest) != r.Smena2Work)
                        {
                            changed = true;
                            calendarItem.SetUsePeriod(r.Smena2Work, WorkPeriodType.Rest);
                        }
                        if (calendarItem.UsePeriod(WorkPeriodType.Tonus) != r.Smena3Work)
                        {
                            changed = true;
                            calendarItem.SetUsePeriod(r.Smena3Work, WorkPeriodType.Tonus);
                        }
                        if (calendarItem.Holiday != r.Holiday)
                        {
                            changed = true;
                            calendarItem.Holiday = (bool)r.Holiday;
                        }
                        if (calendarItem.Celebration != r.Celebration)
                        {
                            changed = true;
                            calendarItem.Celebration = (bool)r.Celebration;
                        }

                        // The item is stored back into the calendar for its date before SaveItem
                        // persists it.
                        if (changed)
                        {
                            calendar.SetDate(date, calendarItem);
                            calendar.SaveItem(calendarItem, null);
                        }
                    }
                }
            }
            finally
            {
                // Runs whether the loop finishes or throws.
                Wait.HideWaitForm();
            }
        }
    }
}
