/*
 * Rebuilds the rows of the schedule table for one work area. Existing plan rows are checked first:
 * read-only placeholder rows are dropped from the schedule, and rows with loaded links, operation
 * times and a nonzero status are kept. Orders, products, batches and operations are then walked to
 * collect visible operation-time periods, which are grouped by workplace, turned into grid rows
 * and registered in the schedule. Optional placeholders cover empty workplaces. Each workplace's
 * rows then get sort indexes, and the combined list becomes the grid's row source while change
 * notifications on the cache content row stay locked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Calculation;
using Calculation.Controls;
using Calculation.Database;
using Calculation.Interfaces;
using PartNamespace2;
using Proizvodstvo.Plugin.Server;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using GanttChart;

namespace Proizvodstvo.Plugin.Client.Shedule {
	/// <summary>
	/// Форма с таблицей нормосмен.
	/// </summary>
	public partial class PSheduleTableView : IxsafenUserControl {

		/// <summary>
		/// Обновляет содержимое таблицы.
		/// </summary>
		/// <param name="calculate">Пересчитать количества на дату.</param>
		/// <param name="structure">Перестроить структуру таблицы.</param>
		/// <param name="objects">Если задано, перестраиваются только строки, которые перечислены в этом списке.</param>
		public void UpdateTableMode(bool calculate, bool structure, List<DBWrapper> objects) {
			structure = true;
				((ILockChanged)sd.DBCache.ContentObjectRow).LockChanged();
				// The finally block unlocks change notifications even if rebuilding throws.
				try {
					ObjectBaseList allrows = new ObjectBaseList();
					List<POperTime> periodrows = new List<POperTime>();
					ObjectBaseList toRemove = new ObjectBaseList(sd.PSchedule.DocPlaneRows);
					ObjectBaseList added = new ObjectBaseList();
					ObjectBaseList removed = new ObjectBaseList();
					foreach (Row row in toRemove) {
						// Placeholder rows from an earlier pass are discarded and collected in
						// removed, which is later handed to CreateItems.
						if (row.FlagExist(ObjectFlags.PSheduleReadOnly)) {
							sd.PSchedule.RemoveDocPlaneRow(row, true);
							removed.Add(row);
							continue;
						}
						// A row whose link id is set but whose object did not resolve is skipped:
						// it is neither kept nor removed here.
						if (((dynamic)row).Oper == null && ((IElementWithProperties)row).GetLinkValue("Oper") != Guid.Empty) {
							continue;
						}
						if (((dynamic)row).Izdelie == null && ((IElementWithProperties)row).GetLinkValue("Izdelie") != Guid.Empty) {
							continue;
						}
						ObjectBaseList operTimes = ((dynamic)row).GetOperTimes();
						if ((operTimes == null) || (operTimes.Count == 0)) {
							continue;
						}
						// Rows with status 0 are not carried into the rebuilt table.
						if (((dynamic)row).OperStatus == 0) {
							continue;
						}
						added.Add(row);
					}
					if (structure) {
						int count = 0;
						foreach (PZakaz zakas in sd.Zakazs) {
							if (calculate) {
								zakas.ContentObjectRow.Calculate();
							}
							foreach (PIzdelie izd in zakas.Izdelia) {
								foreach (PIzdPartia pzp in izd.Partias) {
									foreach (POper oper in pzp.Opers) {
										for (int i = 0; i < oper.OperTimes.Count; i++) {
											count++;
											POperTime operTime = oper.OperTimes[i];
											if (operTime.CanShow(sd, form)) {
												// A period is kept if it already has a day plan row
												// or is not both started and completed.
												if ((operTime.DayPlaneRow != null) || !operTime.Started || !operTime.Completed) {
													periodrows.Add(operTime);
												}
											}
										}
									}
								}
							}
						}
						// Periods are grouped per workplace, and each group is ordered by start
						// time so CreateItems receives them chronologically.
						var groups =
							from x in periodrows orderby x.TimeStart group x by x.RabMesto
								into rmg select new { RabMesto = rmg.Key, Rows = from x in rmg orderby x.TimeStart select x };
						foreach (DBObject row in added) {
							tableView.UpdateRow1(row as Row);
						}
						allrows.AddRange(added);
						foreach (var rmgroup in groups) {
							List<POperTime> rows = rmgroup.Rows.ToList();
							// removed is passed along with the group's periods; the returned rows
							// are registered in the schedule and added to the table.
							ObjectBaseList list = tableView.CreateItems(rows, removed);
							foreach (Row row in list) {
								sd.PSchedule.AddDocPlaneRow(row, false, false);
							}
							allrows.AddRange(list);
						}
						//заглушки для пустых рабочих мест
						if (form.ShowEmptyRabMesta) {
							// Only workplaces of the table row's work area are checked; one with
							// no row at all gets a read-only placeholder.
							foreach (PRabMesto rm in sd.RabMesta.Values) {
								bool found = false;
								if (rm.Uchastok == tableView.Row.Uchastok) {
									foreach (dynamic row in allrows) {
										if (row.RabMesto == rm.Row) {
											found = true;
											break;
										}
									}
									if (!found) {
										dynamic row;
										// Placeholders are cached by workplace object id, so later
										// rebuilds reuse the same object instead of creating a new
										// one.
										if (emptyItems.ContainsKey(rm.Row.ObjectId)) {
											row = emptyItems[rm.Row.ObjectId];
										}
										else {
											row = Chapters.DocDayPlane_Row.CreateObject();
										}
										row.RabMesto = rm.Row;
										(row as Row).ReadOnly = true;
										(row as Row).SetFlag(ObjectFlags.Global);
										(row as Row).SetFlag(ObjectFlags.PSheduleReadOnly);
										sd.PSchedule.AddDocPlaneRow(row as Row, false, false);
										allrows.Add(row);
										emptyItems[rm.Row.ObjectId] = row;
									}
								}
							}
						}
						try {
							IEnumerable<IGrouping<object, DBObject>> groups1 = from x in allrows group x by ((dynamic)x).RabMesto into rmg select rmg;
							foreach (IGrouping<object, DBObject> rmg in groups1) {
								List<DBObject> rows = rmg.ToList();
								rows.Sort(CompareDocDayPlaneRows);
								// Within each workplace, rows not completed get 10000, 20000,
								// 30000… in CompareDocDayPlaneRows order; completed rows all get
								// 0.
								int sortIndex = 10000;
								foreach (dynamic row in rows) {
									if (!row.Completed) {
										row.SortIndex = sortIndex;
										sortIndex += 10000;
									}
									else {
										row.SortIndex = 0;
									}
								}
							}
							// Columns are counted before RowSource is assigned, so the auto-filter
							// row is switched on only when the view had no columns yet.
							bool noColumns = grid.Grid.Grid.ColumnView.Columns.Count == 0;
							grid.RowSource = allrows;
							if (noColumns) {
								(grid.Grid.Grid.ColumnView as GridView).OptionsView.ShowAutoFilterRow = true;
							}
						}
						finally {
						}
					}
					else {
						allrows = grid.RowSource as ObjectBaseList;
						grid.RefreshControl();
					}
				}
				finally {
					((ILockChanged)sd.DBCache.ContentObjectRow).UnlockChanged();
				}
		}
	}
}
