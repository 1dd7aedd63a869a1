/*
 * Forwards calculation, sort-index and start-time updates for a scheduling table to the underlying
 * table view through dynamic calls. It also adjusts an operation's existing time entries when new
 * ones are inserted. Scheduler data comes from the owning form. UpdateStructure walks a batch of
 * database actions. For each inserted OperTime linked to an operation, it subtracts the inserted
 * quantity from that operation's non-calculated OperTime links in list order, removing links that
 * are fully used up.
 */
using Calculation;
using Calculation.Controls;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Database;
using Calculation.Database.Service;
using Proizvodstvo.ObjectTypes;
using Service;
using System;
using System.ComponentModel;
using System.Linq;

namespace Proizvodstvo.Plugin.Client.Shedule
{
    public partial class PSheduleTableView : IxsafenUserControl
    {
        /// <summary>
        /// Read-only shortcut to the owning form's scheduler data, hidden from the designer and
        /// property grid so it is not serialized.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        private ShedulerData sd
        {
            get
            {
                return Form.sd;
            }
        }

        /// <summary>
        /// Marks the row as calculated in the table view, then refreshes indexes for its workplace
        /// within its parent row; both calls bind at runtime, so a missing member fails only when
        /// called.
        /// </summary>
        private void SetCalculated(Row docPlaneRow)
        {
            ((dynamic)tableView).SetCalculated(docPlaneRow);
            ((dynamic)tableView).UpdateIndexes(((dynamic)docPlaneRow).RabMesto, docPlaneRow.ParentObject as Row);
        }

        /// <summary>
        /// Обновляет SortIndex для всех строк обслуживаемых каждым рабочим местом
        /// </summary>
        private void UpdateSortIndexes(ObjectBaseList rows)
        {
            // Grouping by workplace refreshes each workplace once, however many of its rows are in
            // the list.
            foreach (var groupRow in rows.GroupBy(x => ((dynamic)x).RabMesto))
                UpdateSortIndexes(groupRow.Key);
        }

        /// <summary>
        /// Обновляет SortIndex для всех строк обслуживаемых рабочим местом
        /// </summary>
        private void UpdateSortIndexes(Row rabMesto)
        {
            ((dynamic)tableView).UpdateSortIndexes(rabMesto);
        }

        private void UpdateRowsTimeStart1(Row rabMesto)
        {
            ((dynamic)tableView).UpdateRowsTimeStart1(rabMesto, null);
        }

        internal bool UpdateStructure(DBObjectActionObjectList objects)
        {
            foreach (DBObjectActionObject obj in objects)
            {
                if (obj.Action == DBObjectAction.Insert)
                {
                    var ot = obj.Object as OperTime;
                    // Only inserted OperTime records with a non-empty Oper link are processed;
                    // other actions and object types are ignored.
                    if (ot != null && ot.GetLinkValue("Oper") != Guid.Empty)
                    {
                        var oper = sd.DBCache.ContentObjectRow.FindRowByObjectId(ot.GetLinkValue("Oper")) as Row;
                        // If the operation is not found in the cache, the record is skipped.
                        if (oper != null)
                        {
                            var olt = oper.OwnLinks.FindChapterLinks("OperTime").ToObjectsList();
                            // kolvo holds the part of the inserted quantity not yet taken off
                            // existing entries.
                            int kolvo = ot.Kolvo;
                            foreach (dynamic key in olt)
                            {
                                // Calculated entries are never reduced or removed.
                                if (!key.Calculated)
                                {
                                    if (kolvo == 0)
                                        break;
                                    // Example: inserting 5 against entries of 3 and 4 removes the
                                    // first, leaving 2, then reduces the second to 2.
                                    if (key.Kolvo <= kolvo)
                                    {
                                        kolvo -= key.Kolvo;
                                        key.Kolvo = 0;
                                        oper.RemoveLink(key);
                                    }
                                    else
                                    {
                                        key.Kolvo -= kolvo;
                                        kolvo = 0;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The result is always true, whatever the batch contains.
            return true;
        }
    }
}
