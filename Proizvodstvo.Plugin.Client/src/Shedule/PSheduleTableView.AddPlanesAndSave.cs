/*
 * Builds one shift document per workplace from schedule task rows and saves them. AddPlanes keeps
 * only top-level rows, either the given list or the view's Rows, groups them by RabMesto in
 * TimeStartPlan order and gets a document per workplace from GetDocPlane. It then moves each real
 * row into that document, or attaches a clone when isvirtual is true. In the real path it locks DB
 * messages and form chart and structure updates first and releases them in finally blocks.
 * Documents are saved one at a time, or all together through Save when saveAll is set.
 */
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using Calculation.BaseControls;
using Calculation.Controls;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Database;
using Calculation.Database.Service;
using Calculation.Interfaces;
using Interfaces;
using Service;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace Proizvodstvo.Plugin.Client.Shedule
{
    public partial class PSheduleTableView : IxsafenUserControl
    {

        /// <summary>
        /// Returns the documents that ended up with at least one row. With isvirtual true nothing
        /// is locked, deleted or saved, and rows are only cloned into the documents.
        /// </summary>
        public ObjectBaseList AddPlanes(ObjectBaseList docPlaneRows, bool isvirtual, bool saveAll, bool? createNewDocument)
        {
            ObjectBaseList result = new ObjectBaseList();
            // The wait form is hidden in the outer finally, so it closes even when an exception
            // escapes.
            Wait.ShowWaitForm();
            try
            {
                // Locks are taken only for real runs, and the finally block further down releases
                // them under the same condition, so each lock has a matching unlock.
                if (!isvirtual)
                {
                    DBMessagesService.Lock();
                    Form.LockUpdateChart();
                    Form.LockUpdateStructure();
                }
                try
                {

                    ObjectBaseList operationDocs = new ObjectBaseList();
                    Row docplane = null;
                    IScript script = ScriptManager.Instance.GetScriptByName("Form.DocDayPlane", true);
                    bool has_error = false;

                    int doccount = 0;

                    // A null list means the whole table's Rows are processed.
                    ObjectBaseList planeRows = docPlaneRows;
                    if (planeRows == null)
                        planeRows = Rows;

                    var TaskList = new ObjectBaseList();
                    // Only rows with ParentObjId 0 pass, so child rows never reach the grouping.
                    foreach (ObjectBase obj in planeRows)
                    {
                        if (obj.ParentObjId == 0)
                            TaskList.Add(obj);
                    }
                    planeRows = TaskList;

                    // Each workplace group is ordered by TimeStartPlan, so rows join their
                    // document in planned start order. For example, a 10:00 task and an 08:00 task
                    // on the same workplace are added 08:00 first.
                    var result1 = from x in planeRows
                                  orderby ((dynamic)x).TimeStartPlan
                                  group x by ((dynamic)x).RabMesto into rmg
                                  select new { RabMesto = rmg.Key, Rows = rmg.OrderBy(x => ((dynamic)x).TimeStartPlan) };
                    foreach (var rm in result1)
                    {
                        Row RabMesto = rm.RabMesto;
                        // Tasks with no workplace are skipped and get no document.
                        if (RabMesto == null)
                            continue;
                        docplane = GetDocPlane(RabMesto, isvirtual, createNewDocument);//находим существующую или создаем новую сменку
                        result.Add(docplane);
                        var sched = sd;
                        foreach (Row task in rm.Rows)
                        {
                            // Rows flagged Deleted are skipped. OperStatus 2 and 3 are excluded
                            // only for rows whose ParentObjId is not 0.
                            if (((task as ObjectBase).ParentObjId == 0 || ((dynamic)task).OperStatus != 2 && ((dynamic)task).OperStatus != 3) && !task.FlagExist(ObjectFlags.Deleted))
                            {
                                if (!isvirtual)
                                {

                                    var row = task as ObjectBase;
                                    // The row is taken out of its previous document in the
                                    // schedule before it is re-parented, cleared of the Virtual
                                    // flag and set to status 4.
                                    sd.PSchedule.RemoveDocPlaneRow(row as Row, true);
                                    row.ResetFlag(ObjectFlags.Virtual);
                                    ((dynamic)task).OperStatus = 4;
                                    docplane.AddChildRow(row);// Добавляем задачу в сменку, она удаляется при переносе из старой сменки
                                    // Tag may hold a list of POperTime entries. For each entry
                                    // that has an Oper, the link to its Row is removed.
                                    var pOperStatuses = row.Tag as List<POperTime>;
                                    if (pOperStatuses != null)
                                    {
                                        foreach (POperTime ot in pOperStatuses)
                                        {
                                            if (ot.Oper != null)
                                            {
                                                ot.Oper.RemoveLink(ot.Row);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // In virtual mode the document receives a copy with the task's
                                    // data references, and the task itself is left in place.
                                    var row = task.Clone(false, false) as Row;
                                    row.CopyDataReferences(task);
                                    docplane.AddChildRow(row);
                                }
                            }
                        }
                        // A document with no rows is dropped from the result. In real mode it is
                        // also deleted and an error is logged, which sets has_error so a single
                        // warning is shown after the loop.
                        if (docplane.ChildRows.Count == 0)
                        {
                            if (!isvirtual)
                            {
                                has_error = true;
                                API.PrintOutput(new ImportEvent("Не удалось создать сменное задание для раб. места " + RabMesto.Caption + " отсутствуют операции ", EventResult.Error));
                                docplane.Delete();
                            }
                            result.Remove(docplane);
                            docplane = null;
                            continue;
                        }
                        // The document and each of its rows are registered with sd.PSchedule, so a
                        // later SaveDocPlanes call can include them.
                        if (!isvirtual)
                        {
                            ((dynamic)tableView).UpdateIndexes(RabMesto, docplane);
                            ((dynamic)docplane).BeforeSave();

                            API.PrintOutputDebug("doc.ChildRows.Count" + docplane.ChildRows.Count);
                            doccount++;
                            sd.PSchedule.AddDocPlane(docplane);
                            docplane.IsChanged = true;
                            foreach (var row in docplane.ChildRows)
                            {
                                sd.PSchedule.AddDocPlaneRow(row as Row, true );
                            }
                        
                            // Without saveAll, each document is saved, checked in when allowed and
                            // committed straight away. Otherwise saving waits for the Save call in
                            // the finally block.
                            if (!saveAll)
                            {
                                docplane.SaveAll();
                                if (docplane.CanCheckIn()) docplane.CheckIn(false);
                                DocumentHelper dh = new DocumentHelper();
                                dh.Commit(docplane, true);
                            }
                        }
                    }

                    if (has_error)
                        Service.IxsafenMessage.ShowWarning("Сменные задания созданы с ошибками");
                }
                finally
                {

                }
            }
            finally
            {

                if (!isvirtual)
                {
                    try
                    {
                    // This runs in finally, so it also runs after an exception in the loop. Start
                    // times are recalculated for every workplace in Rows, then everything is saved
                    // with no chart update and no refresh.
                    if (saveAll)
                    {
                        UpdateSortIndexes(docPlaneRows);
                        var rabplaces = from x in Rows
                                        group x by ((dynamic)x).RabMesto;
                        foreach (var r in rabplaces)
                        {
                            UpdateRowsTimeStart1(r.Key);
                        }

                        Save(false, false);
                    }
                    }
                    finally
                    {

                    // These unlocks sit in their own finally, so they run even if the saveAll step
                    // throws. The grid is then refreshed.
                    Form.UnLockUpdateStructure(false);
                    DBMessagesService.Unlock();
                    Form.UnLockUpdateChart();
                    grid.Refresh();
                    }

                }
                Wait.HideWaitForm();
            }
            return result;
        }

        /// <summary>
        /// Only reads and writes the autoSave field.
        /// </summary>
        public bool AutoSave
        {
            get { return autoSave; }
            set { autoSave = value; }
        }

        /// <summary>
        /// Persists all documents through sd.PSchedule.SaveDocPlanes while updates are locked.
        /// updateChart redraws the chart and update refreshes the view, and both happen before the
        /// locks are released.
        /// </summary>
        public void Save( bool updateChart, bool update)
        {
            DBMessagesService.Lock(false);
            Form.LockUpdateStructure();
            try
            {
               
                sd.PSchedule.SaveDocPlanes();
                if (updateChart)
                    Form.UpdateChart();
                if (update)
                    Refresh();
            }
            finally
            {
                Form.UnLockUpdateStructure();
                DBMessagesService.Unlock();
            }
        }

       
    }
}
