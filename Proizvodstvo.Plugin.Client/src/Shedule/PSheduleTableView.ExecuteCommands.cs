/*
 * Dispatches commands for the schedule table view by command name. Most names go straight to a
 * handler method. Two cases run inline: CreateDocDayPlanes resets start times and sort indexes of
 * top-level rows for each RabMesto group and then adds plans, and RemoveFromPlane takes unfinished
 * child rows out of their plan and recalculates order and timing. Chart updates stay locked while
 * each of these two runs.
 */
using Calculation.Database;
using Proizvodstvo.Plugin.Server;
using Service;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace Proizvodstvo.Plugin.Client.Shedule
{
    public partial class PSheduleTableView : Calculation.Controls.IxsafenUserControl
    {
        #region Выполнения команд

        /// <summary>
        /// Returns true for each recognised command name and false for any other name, so the
        /// command can be handled elsewhere.
        /// </summary>
        public override bool Execute(Calculation.Controls.Command sender)
        {
            switch(sender.CommandName)
            {
                case "PTableView.NotHaveMaterial":
                    HaveMaterial(false);
                    return true;

                case "PTableView.HaveMaterial":
                    HaveMaterial(true);
                    return true;

                case "PTableView.ReplaceRabMesto":
                    ReplaceRabMesta();
                    return true;

                case "PTableView.ReplaceMaterial":
                    ReplaceMaterial();
                    return true;

                case "PTableView.ReplaceRabMestoInOper":
                    ReplaceRabMestaInOpers();
                    return true;

                case "PTableView.CreateDocDayPlanes":
                    // Both locks are released in the finally block, in reverse order, so an
                    // exception in the loop does not leave the chart or structure locked.
                    Form.LockUpdateChart();
                    Form.LockUpdateStructure();
                    try
                    {
                        var gg = from x in Rows group x by ((dynamic)x).RabMesto;

                        foreach (var g in gg)
                        {
                            // Only rows with ParentObjId 0 are retimed. For example, a group of
                            // three rows where one has parent 5 gives a list of two, and a group
                            // with only child rows is skipped by the count check.
                            ObjectBaseList rows = new ObjectBaseList(g.Where(x => (x as Row).ParentObjId == 0).ToList());

                            if (rows.Count > 0)
                            {
                                ((dynamic)tableView).UpdateRowsTimeStart(sd, rows, IxsafenDateTime.CurrentTime);

                                ((dynamic)tableView).UpdateSortIndexes1(rows, ((dynamic)rows.First).SortIndex, 1);
                            }
                        }
                    }
                    finally
                    {
                        Form.UnLockUpdateStructure(false);
                        Form.UnLockUpdateChart();
                    }

                    // AddPlanes runs after the locks are released and receives all Rows, not only
                    // the top-level rows retimed above.
                    AddPlanes(Rows, false, true, null);
                    return true;

                case "PTableView.RemoveFromPlane":
                    form.LockUpdateChart();
                    try
                    {
                        foreach (Row row in Rows)
                        {
                            // Rows without a parent object, and rows already marked Completed, are
                            // left unchanged.
                            if (row.ParentObject != null && !((dynamic)row).Completed) 
                            {
                                ExcludeFromPlane(row);
                            }
                        }

                        // Sort indexes are recalculated before the start times of each RabMesto
                        // group are recalculated.
                        UpdateSortIndexes(Rows);

                        var gg = from x in Rows group x by ((dynamic)x).RabMesto;

                        foreach (var g in gg)
                        {
                            UpdateRowsTimeStart1(g.Key);
                        }

                        // The save and the grid refresh both run inside the try block, so the
                        // chart stays locked until they finish.
                        if (AutoSave) Save(false, false);

                        grid.Grid.Refresh();
                    }
                    finally
                    {
                        Form.UnLockUpdateChart();
                    }
                    return true;

                case "PTableView.CreateUchastokReport":
                    CreateUchastokReport();
                    return true;

                case "PTableView.OpenPlane":
                    Execute_OpenPlane();
                    return true;

                case "PTableView.Check.Today":
                    // Each Check case passes a different filter method to the same Check routine.
                    Check(FilterCanCreateToday);
                    return true;

                case "PTableView.Check.NotFinished":
                    Check(FilterNotFinished);
                    return true;

                case "PTableView.Check.CreatedToday":
                    Check(FilterCreatedToday);
                    return true;

                case "PTableView.SplitTime":
                    SplitTime();
                    return true;

                case "PTableView.ZakazCompliting":
                    // The form is looked up by name and used dynamically. It is given sd, the
                    // current schedule row and CurrentUchastok, then added as a document.
                    dynamic sform = Calculation.Controls.FormManager.Instance.GetFormByName("P.ZakazCompliting");
                    sform.Execute(sd, sd.PSchedule.Row, CurrentUchastok);
                    Calculation.Database.API.AddDocument(sform);
                    return true;

                case "PTableView.PShedulleRabMestaReport":
                    var param = new Dictionary<string, Calculation.Database.DBObjectList>();
                    // The report gets the checked selected grid rows under the BODY key.
                    param["BODY"] = grid.SelectedChecked;
                    Calculation.Database.API.CreateReport("PShedulleRabMestaReport", null, param);
                    return true;
            }
            return false;
        }

        #endregion
    }
}
