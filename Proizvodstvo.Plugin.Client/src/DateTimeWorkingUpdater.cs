/*
 * Rebuilds the register movements of planned and actual work for one calendar day at a time,
 * across three registers: Reg_ZakazCompliting keyed by Zakaz, Podrazd, Uchastok and OperType;
 * Reg_ZakazComplitingUchastok keyed by Zakaz, Podrazd and Uchastok; and
 * Reg_IzdelieNumberCompliting keyed by IzdelieNumber. Update loads the day's existing rows,
 * deletes those dated to another day, zeroes the rest and sorts them into indexed lists of Income
 * and Calculated rows. UpdateZakazData then walks each scheduled order's items, batches and
 * operations and adds time into rows that the GetRegistr*Row helpers find or create. Save writes
 * rows with nonzero time and deletes the rest. The fields carry the day window and these lists
 * from one call to the next, so Update, UpdateZakazData and Save must run in that order for one
 * day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calculation;
using Calculation.Database;
using Calculation.Service;
using Calculation.Forms;
using Proizvodstvo;
using Proizvodstvo.ObjectTypes;
using System.Collections;

namespace Proizvodstvo.Plugin.Client
{
	public class DateTimeWorkingUpdater
	{
		/// <summary>
		/// Midnight of the day being processed; set by Update and used to date every newly created
		/// register row.
		/// </summary>
		DateTime start;
		/// <summary>
		/// Midnight of the following day; the exclusive-looking upper bound of the day window,
		/// though interval checks compare with &lt;= against it.
		/// </summary>
		DateTime end;

		/// <summary>
		/// When true, only the Reg_ZakazComplitingUchastok lists are rebuilt and saved.
		/// </summary>
		bool updateOnlyRegUch = false;
		bool updateIzdeliaNumbers = true;

		/// <summary>
		/// A null value means Update works on every order the scheduler places on the day, plus any
		/// order that already has register rows for it.
		/// </summary>
		ObjectBaseList selZakazs = null;

		/// <summary>
		/// Each list below is recreated and indexed on its key properties in every Update call, so
		/// that FindByProperty in the GetRegistr*Row helpers can locate the row for a key.
		/// </summary>
		ObjectBaseList registrIzdNumbersRows = new ObjectBaseList();
		ObjectBaseList registrZakazRows = new ObjectBaseList();
		ObjectBaseList registrSumZakazRows = new ObjectBaseList();
		ObjectBaseList registrUchRows = new ObjectBaseList();
		ObjectBaseList registrSumUchRows = new ObjectBaseList();

		/// <summary>
		/// Caches sheduler.GetZakazs results per day for the life of the instance, so UpdateAll,
		/// which revisits overlapping days for many orders, queries each day only once.
		/// </summary>
		Dictionary<DateTime, ObjectBaseList> datezakazsDict = new Dictionary<DateTime, ObjectBaseList>();

		public DateTimeWorkingUpdater()
		{
		}

		/// <summary>
		/// UpdateAll needs this constructor: it iterates selZakazs and divides by its Count.
		/// </summary>
		public DateTimeWorkingUpdater(ObjectBaseList zakazs)
		{
			selZakazs = zakazs;
		}

		/// <summary>
		/// Обновить только движения регистра план-факт работ учатков
		/// </summary>
		public bool UpdateOnlyRegistrUchastok
		{
			get { return updateOnlyRegUch; }
			set { updateOnlyRegUch = value; }
		}

		/// <summary>
		/// Обновить движения регистра план-факт работ учатков по изделиям
		/// </summary>
		public bool UpdateIzdeliaNumbers
		{
			get { return updateIzdeliaNumbers; }
			set { updateIzdeliaNumbers = value; }
		}

		/// <summary>
		/// For each selected order, removes all of its Reg_ZakazComplitingUchastok rows, then
		/// recomputes every day from the order's start to its end without loading existing rows, so
		/// only freshly created rows remain.
		/// </summary>
		public void UpdateAll(Task task)
		{
			int itemRecCount = 0;
			foreach (DBObject zakaz in selZakazs)
			{
				itemRecCount++;

				// Deletion comes first because the per-day pass below runs with loadRows false and
				// would otherwise add new rows beside the old ones.
				var regrRowsZ = Query.CreateNormal("SELECT * FROM Reg_ZakazComplitingUchastok WHERE Zakaz = ?", zakaz).LoadRows();
				foreach (ObjectBase row in regrRowsZ)
					row.Delete();

				// Integer percentage; for example, the second of three orders reports 2*100/3 =
				// 66.
				int worked = itemRecCount * 100 / selZakazs.Count;
				task?.ReportProgress(worked, itemRecCount.ToString() + " из " + selZakazs.Count.ToString());

				// Loads scheduling data for this single order, so Zakazs[0] is that order.
				ShedulerData data = ProizvodstvoHandler.Instance.GetSelectedZakazs(new ObjectBaseList(zakaz), true, true);
				PZakaz pZakaz = data.Zakazs[0];

				// пересчитываем для всего отрезка изделий всё время для переработанных заказов
				for (DateTime cdate = pZakaz.TimeStart.Date; cdate <= pZakaz.TimeEnd.Date; cdate = cdate.AddDays(1))
					Update(data, cdate, false, task, false);

				regrRowsZ = Query.CreateNormal("SELECT * FROM Reg_ZakazComplitingUchastok WHERE Zakaz = ?", zakaz).LoadRows();
				// The data is shared by every day of the loop, so it is disposed only after the
				// last day.
				data.Dispose();
			}
		}

		/// <summary>
		/// Entry point for a single day: existing rows are loaded and reused, and orders are loaded
		/// from the database in chunks.
		/// </summary>
		public void Update(DateTime date, bool updateComplitingTime, Task task)
		{
			Update(null, date, updateComplitingTime, task, true);
		}

		void Update(ShedulerData data, DateTime date, bool updateComplitingTime, Task task, bool loadRows)
		{
			// The lock is held for the whole rebuild and always released in the finally block,
			// even when loading or saving throws.
			Calculation.Database.Service.DBMessagesService.Lock(true);

			try
			{
				// Any time of day collapses to the day window; a time of 14:30 gives start at that
				// day's midnight and end at the next midnight.
				start = date.Date;

				end = date.Date.AddDays(1);

				Sheduler sheduler = new Sheduler();

				// With data given, only that data's orders are processed.
				ObjectBaseList zakazs = selZakazs;
				if (data != null)
					zakazs = data.ZakazsRows;

				ObjectBaseList dateZakazsRows = null;
				// The day's scheduled orders decide below which orders reach UpdateZakazData.
				if (datezakazsDict.ContainsKey(start))
					dateZakazsRows = datezakazsDict[start];
				else
				{
					dateZakazsRows = sheduler.GetZakazs(start, end);
					datezakazsDict[start] = dateZakazsRows;
				}

				// если обновление для всех заказов
				if (selZakazs == null)
				{
					zakazs = new ObjectBaseList();
					foreach (DBObject zakaz in dateZakazsRows)
						if (!zakazs.Contains(zakaz))
							zakazs.Add(zakaz);
				}

				ObjectBaseList registrZaklSbRows = null;
				// The order and item-number lists are rebuilt only when those registers are in
				// scope; otherwise Save skips them.
				if (!UpdateOnlyRegistrUchastok)
				{
					registrIzdNumbersRows = new ObjectBaseList();
					registrIzdNumbersRows.Searchable = true;
					registrIzdNumbersRows.AddIndex("IzdelieNumber");

					registrZakazRows = new ObjectBaseList();
					registrZakazRows.Searchable = true;
					registrZakazRows.AddIndex("Zakaz");
					registrZakazRows.AddIndex("Podrazd");
					registrZakazRows.AddIndex("Uchastok");
					registrZakazRows.AddIndex("OperType");

					registrSumZakazRows = new ObjectBaseList();
					registrSumZakazRows.Searchable = true;
					registrSumZakazRows.AddIndex("Zakaz");
					registrSumZakazRows.AddIndex("Podrazd");
					registrSumZakazRows.AddIndex("Uchastok");
					registrSumZakazRows.AddIndex("OperType");

					if (loadRows)
					{
						// Rows in the range whose ItemDate is not this exact day are deleted; the
						// kept ones are zeroed so that recomputed time replaces old totals instead
						// of adding to them.
						registrZaklSbRows = (Part.GetChapter("Reg_IzdelieNumberCompliting") as RegistrChapter).GetRows(null, null, start, end, null);
						foreach (Reg_IzdelieNumberCompliting row in registrZaklSbRows)
						{
							if (row.ItemDate.Date != start)
							{
								LogManager.Add("Delete Reg_IzdelieNumberCompliting " + row.CreationTime.Date.ToShortDateString(), false);
								row.Delete();
							}
							else
							{
								row.T = 0;
								row.Duration = 0;
								// Clearing the flag after zeroing means the reset alone does not
								// mark the row as changed for Save.
								row.IsChanged = false;
								registrIzdNumbersRows.Add(row);
							}
						}

						// Rows dated to this day but created on another day are deleted before the
						// row set for this day is read.
						var rows = Query.CreateNormal("SELECT * FROM Reg_ZakazCompliting WHERE ItemDate = ?", start).LoadRows();
						foreach (ObjectBase row in rows)
						{
							if (row.CreationTime.Date != start.Date)
							{
								LogManager.Add("Delete Reg_ZakazCompliting " + row.CreationTime.Date.ToShortDateString(), false);
								row.Delete();
							}
						}
						
						registrZaklSbRows = (Part.GetChapter("Reg_ZakazCompliting") as RegistrChapter).GetRows(null, null, start, start, null);
						foreach (Reg_ZakazCompliting row in registrZaklSbRows)
						{
							if (row.ItemDate.Date != start)
							{
								LogManager.Add("Delete Reg_ZakazCompliting " + row.ItemDate.Date.ToShortDateString(), false);
								row.Delete();
							}
							else
							{
								row.TPlan = 0;
								row.T = 0;
								row.Duration = 0;
								// In all-orders mode an order that has rows but no schedule on
								// this day is still added, so its rows get recomputed.
								if (selZakazs == null)
								{
									if (!zakazs.Contains(row.Zakaz))
										zakazs.Add(row.Zakaz);
								}
								else
								{
									// For a fixed order set, rows of other orders skip the lists,
									// so Save neither writes nor deletes them.
									if (!zakazs.Contains(row.Zakaz))
										continue;
								}
								row.IsChanged = false;
								// Income rows hold the day's own time and Calculated rows the
								// running total; the two kinds go to separate lists.
								if (row.Type == RegistrRowType.Income)
									registrZakazRows.Add(row);
								if (row.Type == RegistrRowType.Calculated)
									registrSumZakazRows.Add(row);
							}
						}
					}
				}

				registrUchRows = new ObjectBaseList();
				registrUchRows.Searchable = true;
				registrUchRows.AddIndex("Zakaz");
				registrUchRows.AddIndex("Podrazd");
				registrUchRows.AddIndex("Uchastok");

				registrSumUchRows = new ObjectBaseList();
				registrSumUchRows.Searchable = true;
				registrSumUchRows.AddIndex("Zakaz");
				registrSumUchRows.AddIndex("Podrazd");
				registrSumUchRows.AddIndex("Uchastok");

				if (loadRows)
				{
					// Same clean-up as for Reg_ZakazCompliting, but this register is always
					// rebuilt, whatever UpdateOnlyRegistrUchastok says.
					var rows = Query.CreateNormal("SELECT * FROM Reg_ZakazComplitingUchastok WHERE ItemDate = ?", start).LoadRows();
					foreach (ObjectBase row in rows)
					{
						if (row.CreationTime.Date != start.Date)
						{
							LogManager.Add("Delete Reg_ZakazComplitingUchastok " + row.CreationTime.Date.ToShortDateString(), false);
							row.Delete();
						}
					}

					registrZaklSbRows = (Part.GetChapter("Reg_ZakazComplitingUchastok") as RegistrChapter).GetRows(null, null, start, end, null);
					foreach (Reg_ZakazComplitingUchastok row in registrZaklSbRows)
					{
						if (row.ItemDate.Date != start)
						{
							LogManager.Add("Delete Reg_ZakazComplitingUchastok " + row.ItemDate.Date.ToShortDateString(), false);
							row.Delete();
						}
						else
						{
							row.TPlan = 0;
							row.T = 0;
							row.Duration = 0;
							if (selZakazs == null)
							{
								if (!zakazs.Contains(row.Zakaz))
									zakazs.Add(row.Zakaz);
							}
							else
							{
								if (!zakazs.Contains(row.Zakaz))
									continue;
							}
							row.IsChanged = false;
							if (row.Type == RegistrRowType.Income)
								registrUchRows.Add(row);
							if (row.Type == RegistrRowType.Calculated)
								registrSumUchRows.Add(row);
						}
					}
				}

				// Orders not scheduled on this day can still have their completion time refreshed,
				// but only scheduled ones add register time.
				if (data != null)
				{
					List<PZakaz> pZakazs = new List<PZakaz>(data.Zakazs);
					if (pZakazs != null)
						foreach (PZakaz pz in pZakazs)
						{
							if (updateComplitingTime)
								pz.UpdateComplitingTime(false);
							if (dateZakazsRows.Contains(pz.Row))
								UpdateZakazData(pz);
						}
				}
				else
				{
					// Orders are processed in chunks from PartsBy(10). With 25 orders, progress
					// reaches 40, 80 and 100 percent; with none, the loop never runs, so the
					// division is never reached.
					List<DBObjectList> parts = zakazs.PartsBy(10);
					int itemRecCount = 0;
					foreach (DBObjectList part in parts)
					{
						itemRecCount += part.Count;

						int worked = itemRecCount * 100 / zakazs.Count;
						task?.ReportProgress(worked, itemRecCount.ToString() + " из " + zakazs.Count.ToString());

						DateTime startTime = Service.IxsafenDateTime.MinValue;
						DateTime endTime = Service.IxsafenDateTime.MaxTime;

						// Each chunk is loaded over the full time range, so operation times from
						// earlier days are present and can feed the running totals.
						ShedulerData dataz = ProizvodstvoHandler.Instance.GetZakazs(false, true, startTime, endTime, new ObjectBaseList(part), null, false);

						List<PZakaz> pZakazs = new List<PZakaz>(dataz.Zakazs);
						if (pZakazs != null)
							foreach (PZakaz pz in pZakazs)
							{
								if (updateComplitingTime)
									pz.UpdateComplitingTime(false);
								if (dateZakazsRows.Contains(pz.Row))
									UpdateZakazData(pz);
							}

						// Saves content rows changed by UpdateComplitingTime before this chunk's
						// data is disposed.
						dataz.DBCache.ContentObjectRow.Save(false);
						dataz.Dispose();
					}
				}
				// Runs inside the try block, so the lock stays held until all rows are written.
				Save();
			}
			finally
			{
				Calculation.Database.Service.DBMessagesService.Unlock();
			}
		}

		/// <summary>
		/// Saves a row only if it is new or changed and still carries nonzero time; otherwise it
		/// deletes the row. As a result, rows that end the recompute at zero, or that were loaded
		/// but never touched, disappear. The counter is never reset, so each log line shows a
		/// running total.
		/// </summary>
		void Save()
		{
			int saved = 0;

			if (!UpdateOnlyRegistrUchastok)
			{
				LogManager.Add("registrPodrazdRows " + saved.ToString(), true);

				foreach (DBObject row in registrZakazRows)
					if ((row.IsNew || row.IsChanged) && ((dynamic)row).TPlan != 0)
					{
						(row as Reg_ZakazCompliting).Save(false);
						saved++;
					}
					else
						row.Delete();

				LogManager.Add("registrZakazRows " + saved.ToString(), true);

				// Item-number rows are tested on T, because the other registers' TPlan field does
				// not apply to them.
				foreach (DBObject row in registrIzdNumbersRows)
					if ((row.IsNew || row.IsChanged) && ((dynamic)row).T != 0)
					{
						(row as Reg_IzdelieNumberCompliting).Save(false);
						saved++;
					}
					else
						row.Delete();

				LogManager.Add("registrIzdNumbersRows " + saved.ToString(), true);

				foreach (DBObject row in registrSumZakazRows)
					if ((row.IsNew || row.IsChanged) && ((dynamic)row).TPlan != 0)
					{
						(row as Reg_ZakazCompliting).Save(false);
						saved++;
					}
					else
						row.Delete();

				LogManager.Add("registrSumZakazRows " + saved.ToString(), true);
			}

			foreach (DBObject row in registrUchRows)
				if ((row.IsNew || row.IsChanged) && ((dynamic)row).TPlan != 0)
				{
					(row as Reg_ZakazComplitingUchastok).Save(false);
					saved++;
				}
				else
				{
					row.Delete();
				}

			LogManager.Add("registrUchRows " + saved.ToString(), true);

			foreach (DBObject row in registrSumUchRows)
				if ((row.IsNew || row.IsChanged) && ((dynamic)row).TPlan != 0)
				{
					(row as Reg_ZakazComplitingUchastok).Save(false);
					saved++;
				}
				else
				{
					row.Delete();
				}

			LogManager.Add("registrSumUchRows " + saved.ToString(), true);
		}

		/// <summary>
		/// Finds the Income row for the key or creates one dated to start. Later calls with the
		/// same key return the same object, so additions from many operations accumulate in it.
		/// Passing null for Podrazd and Uchastok gives the order-level and Podrazd-level total
		/// rows.
		/// </summary>
		private Reg_ZakazComplitingUchastok GetRegistrUchastokRow(Row zakaz, Row podrazd, Row uchastok)
		{
			Reg_ZakazComplitingUchastok obj = registrUchRows.FindByProperty(new string[] { "Zakaz", "Podrazd", "Uchastok" }, new object[] { zakaz, podrazd, uchastok }).First as Reg_ZakazComplitingUchastok;

			if (obj == null)
			{
				obj = (Part.GetChapter("Reg_ZakazComplitingUchastok") as RegistrChapter).CreateObject(zakaz) as Reg_ZakazComplitingUchastok;
				obj.Uchastok = uchastok;
				obj.Podrazd = podrazd;
				obj.Zakaz = zakaz;
				obj.Date = start;
				obj.Type = RegistrRowType.Income;
				obj.T = 0;
				registrUchRows.Add(obj);
			}

			return obj;
		}

		/// <summary>
		/// Same find-or-create as GetRegistrUchastokRow, but for the Calculated running-total rows
		/// in their own list.
		/// </summary>
		private Reg_ZakazComplitingUchastok GetRegistrSumUchastokRow(Row zakaz, Row podrazd, Row uchastok)
		{
			Reg_ZakazComplitingUchastok obj = registrSumUchRows.FindByProperty(new string[] { "Zakaz", "Podrazd", "Uchastok" }, new object[] { zakaz, podrazd, uchastok }).First as Reg_ZakazComplitingUchastok;

			if (obj == null)
			{
				obj = (Part.GetChapter("Reg_ZakazComplitingUchastok") as RegistrChapter).CreateObject(zakaz) as Reg_ZakazComplitingUchastok;
				obj.Uchastok = uchastok;
				obj.Podrazd = podrazd;
				obj.Zakaz = zakaz;
				obj.Date = start;
				obj.Type = RegistrRowType.Calculated;
				obj.T = 0;
				registrSumUchRows.Add(obj);
			}

			return obj;
		}

		/// <summary>
		/// The new row is created under the item number's parent object and is keyed only by
		/// IzdelieNumber.
		/// </summary>
		private Reg_IzdelieNumberCompliting GetRegistrIzdelieNumberRow(Row izdNumber)
		{
			Reg_IzdelieNumberCompliting obj = registrIzdNumbersRows.FindByProperty(new string[] { "IzdelieNumber" }, new object[] { izdNumber }).First as Reg_IzdelieNumberCompliting;
			if (obj == null)
			{
				obj = (Part.GetChapter("Reg_IzdelieNumberCompliting") as RegistrChapter).CreateObject(izdNumber.ParentObject as Row) as Reg_IzdelieNumberCompliting;
				obj.Date = start;
				obj.IzdelieNumber = izdNumber;
				obj.Type = RegistrRowType.Income;
				obj.T = 0;
				obj.Duration = 0;
				registrIzdNumbersRows.Add(obj);
			}

			return obj;
		}

		/// <summary>
		/// Find-or-create for the four-key Income rows of Reg_ZakazCompliting; the key includes
		/// OperType.
		/// </summary>
		private Reg_ZakazCompliting GetRegistrZakazRow(Row zakaz, Row podrazd, Row uchastok, Row operType)
		{
			Reg_ZakazCompliting obj = registrZakazRows.FindByProperty(new string[] { "Zakaz", "Podrazd", "Uchastok", "OperType" }, new object[] { zakaz, podrazd, uchastok, operType }).First as Reg_ZakazCompliting;

			if (obj == null)
			{
				obj = (Part.GetChapter("Reg_ZakazCompliting") as RegistrChapter).CreateObject(zakaz) as Reg_ZakazCompliting;
				obj.Uchastok = uchastok;
				obj.OperType = operType;
				obj.Podrazd = podrazd;
				obj.Zakaz = zakaz;
				obj.Date = start;
				obj.Type = RegistrRowType.Income;
				obj.T = 0;
				registrZakazRows.Add(obj);
			}

			return obj;
		}

		private Reg_ZakazCompliting GetRegistrSumZakazRow(Row zakaz, Row podrazd, Row uchastok, Row operType)
		{
			Reg_ZakazCompliting obj = registrSumZakazRows.FindByProperty(new string[] { "Zakaz", "Podrazd", "Uchastok", "OperType" }, new object[] { zakaz, podrazd, uchastok, operType }).First as Reg_ZakazCompliting;

			if (obj == null)
			{
				obj = (Part.GetChapter("Reg_ZakazCompliting") as RegistrChapter).CreateObject(zakaz) as Reg_ZakazCompliting;
				obj.Uchastok = uchastok;
				obj.OperType = operType;
				obj.Podrazd = podrazd;
				obj.Zakaz = zakaz;
				obj.Date = start;
				obj.Type = RegistrRowType.Calculated;
				obj.T = 0;
				registrSumZakazRows.Add(obj);
			}

			return obj;
		}

		/// <summary>
		/// Adds each operation of the order into six Reg_ZakazComplitingUchastok rows: Income and
		/// Calculated, at order, Podrazd and Uchastok level. When in scope, it also adds into two
		/// Reg_ZakazCompliting rows.
		/// </summary>
		private void UpdateZakazData(PZakaz zakaz)
		{
			foreach (PIzdelie izd in zakaz.Izdelia)
			{
				if (UpdateIzdeliaNumbers)
				{
					ObjectBaseList izdelieNumbers = ((dynamic)izd.Row).GetIzdelieNumbers();
					foreach (Row izdNumber in izdelieNumbers)
					{
						// Values are assigned, not added, so a number met again overwrites the
						// earlier result.
						dynamic partiaTimes = ((dynamic)izd.Row).GetCompitingTime(izdNumber);
						Reg_IzdelieNumberCompliting regRow = GetRegistrIzdelieNumberRow(izdNumber);
						regRow.Duration = partiaTimes.T;
						regRow.T = partiaTimes.TCreated;
					}
				}

				foreach (PIzdPartia izdPartia in izd.Partias)
					for (int iOp = 0; iOp < izdPartia.CalculatableOpers.Count; ++iOp)
					{
						POper pOp = izdPartia.CalculatableOpers[iOp];
						Row rabMesto = pOp.GetRabMestoCalculated();
						// An operation without a work place, Uchastok or Podrazd is skipped
						// entirely, so it adds no time to any register.
						if (rabMesto != null)
						{
							Row uchastok = (rabMesto as RabMesto).Uchastok;
							if (uchastok != null)
							{
								Row podrazd = ((dynamic)uchastok).Podrazd;
								if (podrazd != null)
								{
									Row operType = pOp.OperType;
									dynamic operTimes = pOp.RabMestoNormaCalculated;
									double pzOperTime = operTimes.TPz;
									double shOperTime = operTimes.TSh;
									// Setup time plus per-piece time for the whole quantity; for
									// example, TPz 10, TSh 2 and Kolvo 5 give 20.
									double timeOne = pzOperTime + shOperTime * pOp.Kolvo;

									double timeCompliting = 0;
									double timeDays = 0;
									double timeDaysOneByOneMode = 0;
									double timeDaysOneByOneModeStart = 0;

									bool startCompliting = false;
									bool endCompliting = false;

									// Only completed intervals count. The two "OneByOne" values
									// become TPz once any completed interval is seen, so setup
									// time is added once per operation, not once per interval.
									foreach (POperTime pOperTime in pOp.OperTimes)
										if (pOperTime != null && pOperTime.Completed)
										{
											timeDaysOneByOneModeStart = pzOperTime;
											timeDaysOneByOneMode = pzOperTime;
											bool startInterval = false;
											bool endInterval = false;
											// An interval counts for the day when it ends by end
											// and ends or starts on or after start; endInterval
											// also takes intervals that ended on earlier days,
											// which feeds the running total.
											startInterval = (pOperTime.TimeStart >= start || pOperTime.TimeEnd >= start) && pOperTime.TimeEnd <= end;
											endInterval = pOperTime.TimeEnd <= end;

											if (endInterval)
												endCompliting = true;
											if (startInterval)
												startCompliting = true;

											if (pOperTime.OperTimeType == POperTime.POperTimeType.Work || pOperTime.OperTimeType == 0x04 /*Queue*/ )
											{
												if (startInterval)
												{
													// Example with TSh 2: two completed Work intervals
													// of Kolvo 3, one ended earlier and one today, give
													// timeDays 6 and timeCompliting 12. With TPz 10,
													// that yields 16 for the Income rows and 22 for the
													// Calculated rows.
													timeDays += shOperTime * pOperTime.Kolvo;
												}

												if (endInterval)
													timeCompliting += shOperTime * pOperTime.Kolvo;
											}
										}

									double timeComplitingTmp1 = timeDaysOneByOneModeStart + timeDays;
									double timeComplitingTmp2 = timeDaysOneByOneMode + timeCompliting;

									Reg_ZakazComplitingUchastok regZUT = GetRegistrUchastokRow(zakaz.Row, null, null);
									Reg_ZakazComplitingUchastok regZUP = GetRegistrUchastokRow(zakaz.Row, podrazd, null);
									Reg_ZakazComplitingUchastok regZU = GetRegistrUchastokRow(zakaz.Row, podrazd, uchastok);
									Reg_ZakazComplitingUchastok sumRegZUT = GetRegistrSumUchastokRow(zakaz.Row, null, null);
									Reg_ZakazComplitingUchastok sumRegZUP = GetRegistrSumUchastokRow(zakaz.Row, podrazd, null);
									Reg_ZakazComplitingUchastok sumRegZU = GetRegistrSumUchastokRow(zakaz.Row, podrazd, uchastok);

									if (startCompliting)
									{
										regZUT.TPlan += timeComplitingTmp1;
										regZUP.TPlan += timeComplitingTmp1;
										regZU.TPlan += timeComplitingTmp1;
									}

									if ((startCompliting | endCompliting))
									{
										sumRegZUT.TPlan += timeComplitingTmp2;
										sumRegZUP.TPlan += timeComplitingTmp2;
										sumRegZU.TPlan += timeComplitingTmp2;
									}

									// Duration is added even when no interval touched the day.
									// Such rows keep TPlan zero, however, and Save deletes them.
									regZUT.Duration += timeOne;
									regZUP.Duration += timeOne;
									regZU.Duration += timeOne;
									sumRegZUT.Duration += timeOne;
									sumRegZUP.Duration += timeOne;
									sumRegZU.Duration += timeOne;

									// Same split as above, at OperType detail: Income receives the
									// day's time and Calculated the running total.
									if (!UpdateOnlyRegistrUchastok)
									{
										Reg_ZakazCompliting regZT = GetRegistrZakazRow(zakaz.Row, podrazd, uchastok, operType);
										Reg_ZakazCompliting sumRegZT = GetRegistrSumZakazRow(zakaz.Row, podrazd, uchastok, operType);
										if (startCompliting)
										{
											regZT.TPlan += timeComplitingTmp1;
										}

										if (startCompliting | endCompliting)
										{
											sumRegZT.TPlan += timeComplitingTmp2;
										}

										regZT.Duration += timeOne;
										sumRegZT.Duration += timeOne;
									}
								}
							}
						}
					}
			}
		}
	}
}
