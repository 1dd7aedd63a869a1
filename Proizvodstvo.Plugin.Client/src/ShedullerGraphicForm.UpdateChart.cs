/*
 * Drives the scheduler form's display: UpdateChart picks the Gantt chart, table, document-plan or
 * order-tree view from Mode and hands the refresh to that mode's update method. The grid and chart
 * event handlers colour table rows, open a card for the item under a double click, show hints on
 * hover and write dragged start, end and work-place values back into POperTime objects.
 * UpdateChart and the drag handler both take the chart and structure locks first and release them
 * at the end, and UpdateChart returns at once while its own lock is held. GetDocuments offers
 * documents only in document-plan mode.
 */
using Calculation.Controls;
using Calculation.Controls.Dialogs;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Controls.Interfaces;
using Calculation.Database;
using Calculation.Database.Interfaces;
using Proizvodstvo.Plugin.Client.Shedule;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.Data;

namespace Proizvodstvo.Plugin.Client
{
    public partial class ShedullerGraphicForm : IxsafenToolWindow, ICustomCreateReports, ICustomCreateDocuments
    {
        //внутренние ф-ии
        void Grid_GetCustomCard(object sender, Calculation.Database.DBObjectEventArgs e)
        {
            // Replaces the event's object with the OperTime of the row object, so whoever raised
            // the event receives the operation time instead of the row itself.
            e.Object =
                ((dynamic)e.Object).OperTime;
        }

        void  Grid_GetAllRowTagEvent(object sender, CellTagEventArgs e)
        {
           // The row is dynamic, so OperTime, Oper and Time are resolved at run time, and a
           // missing member fails only when this handler runs.
           dynamic row = e.Object;
           if (row != null)
           {
                // The checks are not exclusive: each later match overwrites the colour, so the
                // last one wins. For example, a completed row with no Oper ends up LightGray, and
                // a row whose Time is false gets ErrorColor whatever the other flags say.
                if (row.OperTime.Calculated)
                    e.RowTag.BackColor = ProizvodstvoPlugin.Instance.Options.CalculatedColor;
                if (row.OperTime.Started)
                    e.RowTag.BackColor = ProizvodstvoPlugin.Instance.Options.StartedColor;
                if (row.OperTime.Completed)
                    e.RowTag.BackColor = ProizvodstvoPlugin.Instance.Options.СompletedColor;
                if (row.Oper == null)
                    e.RowTag.BackColor = System.Drawing.Color.LightGray;
                if (!row.Time)
                    e.RowTag.BackColor = ProizvodstvoPlugin.Instance.Options.ErrorColor;
           }
        }

        /// <summary>
        /// Update chart data
        /// </summary>
        /// <param name="calculate"></param>
        /// <param name="needUpdateStructure"></param>
        internal void UpdateChart(bool calculate = false, bool needUpdateStructure = true, List<DBWrapper> objects = null)
        {
            // The flag is cleared even when the lock check below skips the update.
            structureChanged = false;

            // Calls made while an update is already in progress return here and do nothing.
            if (LockedUpdateChart) return;
        
            LockUpdateChart();
            LockUpdateStructure();

            SaveSelection();

            try
            {
                // The modes are tested one after another with separate ifs. Each branch hides the
                // views its mode does not use and then calls its own update method. Chart and
                // Zakaz both show the Gantt control and differ only in the update method they
                // call.
                if (Mode == Mode.Chart)
                {
                    if(tableView != null)
                        tableView.Visible = false;
                    if (zakazsView != null)
                        zakazsView.Visible = false;
                    ganttChartControl.Visible = true;

                    UpdateNotZakazMode(calculate, objects);
                }

                if (Mode == Mode.Zakaz)
                {
                    if (tableView != null)
                        tableView.Visible = false;
                    if (zakazsView != null)
                        zakazsView.Visible = false;
                    ganttChartControl.Visible = true;

                    UpdateZakazMode(calculate, objects);
                }

                if (Mode == Mode.Table)
                {
                    SetTableView();
                    if (zakazsView != null)
                        zakazsView.Visible = false;

                    UpdateTableMode(calculate, needUpdateStructure, objects);
                }

                if (Mode == Mode.DocPlanes)
                {
                    SetDocPlanesView();
                    if (zakazsView != null)
                        zakazsView.Visible = false;

                    UpdateDocPlanesMode(calculate, needUpdateStructure, objects);
                }

                if (Mode == Mode.ZakazTree)
                {
                    if (tableView != null)
                        tableView.Visible = false;
                    ganttChartControl.Visible = false;

                    // The order-tree view is created on first use, docked to fill the form and
                    // given focus; later calls skip this block and go straight to
                    // UpdateZakazTreeMode.
                    if (zakazsView == null)
                    {
                        zakazsView = new ZakazsView();
                        Controls.Add(zakazsView);
                        zakazsView.Dock = DockStyle.Fill;
                        zakazsView.Visible = true;
                        zakazsView.ZakazsTree.Focus();
                        
                    }

                    UpdateZakazTreeMode(objects);
                }
            }
            finally
            {
                // Because unlocking sits in finally, an exception in a mode update does not leave
                // the form locked. The structure lock is released before the chart lock.
                UnLockUpdateStructure(true);
                UnLockUpdateChart();
            }
        }
        
                
        /// <summary>
        /// Returns the operation's priority as three dotted numbers: if GetVisualPrioretet returns
        /// {2, 0, 5}, the result is "2.0.5". When the time has no POper, the result is an empty
        /// string.
        /// </summary>
        private string GetPrioretet(POperTime time)
        {
            POper oper = time.POper;
            string str="";
            if (oper != null)
            {
                // When FullPrioretet is -1, a comparer is built for the time's work place, and its
                // GetPrioretet is called on the operation before FullPrioretet is read again
                // below.
                if (oper.FullPrioretet == -1)
                {
                    var com = new ShedullerRabMestoOpersComparer(sd, so, sd.RabMesta[time.RabMesto.ObjectId]);
                    com.GetPrioretet(oper);
                }
                int[] prioretets = ProizvodstvoHandler.GetVisualPrioretet(oper.FullPrioretet); 
                str = prioretets[0].ToString() + "." + prioretets[1].ToString() + "." + prioretets[2].ToString();
            }
            return str;
        }

        private void ganttChartControl_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // The hit's Tag decides which row to open. POperTime and PRabMesto always supply their
            // Row, while PSbor supplies one only when its Row is set; the checks run in that
            // order, so a later match wins.
            var hit = ganttChartControl.HitTest(e.Location);
            
            Row r = null;
            if (hit != null)
            {
                if (hit.Item.Tag is POperTime)
                {
                    POperTime oper = hit.Item.Tag as POperTime;
                    r = oper.Row;
                }
                if (hit.Item.Tag is PRabMesto)
                {
                    ShedulerRabMestoItemForm f = new ShedulerRabMestoItemForm();
                    PRabMesto rm = hit.Item.Tag as PRabMesto;
                    r = rm.Row;
                }
              
                if (hit.Item.Tag is PSbor)
                {
                    PSbor m = hit.Item.Tag as PSbor;
                    if (m.Row != null)
                    {
                        r = m.Row;
                    }
                }
            }

            // With no row found, a double click on a header clears the selection, selects that
            // header with its children and grandchildren, and then redraws the chart.
            if (r != null)
            {
                CardForm.Execute(r, true, false);
            }
            else
            {
                if (hit != null && hit.Item is GanttChart.Header)
                {
                    ganttChartControl.ClearSelection();
                    hit.Selected = true;
                    foreach (GanttChart.Header header in (hit.Item as GanttChart.Header).Childs)
                        {header.UI.Selected = true;
                        foreach (GanttChart.Header item in header.Childs)
                            item.UI.Selected = true;
                        }
                    ganttChartControl.RefreshAll();
                }
            }
        }

        private void ganttChartControl_MouseMove(object sender, MouseEventArgs e)
        {
            // The hint text follows the hit item's type. If the hit is none of the three types,
            // the hint is set to an empty string; if nothing is hit, SetHint is not called at all.
            string str="";
            var hit =  ganttChartControl.HitTest(e.Location);
            if (hit != null)
            {
                GanttChart.Element el = hit.Item as GanttChart.Element;
                if (el != null)
                {
                    str = el.ToolTip;
                }
                GanttChart.Header h = hit.Item as GanttChart.Header;
                if (h != null)
                    str = h.Caption;
                GanttChart.GroupItem gr = hit.Item as GanttChart.GroupItem;
                if (gr != null)
                    str = gr.Caption;
                API.SetHint(str);

            }
        }

        private void ganttChartControl_ItemChanged(object sender, GanttChart.ItemChangedEventArgs e)
        {
            // Both locks are taken before the dragged values are written and are released at the
            // end, structure first and then chart, as UpdateChart does.
            LockUpdateStructure();
            LockUpdateChart();
            
            if (e.Object is GanttChart.Element)
            {
                DateTime st = (e.Object as GanttChart.Element).Start;
                DateTime en = (e.Object as GanttChart.Element).End;
                // The element's Key is used as a work-place id: it is compared with the
                // operation's work place and looked up in sd.RabMesta.
                Guid g = (Guid) (e.Object as GanttChart.Element).Key;
                POperTime pot = e.Object.Tag as POperTime;

                Guid rabmestoGuid = pot.RabMestoGuid;
                // When the time has no work place of its own, its POper's work place is used for
                // the comparison.
                if (rabmestoGuid == Guid.Empty)
                {
                    if (pot.POper != null)
                        rabmestoGuid = pot.POper.RabMestoGuid;
                }

                // The work place is reassigned only when the current one is set and differs from
                // the target, the form is not in ZakazMode and the target exists in sd.RabMesta.
                // Otherwise only the start and end are stored.
                if (rabmestoGuid != g && rabmestoGuid != Guid.Empty)
                {
                    if (!ZakazMode)
                    {
                        if (sd.RabMesta.ContainsKey(g))
                        {
                            PRabMesto p = sd.RabMesta[g];
                            pot.RabMesto = p.Row;
                        }
                    }
                }


                pot.TimeStart = st;
                pot.TimeEnd = en;
                pot.Row.SetFlag(ObjectFlags.ObjectTreeChanged); //сохраниврь изменения на начало, конец и раб место

            }

            // For a group item, its first element stands for the whole group: that element's Key
            // and POperTime are used, and the fallback work place comes from the first operation
            // of the group's PSbor.
            if (e.Object is GanttChart.GroupItem)
            {
                DateTime st = (e.Object as GanttChart.GroupItem).Start;
                DateTime en = (e.Object as GanttChart.GroupItem).End;
                Guid g = (Guid) (e.Object as GanttChart.GroupItem).Elements[0].Key;
                POperTime pot = (e.Object as GanttChart.GroupItem).Elements[0].Tag as POperTime;
                PSbor psbor = (e.Object as GanttChart.GroupItem).Tag  as PSbor;

                Guid rabmestoGuid = pot.RabMestoGuid;
                if (rabmestoGuid == Guid.Empty)
                    rabmestoGuid = psbor.Opers[0].RabMestoGuid;

                // Here the target id is written straight to RabMestoGuid, without the ZakazMode or
                // sd.RabMesta checks used for single elements, and an empty current work place is
                // not excluded.
                if (rabmestoGuid != g)
                {
                    pot.RabMestoGuid = g;
                }

                pot.TimeStart = st;
                pot.TimeEnd = en;
                pot.Row.SetFlag(ObjectFlags.ObjectTreeChanged);
            }
            
            UnLockUpdateStructure(true);
            UnLockUpdateChart();
            
        }

        /// <summary>
        /// Only document-plan mode has documents to offer, which come from pTableView; every other
        /// mode returns an empty list.
        /// </summary>
        public List<ICustomCreateDocument> GetDocuments()
        {
            var list = new List<ICustomCreateDocument>();
            if(Mode == Mode.DocPlanes)
            {
                list.AddRange(pTableView.GetDocuments());
            }
            return list;
        }
    }
}
