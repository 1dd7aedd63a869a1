/*
 * Recalculates start times of plan rows when the recalculation flag is set, while database
 * messages are locked. Rows are handled in groups by parent object. In each group, the row with
 * the highest OrderIndex may be closed if its shift has already ended, and a follow-up row may be
 * created. The group's rows then go to the "P.TableShedulleView" script and are committed. Every
 * plan is then prepared and committed, and cached objects are reloaded before the lock is
 * released.
 */
using System;
using System.Linq;
using PartNamespace2;

namespace Proizvodstvo.Plugin.Client
{
    public partial class PShedulle : DBW_Schedule
    {
        public void UpdateRowsTimeStart()
        {
            // When the flag is off, the method returns before locking, so no reload or unlock
            // happens.
            if (!SO.RecalculateCalculated)
            {
                return;
            }
            // The finally block pairs this lock with Unlock and reloads objects even if a later
            // step throws.
            Calculation.Database.Service.DBMessagesService.Lock(false);
            try
            {
                var script = Calculation.Database.Service.ScriptManager.Instance.GetScriptByName("P.TableShedulleView", true);
                // Rows within each group are ordered by SortIndex, so the orders list keeps that
                // order for the script.
                foreach (var rows in DocPlaneRows.Cast<dynamic>().GroupBy(x => x.ParentObject).Select(x => new { ParentObject = x.Key, Rows = x.OrderBy(y => y.SortIndex) }))
                {
                    var rs = rows.Rows.ToList();
                    var orders = new Calculation.Database.ObjectBaseList();
                    foreach (Calculation.Database.Row r in rs)
                    {
                        if (!r.FlagExist(Calculation.Database.ObjectFlags.IsDeleted))
                        {
                            orders.Add(r);
                        }
                    }
                    // The chosen row is the non-deleted row with the highest OrderIndex. A deleted
                    // row is used only when every row in the group is deleted.
                    dynamic firstRowInCalc = rs.Where(y => !y.FlagExist(Calculation.Database.ObjectFlags.IsDeleted)).MaxBy(y => y.OrderIndex);
                    dynamic firstRow = rs.Where(y => y.FlagExist(Calculation.Database.ObjectFlags.IsDeleted)).MaxBy(y => y.OrderIndex);
                    if (firstRowInCalc != null)
                    {
                        firstRow = firstRowInCalc;
                    }
                    if (firstRow != null)
                    {
                        if (!firstRow.Completed && firstRow.OperStatus == 2)
                        {
                            DateTime timeStart = firstRow.TimeStart;
                            // A TimeStart equal to MinValue counts as unset, so TimePz gives the
                            // calendar date instead.
                            if (timeStart == Service.IxsafenDateTime.MinValue)
                            {
                                timeStart = firstRow.TimePz;
                            }
                            Proizvodstvo.Enums.Enum_Smena smena = (Proizvodstvo.Enums.Enum_Smena)firstRow.Smena;
                            // Rows on the Всегда shift skip the calendar check and are never
                            // auto-closed here.
                            if (smena != Proizvodstvo.Enums.Enum_Smena.Всегда)
                            {
                                Calculation.Database.WorkCalendarItem itemCal = (SD.GetRabMesto(firstRow.RabMesto) as PRabMesto).RabCalendar.GetItemByDate(timeStart.Date);
                                var endTime = itemCal.GetPeriodEnd((Calculation.Database.WorkPeriodType)smena);
                                // If the shift already ended, the row closes at the shift end with
                                // zero quantity created.
                                if (endTime < Service.IxsafenDateTime.CurrentTime)
                                {
                                    firstRow.OperStatus = 3;
                                    firstRow.KolvoCreated = 0;
                                    firstRow.TimeEnd = endTime;
                                    firstRow.Completed = true;
                                }
                            }
                        }
                        // For example, with Kolvo 5, a row just closed above has KolvoCreated 0,
                        // and 0 < 5, so a next row is created.
                        if (firstRow.KolvoCreated < firstRow.Kolvo && firstRow.OperStatus == 3)
                        {
                            dynamic fnRow = firstRow.CreateNextRowDocPlane();
                            AddDocPlaneRow(fnRow);
                            // SortIndex 1 and insertion at index 0 put the new row ahead of the
                            // group's rows for the script.
                            fnRow.SortIndex = 1;
                            orders.Insert(0, fnRow);
                        }
                    }
                    ((dynamic)script).UpdateRowsTimeStart(SD, orders, SO.StartDate);
                    // Each row is committed to its own parent after the script has updated it.
                    foreach (Calculation.Database.Row r in orders)
                    {
                        r.ParentObject.CommitRow(r, null, false);
                    }
                }
                // This pass covers every plan, not only those with grouped rows. BeforeSave runs
                // only on plans that are not completed.
                foreach (dynamic row in DocPlanes)
                {
                    if (!row.Completed)
                    {
                        row.BeforeSave();
                    }
                    foreach (Calculation.Database.Row r in row.ChildRows)
                    {
                        row.CommitRow(r, null, false);
                    }
                }
            }
            finally
            {
                SD.ReloadObjects(new Calculation.Database.Service.AfterDBObjectActionEventArgs(Calculation.Database.Service.DBMessagesService.CachedObjects));
                Calculation.Database.Service.DBMessagesService.Unlock();
            }
        }
    }
}
