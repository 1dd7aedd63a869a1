/*
 * Provides two row predicates for the schedule table: one keeps objects whose start and end fall
 * within the period set on tableView's current row, the other keeps objects whose Kolvo is below
 * KolvoInPartia. Members are read through dynamic, so they bind at runtime.
 */
using System;
using System.Windows.Forms;
using Calculation;
using Service;
using Calculation.Database;
using Calculation.Controls;

namespace Proizvodstvo.Plugin.Client.Shedule
{
    public partial class PSheduleTableView : IxsafenUserControl
    {
        private bool FilterSelectedDates(ObjectBase obj)
        {
            dynamic q = obj;
            DateTime TimeStart = q.GetTimeStart();
            DateTime TimeEnd = q.GetTimeEnd();
            // If either bound of the row's period is unset (MinValue), no date filtering applies
            // and every object passes.
            if (tableView.Row.TimeStart != IxsafenDateTime.MinValue && tableView.Row.TimeEnd != IxsafenDateTime.MinValue)
            {
                // Objects with an unset start or end are rejected, and both bounds are inclusive.
                if (TimeStart != IxsafenDateTime.MinValue && TimeStart >= tableView.Row.TimeStart && TimeEnd != IxsafenDateTime.MinValue && TimeEnd <= tableView.Row.TimeEnd)
                    return true;
                else
                    return false;
            }
            else
                return true;
        }

        private bool FilterKolvoLessPartia(ObjectBase obj)
        {
            dynamic q = obj;
            return q.Kolvo < q.KolvoInPartia;
        }
    }
}
