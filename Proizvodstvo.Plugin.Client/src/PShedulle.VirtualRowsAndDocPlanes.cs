/*
 * Keeps the schedule's virtual rows and its plan documents in step. Virtual rows are held in a
 * list and in a dictionary keyed by the Oper's ObjectId, or by the IzdPartia's ObjectId when Oper
 * is null. Adding and removing must therefore pick the same key. Plan rows are attached to day
 * plans looked up by their ParentObjId, with child-row loading locked while they are attached.
 */
using System;
using System.Collections.Generic;
using Calculation.Database;
using Calculation.Service;
using Proizvodstvo.ObjectTypes;
using PartNamespace2;

namespace Proizvodstvo.Plugin.Client
{
    public partial class PShedulle : DBW_Schedule
    {

        public ScheduleVirtualRow AddVirtualRow(Row row)
        {
            operRowsVirtual.Add(row);
            // The key choice here must match RemoveVirtualRow: the Oper's ObjectId when Oper is
            // set, otherwise the IzdPartia's.
            if (((dynamic)row).Oper != null)
            {
                operRowsVirtualDict[((dynamic)row).Oper.ObjectId] = row;
            }
            else
            {
                operRowsVirtualDict[((dynamic)row).IzdPartia.ObjectId] = row;
            }

            // The row stays stored even when it is not a ScheduleVirtualRow; in that case the
            // caller gets null.
            return row as ScheduleVirtualRow;
        }

        private Row RemoveVirtualRow(Row partia, Row oper)
        {
            Row result = null;

            // A non-null oper takes precedence over partia, both for the lookup and for the
            // dictionary key. When nothing is found, neither collection changes and null is
            // returned.
            if (oper != null)
            {
                result = FindVirtualRowByOper(oper);
            }
            else
            {
                result = FindVirtualRowByPartia(partia);
            }

            if (result != null)
            {
                operRowsVirtual.Remove(result);
                if (oper != null)
                {
                    operRowsVirtualDict.Remove(oper.ObjectId);
                }
                else
                {
                    operRowsVirtualDict.Remove(partia.ObjectId);
                }
            }

            return result;
        }

        public Row FindDocDayPlaneRow(Guid objectId)
        {
            return DocPlaneRows.FindByObjectId(objectId) as Row;
        }

        public Row FindDocDayPlane(int id)
        {
            return DocPlanes.FindById(id) as Row;
        }

        public Row AddDocPlane(Row plane)
        {
            Row newPlaneRow = ContentObjectRow.AddAllRows(plane, false, true) as Row;
            DocPlanes.Add(newPlaneRow);

            Link newlink = ContentObjectRow.BaseRow.AddLink(newPlaneRow);
            newlink.SetFlag(LinkFlags.NotDeleted);

            return newPlaneRow;
        }

        public void AddDocPlaneRow(Row row, Boolean checkExisting = true, Boolean refresh = true)
        {
            // Logs a trace for new rows that lack IncludeOk; this does not change what happens
            // next.
            if (!row.FlagExist(ObjectFlags.IncludeOk) && row.IsNew)
            {
                LogManager.Add("====================================================");
                LogManager.Add("AddDocPlaneRow " + ((dynamic)row).GetFullCaption());
                LogManager.Add(Environment.StackTrace);
            }

            // A row whose ParentObjId matches no entry in DocPlanes is ignored entirely.
            Row day = FindDocDayPlane(row.ParentObjId);
            if (day != null)
            {
                row.Document = base.Row;
                // With checkExisting false, the row is added here and to the day's children even
                // if it is already present.
                if (!checkExisting || !DocPlaneRows.Contains(row))
                    DocPlaneRows.Add(row);

                ContentObjectRow.DBCache.ContentObjectRow.LockLoadChildRows = true;

                Row docRow = ContentObjectRow.DBCache.FindRowByObjectId(row.ObjectId) as Row;
                // Only rows not yet in the cache are subscribed to r_Changed.
                if (docRow == null)
                {
                    row.Changed += r_Changed;
                }

                if (!checkExisting || !day.ChildRows.Contains(row))
                    day.AddChildRow(row);

                ContentObjectRow.DBCache.ContentObjectRow.LockLoadChildRows = false;
            }
        }
    }
}
