/*
 * Keeps the form's Gantt chart and related views in step with database object changes, and finds
 * and selects items on the chart. Change events from the content row queue update actions in
 * updateStructureList and call UpdateStructure. UpdateStructure reloads the schedule data, the
 * table view and the schedule while holding two nested lock counters, then redraws the chart when
 * something changed or the caller forces it. While the structure lock is held, the change handlers
 * return at once and further update calls do nothing. The selection helpers record selected chart
 * elements by tag and later reselect elements that carry an equal tag.
 */
using System;
using System.Collections.Generic;
using Calculation.Controls;
using GanttChart;
using Calculation.Database;
using Calculation.Controls.Forms;
using Proizvodstvo.Plugin.Client.Shedule;
using System.Windows.Forms;
using Calculation.Database.Interfaces;
using Calculation.Database.Service;
using Calculation.Controls.Interfaces;
using DevExpress.XtraTreeList;
using Calculation;
using System.Linq;
using DevExpress.XtraEditors;
using OfficeOpenXml;
using OfficeOpenXml.Style;

namespace Proizvodstvo.Plugin.Client
{
    public partial class ShedullerGraphicForm : IxsafenToolWindow, ICustomCreateReports, ICustomCreateDocuments
    {
        /// <summary>
        /// Returns the first series whose Tag is the given PIzdPartia. The chart selection is
        /// cleared before the search, so it is also cleared when the argument is null or nothing
        /// matches, and null is returned in both of those cases.
        /// </summary>
        private Series FindIzdelie(PIzdPartia izdelie)
        {
            
            ganttChartControl.ClearSelection();
            if (izdelie == null) return null;
            foreach (Series s in ganttChartControl.Series)
            {
                if (s.Tag == izdelie)
                {
                    return s;
                }
            }
            return null;           
        }

        /// <summary>
        /// Selects every series whose Tag matches and makes the first element of each one the main
        /// selection, then scrolls to it and refreshes. A matched series must therefore hold at
        /// least one element.
        /// </summary>
        private void FindIzdelie(PZakaz zakaz, PIzdPartia izdelie)
        {
            ganttChartControl.ClearSelection();
            if (izdelie == null) return;
            foreach (Series s in ganttChartControl.Series)
            {
                if (s.Tag == izdelie)
                {
                    s.SetSelected(true);
                    Element el = s.Elements[0];
                    el.UI.MainSelected = true;
                    ganttChartControl.GoToElement(el);
                    ganttChartControl.Refresh();
                }
            }
        }

        private void FindZakazTreeModeIzdelie(PIzdelie izdelie)
        {
            // The argument must not be null, because its Row is read directly.
            zakazsView.ZakazsTree.SelectedRow = izdelie.Row;
        }


        /// <summary>
        /// Finds the next header after the last selected one whose Link child row has the same
        /// ObjectId as the PIzdelie's row, then wraps around to the start. Repeated calls therefore
        /// cycle through all matching headers.
        /// </summary>
        private void FindZakazModeIzdelie(PIzdelie izdelie)
        {
            // The most recently added selected header is the starting point. When nothing is
            // selected this is null, and the first loop checks every header from the top.
            Header strHeader =  ganttChartControl.SelectedHeaders.Count>0 ? ganttChartControl.SelectedHeaders[ganttChartControl.SelectedHeaders.Count-1] : null;
            Header searchHeader = null;
            bool prevselected = false;
            foreach (Header h in ganttChartControl.Headers)
            {
                // Headers are skipped until the start header is reached. The start header itself
                // is also skipped, because it only sets the flag. Example: with headers A, B and
                // C, B selected, and A and C matching, the first loop picks C. On the next call C
                // is selected, nothing follows it, so the second loop picks A.
                if (strHeader != null && !prevselected)
                {
                    if (h != strHeader) 
                        continue;
                    else
                        prevselected = true;
                }
                else
                {
                    Link l = h.Tag as Link;
                    if (l != null)
                    {
                        if (l.ChildRow.ObjectId == izdelie.Row.ObjectId)
                        {
                            searchHeader = h;
                            break;
                        }
                    }
                }
            }
            // Wrap-around pass over all headers, used when nothing matched after the start header.
            if (searchHeader == null)
            {
                foreach (Header h in ganttChartControl.Headers)
                {
                    Link l = h.Tag as Link;
                    if (l != null)
                    {
                        if (l.ChildRow.ObjectId == izdelie.Row.ObjectId)
                        {
                            searchHeader = h;
                            break;
                        }
                    }
                }
            }
            // When no header matches, the current selection is left as it is.
            if (searchHeader != null)
            {
                ganttChartControl.ClearSelection();
                searchHeader.UI.Selected = true;
                ganttChartControl.GoToHeader(searchHeader);
            }
        }



        /// <summary>
        /// Flushes the queued actions unless updates are locked. The queue is cleared only when the
        /// inner call returns true, which requires sd to be set and no lock to be held. Otherwise
        /// the actions stay queued for a later flush.
        /// </summary>
        private void UpdateStructure()
        {
            if (LockedUpdateStructure)
                return;
            if (updateStructureList != null && updateStructureList.Count > 0)
                if (UpdateStructure(updateStructureList, false, true))
                    updateStructureList.Clear();
        }

        /// <summary>
        /// One-shot timer callback that runs the same flush once. It then unsubscribes, stops and
        /// disposes the timer that raised it, so it never fires again. When the structure is
        /// locked, the inner call returns false and the queue is kept.
        /// </summary>
        private void updatetimer_Tick(object sender, EventArgs e)
        {
            if (updateStructureList != null && updateStructureList.Count > 0)
                if (UpdateStructure(updateStructureList, false, true))
                    updateStructureList.Clear();
            (sender as System.Windows.Forms.Timer).Tick -= new EventHandler(updatetimer_Tick);
            (sender as System.Windows.Forms.Timer).Stop();
            (sender as System.Windows.Forms.Timer).Dispose();
        }

        /// <summary>
        /// Returns false and does nothing when sd is null or the structure is locked; otherwise it
        /// returns true. Both locks are held during the reloads, so change events raised by the
        /// reloads are ignored by the handlers instead of being queued again.
        /// </summary>
        private bool UpdateStructure(DBObjectActionObjectList objects, bool reload, bool? needUpdateChart)
        {
            if (sd == null) return false;
            List<DBWrapper> updateobjects = new List<DBWrapper>();
            
            if (LockedUpdateStructure) return false;
            LockUpdateStructure();
            LockUpdateChart();
            bool changed = false;
            try
            {
                // The first reload's result starts the change flag; the schedule reload at the end
                // is OR-ed in, so a change reported by either one counts.
                changed = sd.ReloadObjects(new AfterDBObjectActionEventArgs(objects));
                if (pTableView != null)
                {
                    pTableView.UpdateStructure(objects);
                }
                if (sd.PSchedule != null)
                {
                    changed |= sd.PSchedule.ReloadObjects(new AfterDBObjectActionEventArgs(objects));
                }
            }
            finally
            {

                // Unlocks with update false so that no nested flush of updateStructureList starts.
                // The callers clear that list themselves after a true result.
                UnLockUpdateStructure(false);
                UnLockUpdateChart();
                // A non-null needUpdateChart overrides the reload result. For example, true
                // redraws even when nothing reloaded, false skips the redraw even after a change,
                // and null keeps the computed flag.
                if (needUpdateChart != null)
                    changed = needUpdateChart.Value;
                if (changed)
                {

                    // Runs in finally, after both locks are released, so the redraw still happens
                    // when a reload throws and the flag is true.
                    UpdateChart(false, structureChanged, updateobjects);
                }
            }
            return true;
        }
        

        /// <summary>
        /// Handles each action separately against the content row of every order. When a row
        /// reloads, it fetches the new DB object by ObjectId and rebuilds the wrapper at whichever
        /// level carries that id: product, batch, operation, operation time or work place.
        /// </summary>
        private bool UpdateStructureOld(DBObjectActionObjectList objects, bool reload)
        {
            if (sd == null) return false;
            List<DBWrapper> updateobjects = new List<DBWrapper>();
            if (LockedUpdateStructure) return false;
            LockUpdateStructure();
            LockUpdateChart();
            bool changed = false;
            List<PZakaz> updatezakazs = new List<PZakaz>();
            try
            {
                foreach (DBObjectActionObject oaction in objects)
                {
                    // Wrapping a single action means that each reload result refers to that action
                    // only.
                    DBObjectActionObjectList objectList = new DBObjectActionObjectList(oaction);
                    AfterDBObjectActionEventArgs ee = new AfterDBObjectActionEventArgs(objectList);
                    
                    foreach (PZakaz zakaz in sd.Zakazs)
                    {
                        bool reloaded = zakaz.ContentObjectRow.ReloadObjects(ee);
                        ObjectBase ob = oaction.Object as ObjectBase;
                        BaseChapter bob = ob != null ? ob.Chapter.IChapter : null;
                        if (reloaded && ob != null)
                        {
                            // Each order is recorded once, so it is recalculated only once at the
                            // end.
                            if (!updatezakazs.Contains(zakaz))
                                updatezakazs.Add(zakaz);

                            DBObject dbob = zakaz.ContentObjectRow.GetForObjectID(ob.ObjectId, bob, false);
                            changed = true;
                            // Replacements are collected here and applied after the loop, because
                            // zakaz.Izdelia cannot be modified while it is being enumerated.
                            Dictionary<PIzdelie, PIzdelie> replaceizdelia = new Dictionary<PIzdelie, PIzdelie>();
                            foreach (PIzdelie izdelie in zakaz.Izdelia)
                            {
                                if (izdelie.Row.ObjectId == ob.ObjectId)
                                {
                                    int ix = zakaz.Izdelia.IndexOf(izdelie);
                                    // The old entry keyed by this ObjectId is removed from
                                    // sd.PIzdelia before the new wrapper is built for the same
                                    // row.
                                    sd.PIzdelia.Remove(izdelie.Row.ObjectId);
                                    PIzdelie newizdelie = sd.WW.GetIzdelie(dbob as Row, zakaz);
                                    updateobjects.Add(newizdelie);

                                    replaceizdelia[izdelie] = newizdelie;
                                }
                                else
                                {
                                    foreach (PIzdPartia partia in izdelie.Partias)
                                    {
                                        if (partia.Row.ObjectId == ob.ObjectId)
                                        {
                                            int ix = izdelie.Partias.IndexOf(partia);
                                            PIzdPartia newpartia = sd.WW.GetPartia(dbob as Row, izdelie);
                                            updateobjects.Add(newpartia);
                                        }
                                        else
                                        {
                                            // Operation swaps for this batch are deferred in the
                                            // same way as the product swaps, because partia.Opers
                                            // is being enumerated.
                                            Dictionary<POper, POper> replaceopers = new Dictionary<POper, POper>();
                                            foreach (POper oper in partia.Opers)
                                            {
                                                if (oper.Row.ObjectId == ob.ObjectId)
                                                {
                                                    // The times are copied first, so the removals do not
                                                    // run while oper.OperTimes is being enumerated.
                                                    List<POperTime> times = new List<POperTime>();
                                                    times.AddRange(oper.OperTimes);
                                                    foreach (POperTime time in times)
                                                    {
                                                        oper.RemoveOperTime(time);
                                                    }
                                                    oper.Element = dbob as Row;
                                                    POper newoper = sd.WW.GetOper(dbob as Row, oper.Partia);
                                                    updateobjects.Add(newoper);

                                                    replaceopers[oper] = newoper;
                                                }
                                                else
                                                {
                                                    foreach (POperTime time in oper.OperTimes)
                                                    {
                                                        if (time.Row.ObjectId == ob.ObjectId)
                                                        {
                                                            // Operation times are not rebuilt. The existing
                                                            // wrapper gets the new row and is queued for the
                                                            // chart update.
                                                            time.Element = dbob as Row;
                                                            updateobjects.Add(time);
                                                        }
                                                    }
                                                }
                                            }
                                            foreach (KeyValuePair<POper,POper> replace in replaceopers)
                                            {
                                                // The new operation is inserted at the old index, so
                                                // the order of the operations is kept. Keys that are
                                                // no longer in the list are skipped.
                                                int ix = partia.Opers.IndexOf(replace.Key); 
                                                if (ix != -1)
                                                {
                                                    partia.Opers.Remove(replace.Key);
                                                    partia.AddOper(replace.Value,ix);
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // A matching work place is replaced by a new wrapper. Only times that
                            // still have an operation are moved to it, and the old wrapper's list
                            // is then emptied.
                            if (sd.RabMesta.ContainsKey(ob.ObjectId))
                            {
                                PRabMesto rab = sd.RabMesta[ob.ObjectId];
                                PRabMesto newrab = sd.WW.GetRabMesto(ob as Row);
                                foreach (POperTime time in rab.OperTimes)
                                {
                                    if (time.POper != null)
                                        newrab.AddOperTime(time);
                                }
                                rab.OperTimes.Clear();

                                sd.RabMesta[ob.ObjectId] = newrab;
                                
                            }

                            // Products are swapped at their original index, so the order within
                            // the order stays the same.
                            foreach (KeyValuePair<PIzdelie, PIzdelie> replace in replaceizdelia)
                            {
                                int ix = zakaz.Izdelia.IndexOf(replace.Key);
                                if (ix != -1)
                                {
                                    zakaz.RemoveIzdelie(replace.Key);
                                    zakaz.AddIzdelie(replace.Value, ix);
                                }
                            }
                        }
                    }

                }
                if (changed)
                {
                    // Each order whose content changed is recalculated before the chart is
                    // redrawn.
                    foreach (PZakaz zakaz in updatezakazs)
                    {
                        zakaz.ContentObjectRow.Calculate();
                    }
                    UpdateChart(false, structureChanged, updateobjects);
                }
            }
            finally
            {

                UnLockUpdateStructure(false);
                UnLockUpdateChart();
                if (changed)
                    UpdateChart(false, structureChanged, updateobjects);
            }
            return true;
        }

        private void MessagesService_AfterObjectChanges(object sender, Calculation.Database.Service.AfterObjectChangesEventArgs e)
        {
        }

        public ShedulerOptions So { get { return so; } set { so = value; } }

        /// <summary>
        /// The setter moves the three event subscriptions from the old content row to the new one,
        /// unsubscribing before the field is replaced, so only the current data raises the
        /// handlers. It also copies ShowCompleted from the new schedule when there is one.
        /// </summary>
        internal ShedulerData sd  {
            get { return _sd; }
            set
            {
                if (_sd!=null && _sd.DBCache.ContentObjectRow != null)
                {
                    _sd.DBCache.ContentObjectRow.ObjectChanged -= ContentObjectRow_ObjectChanged;
                    _sd.DBCache.ContentObjectRow.Modified -= ContentObjectRow_Modified;
                    _sd.DBCache.ContentObjectRow.ObjectStructureChanged -= ContentObjectRow_ObjectStructureChanged;
                }
                _sd = value;
                if (_sd != null && _sd.PSchedule != null)
                {
                    ShowCompleted = _sd.PSchedule.ShowCompleted;
                }
                if (_sd != null && _sd.DBCache.ContentObjectRow != null)
                {
                    _sd.DBCache.ContentObjectRow.ObjectChanged += ContentObjectRow_ObjectChanged;
                    _sd.DBCache.ContentObjectRow.Modified += ContentObjectRow_Modified;
                    _sd.DBCache.ContentObjectRow.ObjectStructureChanged += ContentObjectRow_ObjectStructureChanged;
                }
            }
        }

        /// <summary>
        /// The lock is a counter, so locks nest: each LockUpdateStructure call needs a matching
        /// UnLockUpdateStructure call before updates run again.
        /// </summary>
        public virtual bool LockedUpdateStructure
        {
            get
            {
                return lockUpdateStructure > 0;
            }
        }

        public void LockUpdateStructure()
        {
            lockUpdateStructure++;

        }

        /// <summary>
        /// The counter never drops below zero. The queued actions are flushed only when this call
        /// brings the counter to zero and update is true.
        /// </summary>
        public void UnLockUpdateStructure(bool update = true)
        {
            if (lockUpdateStructure > 0)
                lockUpdateStructure--;
            if (lockUpdateStructure == 0 & update) UpdateStructure();
        }

        public virtual bool LockedUpdateChart
        {
            get
            {
                return lockUpdateChart > 0;
            }
        }

        public void LockUpdateChart()
        {
            lockUpdateChart++;
        }

        /// <summary>
        /// The chart counter stops at zero. Unlike the structure unlock, this call starts no redraw
        /// of its own.
        /// </summary>
        public void UnLockUpdateChart()
        {
            if (lockUpdateChart > 0)
                lockUpdateChart--;
        }

        /// <summary>
        /// Structural changes set structureChanged, which UpdateStructure passes on to UpdateChart.
        /// Events that arrive while updates are locked are dropped rather than queued.
        /// </summary>
        void ContentObjectRow_ObjectStructureChanged(object sender, Calculation.Database.StructureChangedEventArgs e)
        {
            if (LockedUpdateStructure) return;
            structureChanged = true;
            needUpdateChart = true;
            updateStructureList.Add(new DBObjectActionObject(e.Object, DBObjectAction.Update));
            UpdateStructure();
            UpdateCaption();
        }


        void ContentObjectRow_Modified(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Same queue-and-flush path as the structure handler, but structureChanged is left as it
        /// is.
        /// </summary>
        void ContentObjectRow_ObjectChanged(object sender, Calculation.Database.ObjectChangedEventArgs e)
        {
            if (LockedUpdateStructure) return;
            needUpdateChart = true;
            updateStructureList.Add(new DBObjectActionObject(e.Object, DBObjectAction.Update));
            UpdateStructure();
            UpdateCaption();
        }

        /// <summary>
        /// Returns true when the time is Calculated or Completed, or when its operation is
        /// Calculated. A null POper only skips the second check.
        /// </summary>
        private bool ManualEdited(POperTime time)
        {
            bool edited = false;
            if (time.Calculated || time.Completed) edited = true;
            if (time.POper != null && time.POper.Calculated ) edited = true;

            return edited;
        }

        /// <summary>
        /// Works only while the chart is visible. Each selected element's tag and main-selection
        /// flag are added to selection. Selected operation times are also collected into
        /// selectedOperTimes, which is emptied first.
        /// </summary>
        private void SaveSelection()
        {
            if (ganttChartControl.Visible)
            {
                selectedOperTimes.Clear();
                List<Element> elements = ganttChartControl.GetAllElements();
                foreach (Element el in elements)
                {
                    if (el.UI != null && el.UI.Selected)
                    {
                        selection.Add(new SelectionTag() { Tag = el.Tag, MainSelected = el.UI.MainSelected });
                        POperTime optime = el.Tag as POperTime;
                        if (optime != null)
                            selectedOperTimes.Add(optime);
                    }
                }
            }
        }


        /// <summary>
        /// Each saved tag is matched with Equals against the current elements, so a rebuilt element
        /// can be found again when its tag compares equal. Tags with no element left are skipped.
        /// </summary>
        void RestoreSelection()
        {
            if (ganttChartControl.Visible)
            {
                List<Element> elements = ganttChartControl.GetAllElements();
                foreach (SelectionTag tag in selection)
                {
                    Element el = elements.Find(delegate(GanttChart.Element element) { return element.Tag.Equals(tag.Tag); });
                    if (el != null)
                    {
                        if (el.UI != null)
                        {
                            el.UI.Selected = true;
                            el.UI.MainSelected = tag.MainSelected;
                        }
                    }
                }
            }
        }

        private void UpdateZakazTreeMode(List<DBWrapper> objects)
        {
            zakazsView.Visible = true;
            zakazsView.ZakazsTree.Focus();
            // A null list rebuilds the whole tree with only the active order. Otherwise only the
            // rows for the given objects are updated.
            if (objects == null)
            {
                zakazsView.ZakazsTree.Zakazs = new List<PZakaz>(new PZakaz[] { ActiveZakaz });
                zakazsView.ZakazsTree.UpdateZakazTree(false);
            }
            else
            {
                zakazsView.ZakazsTree.UpdateRows(objects);
            }
        }

        /// <summary>
        /// Passes the arguments on to the table view when one exists; otherwise nothing happens.
        /// </summary>
        private void UpdateDocPlanesMode(bool calculate, bool structure, List<DBWrapper> objects)
        {
            if (pTableView != null)
            {
                pTableView.UpdateTableMode(calculate, structure, objects);
            }

        }
    }
}
