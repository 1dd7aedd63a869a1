/*
 * Rebuilds the scheduler form's grid table from the data in sd and keeps the user's expanded
 * groups and selected rows across the rebuild. It first records the handles of expanded group rows
 * and the ObjectIds of the selected rows' OperTime objects. It then wraps every displayable
 * OperTime from the PZakaz hierarchy, plus each RabMesta entry's OwnOperTimes, in a table item and
 * assigns the list as the grid's row source. Finally it re-expands the groups and restores the
 * selection, all inside a wait form and a grid update/selection bracket.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Calculation.Controls;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Controls.Interfaces;
using Calculation.Controls.FormsDesigner;
using Calculation.Database;
using Calculation.Database.Interfaces;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using Calculation.BaseControls;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraBars;

namespace Proizvodstvo.Plugin.Client
{
    public partial class ShedullerGraphicForm : IxsafenToolWindow, ICustomCreateReports, ICustomCreateDocuments
    {
        private void UpdateTableMode(bool calculate, bool structure, List<DBWrapper> objects)
        {
            // Nothing is rebuilt or refreshed unless a structural update is requested.
            if (!structure)
                return;
            // The wait form is hidden in the finally block, so it closes even if the rebuild
            // throws.
            Wait.ShowWaitForm();
            try
            {
                grid.Grid.Grid.BeginUpdate();
                grid.Grid.Grid.ColumnView.BeginSelection();
                var expandList = new List<int>();
                GridView gv = grid.Grid.Grid.ColumnView as GridView;
                // Group rows are re-expanded later by these same handles, so a group keeps its
                // state only if it gets the same handle after the rebuild.
                for (int i = 0; i < gv.RowCount; i++)
                {
                    int ind = grid.Grid.Grid.ColumnView.GetVisibleRowHandle(i);
                    if (gv.IsGroupRow(ind))
                    {
                        if (gv.GetRowExpanded(ind))
                            expandList.Add(ind);
                    }
                }
                DBObjectList selectedList = grid.Grid.Grid.Selected;
                // Row objects are recreated, so the selection is remembered by the OperTime
                // ObjectId that each item exposes, not by the row itself.
                IEnumerable<Guid> selected = selectedList.Select(x => (Guid)((dynamic)((dynamic)x).OperTime).ObjectId);
                // A non-empty selectedOperTimes list replaces the grid's own selection for this
                // rebuild.
                if (selectedOperTimes.Count > 0)
                {
                    selected = selectedOperTimes.Select(x => x.Row.ObjectId);
                }
                // The query is lazy, so it must be materialised here, before selectedOperTimes is
                // cleared on the next line; otherwise it would produce no ids.
                List<Guid> guids = selected.ToList();
                selectedOperTimes.Clear();
                var tasks = new ObjectBaseList();
                if (structure)
                {
                    foreach (PZakaz z in sd.Zakazs)
                    {
                        // A null filter shows every PZakaz.
                        if (filter != null && !filter.Contains(z))
                            continue;
                        if (calculate)
                            z.ContentObjectRow.Calculate();
                        foreach (var izd in z.Izdelia)
                        {
                            foreach (var p in izd.Partias)
                            {
                                foreach (var o in p.Opers)
                                {
                                    for (int i = 0; i < o.OperTimes.Count; i++)
                                    {
                                        var ot = o.OperTimes[i];
                                        // OperTimes for which CanShow returns false get no row.
                                        if (ot.CanShow(sd, this))
                                        {
                                            dynamic item = CreateTableItem(ot);
                                            item.Tag = ot;
                                            // IsNotTime is inverted into the Time flag, whereas
                                            // entries from OwnOperTimes always get Time = true.
                                            bool b = IsNotTime(ot);
                                            item.Time = !b;
                                            tasks.Add(item);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    foreach (var rm in sd.RabMesta)
                    {
                        foreach (var ot in rm.Value.OwnOperTimes)
                        {
                            dynamic item = CreateTableItem(ot);
                            item.Tag = ot;
                            item.Time = true;
                            tasks.Add(item);
                        }
                    }
                    
                    try
                    {
                        // An empty column set before the assignment counts as a first load, and
                        // MinWidth is set only then, so later rebuilds keep the current column
                        // widths.
                        bool columnCreated = grid.Grid.Grid.ColumnView.Columns.Count == 0;
                        grid.RowSource = tasks;
                        if(columnCreated)
                        {
                            grid.Grid.Grid.ColumnView.Columns["TimeStart.O"].MinWidth = 50;
                        }
                    }
                    finally
                    {
                    }
                }
                else
                {
                    tasks = grid.RowSource as ObjectBaseList;
                    grid.RefreshControl();
                }
                foreach (var ind in expandList)
                {
                    if (gv.IsValidRowHandle(ind))
                        gv.SetRowExpanded(ind, true);
                }
                // Remembered OperTime ids are mapped to the ObjectIds of the new rows. For
                // example, if a selected OperTime is no longer shown, it matches no row and drops
                // out of the selection.
                IEnumerable<Guid> selected2 = tasks.Where(d=>guids.Contains((Guid)((dynamic)((dynamic)d).OperTime).ObjectId)).Select(d => d.ObjectId);
                guids = selected2.ToList();
                grid.Grid.Grid.RestoreSelection(guids);
                grid.Grid.Grid.ColumnView.EndSelection();
                grid.Grid.Grid.EndUpdate();
            }
            finally
            {
                Wait.HideWaitForm();
            }
        }
    }
}
