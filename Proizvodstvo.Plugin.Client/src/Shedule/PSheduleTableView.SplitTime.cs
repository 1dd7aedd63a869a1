/*
 * Spreads the working time of a run of selected schedule rows on one workplace across those rows
 * in proportion to each row's planned labour. The span runs from the first row's setup time (or
 * its start) to the last row's end. The workplace calendar gives the working time inside that
 * span, and a scale factor is taken against the summed planned norms. Rows are then laid out back
 * to back in sort order through the calendar, and the grid is refreshed.
 */
using System;
using System.Collections.Generic;
using Calculation.Database;
using Calculation.Controls;
using Calculation.Service;
using System.Windows.Forms;
using Service;
using System.Linq;

#region Calculation.Database.Agregate Ñ Calculation.Database
using Row = Calculation.Database.Row;
#endregion

namespace Proizvodstvo.Plugin.Client.Shedule
{
    public partial class PSheduleTableView : IxsafenUserControl
    {
        private void SplitTime()
        {
            dynamic selectedRow = grid.Selected.First as Row;

            // Only selected rows on the same workplace as the first selected row take part,
            // ordered by SortIndex so their times follow in sequence.
            List<DBObject> rows = grid.Selected
                .Where(x => ((dynamic)x).RabMesto == selectedRow.RabMesto)
                .OrderBy(x => ((dynamic)x).SortIndex)
                .ToList();

            ObjectBaseList items = new ObjectBaseList();
            items.AddRange(rows);

            if (items.Count == 0)
                return;

            dynamic firstRow = items.First as Row;
            dynamic lastRow = items.Last as Row;

            DateTime timeStart = firstRow.TimeStart;
            // A set setup time comes before TimeStart, so the span begins there.
            if (firstRow.TimePz != IxsafenDateTime.MinValue)
                timeStart = firstRow.TimePz;
            if (timeStart == IxsafenDateTime.MinValue)
                throw new NotifyException("У первой записи не указано время начала работы");
            DateTime timeEnd = lastRow.TimeEnd;
            if (timeEnd == IxsafenDateTime.MinValue)
                throw new NotifyException("У последней записи не указано время конца работы");

            // Kept so the last row ends exactly at the original end, absorbing any drift from the
            // scaled steps.
            DateTime newTimeEnd = timeEnd;

            Row rabMestoRow = ((dynamic)items[0]).RabMesto;
            PRabMesto rabMesto = sd.RabMesta[rabMestoRow.ObjectId];

            TimeSpan workingTime = rabMesto.RabCalendar.GetWorkingTime(timeStart, timeEnd);

            // With no working time in the span, the rows are left unchanged.
            if (workingTime.TotalSeconds != 0)
            {
                TimeSpan totalNorma = TimeSpan.Zero;
                // Çàïîëíÿåì òðóäîåìêîñòè
                foreach (dynamic row in rows)
                {
                    // The setup norm counts only for rows that have a setup time, just as the
                    // second loop only schedules setup for them.
                    if (row.TimePz != IxsafenDateTime.MinValue)
                        totalNorma += IxsafenDateTime.GetTimeSpan(row.TPzPlan);
                    totalNorma += IxsafenDateTime.GetTimeSpan(row.TShPlan * row.KolvoCreated);
                }

                if (totalNorma.TotalSeconds == 0)
                    return;

                // Example: 8 working hours over 4 hours of norms gives koe 2, so every planned
                // duration is doubled.
                double koe = workingTime.TotalSeconds / totalNorma.TotalSeconds;

                foreach (dynamic row in rows)
                {
                    if (row.TimePz != IxsafenDateTime.MinValue)
                    {
                        // This overload takes a start and a duration and returns the end reached
                        // in working time; the setup slice ends where the row's own start begins.
                        timeEnd = rabMesto.RabCalendar.GetWorkingTime(timeStart, IxsafenDateTime.GetTimeSpan(row.TPzPlan * koe));
                        row.TimePz = timeStart;
                        row.TimeStart = timeEnd;
                        timeStart = timeEnd;
                    }

                    timeEnd = rabMesto.RabCalendar.GetWorkingTime(timeStart, IxsafenDateTime.GetTimeSpan(row.TShPlan * row.KolvoCreated * koe));
                    row.TimeStart = timeStart;
                    row.TimeEnd = timeEnd;
                    timeStart = timeEnd;
                }

                lastRow.TimeEnd = newTimeEnd;

                grid.Refresh();
            }
        }
    }
}
