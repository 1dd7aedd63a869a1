/*
 * Orders day-plan rows for the schedule table, for use as a comparison callback returning
 * negative, zero or positive. Rows are grouped by RabMesto first. Within one RabMesto, operation
 * status decides the order, then SortIndex. Ties are broken by the parent day-plan document, or by
 * position within it when both rows share that document.
 */
using Calculation.Controls;
using Calculation.Database;
using Calculation.Service;
using Proizvodstvo.ObjectTypes;
using System.Collections;

namespace Proizvodstvo.Plugin.Client.Shedule
{
    public partial class PSheduleTableView:IxsafenUserControl
    {
        /// <summary>
        /// Statuses 2 and 3 form one opened group that sorts ahead of every other status. Status 4
        /// goes to the front of the remaining rows and status 0 to the back.
        /// </summary>
        const int STAND_OPENED = 2;
        const int STAND_CLOSED = 3;
        const int STAND_REPAIRED = 4;
        const int OPER_SUSPENDED = 0;

        public int CompareDocDayPlaneRows(DBObject x, DBObject y)
        {
            DocDayPlane_Row x1 = x as DocDayPlane_Row, y1 = y as DocDayPlane_Row;
            // A deleted parent plan is treated the same as a missing one, so on a SortIndex tie
            // its rows fall after rows of live plans.
            DocDayPlane doc = (x as Row).ParentObject as DocDayPlane;
            if (doc == null)
            {
                LogManager.Add("====================================================");
                LogManager.Add("Plane == null " + ((dynamic)x1).GetFullCaption());
                
            }
            else
            {
                if (doc.FlagExist(ObjectFlags.Deleted))
                    doc = null;
            }
            DocDayPlane doc1 = (y as Row).ParentObject as DocDayPlane;
            if (doc1 == null)
            {
                LogManager.Add("====================================================");
                LogManager.Add("Plane == null " + ((dynamic)y1).GetFullCaption());
              
            }
            else
            {
                if (doc1.FlagExist(ObjectFlags.Deleted))
                    doc1 = null;
            }
            int icomp = 0;
            if (x1.RabMesto == y1.RabMesto)
            {
                bool isOpened2 = x1.OperStatus == STAND_OPENED || x1.OperStatus == STAND_CLOSED;
                bool isOpened3 = y1.OperStatus == STAND_OPENED || y1.OperStatus == STAND_CLOSED;
                // For example, x with status 3 and y with status 4 gives true and false, so x
                // sorts first with -1. If both are opened, only TimeStartSort counts.
                if (isOpened2 == isOpened3)
                {
                    if (isOpened2)
                    {
                        icomp = x1.TimeStartSort.CompareTo(y1.TimeStartSort);
                        return icomp;
                    }
                }
                else
                {
                    if (isOpened2)
                        return -1;
                    if (isOpened3)
                        return 1;
                }
                // Two different statuses where neither is 4 nor 0 make no decision here, and the
                // order falls through to SortIndex.
                icomp = x1.OperStatus.CompareTo(y1.OperStatus);
                if (icomp != 0)
                {
                    if (x1.OperStatus == STAND_REPAIRED)
                        return -1;
                    if (y1.OperStatus == STAND_REPAIRED)
                        return 1;
                    if (x1.OperStatus == OPER_SUSPENDED)
                        return 1;
                    if (y1.OperStatus == OPER_SUSPENDED)
                        return -1;
                }
                icomp = x1.SortIndex.CompareTo(y1.SortIndex);
                if (icomp == 0)
                {

                    if (doc == doc1)
                    {
                        icomp = x1.OperStatus.CompareTo(y1.OperStatus);
                        if (icomp != 0)
                        {
                            if (x1.OperStatus == OPER_SUSPENDED)
                                return 1;
                            if (y1.OperStatus == OPER_SUSPENDED)
                                return -1;
                        }
                        // Within one plan, position in the plan comes first, then start time, then
                        // ObjectId. This gives equal rows a fixed order.
                        icomp = x1.ItemIndex.CompareTo(y1.ItemIndex);
                        if (icomp == 0)
                        {
                            icomp = x1.TimeStartSort.CompareTo(y1.TimeStartSort);
                        }
                        if (icomp == 0)
                            icomp = x1.ObjectId.CompareTo(y1.ObjectId);
                    }
                    else
                    {
                        // Rows without a live plan go after rows that have one.
                        if (doc == null)
                            return 1;
                        if (doc1 == null)
                            return -1;

                        // Rows from different plans follow plan creation date, then shift, then
                        // plan id.
                        icomp = doc.CreationDate.CompareTo(doc1.CreationDate);
                        if (icomp == 0)
                            icomp = doc.Smena.CompareTo(doc1.Smena);
                        if (icomp == 0)
                            icomp = doc.ObjectId.CompareTo(doc1.ObjectId);
                    }
                }
            }
            else
            {
                // Different work places are ordered by the default comparer of the RabMesto values
                // alone, ignoring status and index.
                icomp = Comparer.Default.Compare(x1.RabMesto, y1.RabMesto);
            }
            return icomp;
        }
    }
}
