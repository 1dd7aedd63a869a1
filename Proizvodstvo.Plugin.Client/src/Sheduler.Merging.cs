/*
 * Part of the Sheduler class. It takes the slices an operation was given on each workplace in the
 * first scheduling pass and joins them into fewer, larger operation times. AfterFirstCalculateOper
 * closes a workplace, puts it to sleep, and waits until every workplace of the operation is
 * closed. It then wakes them all and calls MergeOpers. MergeOpers picks how many workplaces to
 * keep, hands them items up to the required quantity, and folds runs of items into POperTime
 * records. The Get_* helpers read per-operation options and fall back to the SO.PrioretetDict
 * entry for the operation's MaxPrioretet when the option holds its "inherit" value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Calculation.Database;
using DevExpress.XtraEditors;
using Proizvodstvo.Enums;
using Proizvodstvo.Plugin.Client.Shedule;

namespace Proizvodstvo.Plugin.Client
{
	public partial class Sheduler
	{
		/// <summary>
		/// Works on POperTime slices rather than OperItem. Slices are pulled off curOper and
		/// collected per workplace. FindFirstMergedOperTime then hands them out one at a time until
		/// their Kolvo reaches num. Each workplace's runs are folded and added back.
		/// </summary>
		private void MergeOpersOld(Proizvodstvo.Plugin.Client.POper curOper)
		{
			System.Collections.Generic.List<Proizvodstvo.Plugin.Client.POper.Step1RabMestoClass> list = System.Linq.Enumerable.ToList<Proizvodstvo.Plugin.Client.POper.Step1RabMestoClass>(curOper.Step1RabMesta.Values);
			System.Collections.Generic.Dictionary<Proizvodstvo.Plugin.Client.PRabMesto, System.Collections.Generic.List<Proizvodstvo.Plugin.Client.POperTime>> dictionary = new System.Collections.Generic.Dictionary<Proizvodstvo.Plugin.Client.PRabMesto, System.Collections.Generic.List<Proizvodstvo.Plugin.Client.POperTime>>();
			System.Collections.Generic.Dictionary<Proizvodstvo.Plugin.Client.PRabMesto, System.Collections.Generic.List<Proizvodstvo.Plugin.Client.POperTime>> dictionary2 = new System.Collections.Generic.Dictionary<Proizvodstvo.Plugin.Client.PRabMesto, System.Collections.Generic.List<Proizvodstvo.Plugin.Client.POperTime>>();
			int num = 0;
			foreach (Proizvodstvo.Plugin.Client.POper.Step1RabMestoClass current in list)
			{
				int num2 = 0;
				Proizvodstvo.Plugin.Client.PRabMesto mesto = current.Mesto;
				dictionary2[mesto] = new System.Collections.Generic.List<Proizvodstvo.Plugin.Client.POperTime>();
				dictionary[mesto] = new System.Collections.Generic.List<Proizvodstvo.Plugin.Client.POperTime>();
				System.Collections.Generic.List<Proizvodstvo.Plugin.Client.POperTime> value = new System.Collections.Generic.List<Proizvodstvo.Plugin.Client.POperTime>();
				dictionary[mesto] = value;
				// Each temp slice is removed from curOper as it is collected, so only the merged
				// records are added back later.
				foreach (Proizvodstvo.Plugin.Client.POperTime current2 in curOper.GetTempOperTimes1(mesto))
				{
					value.Add(current2);
					num2 += current2.Kolvo;
					curOper.RemoveOperTime(current2);
				}
				num = num2;
			}
			if (num > 0)
			{
				int num3 = 0;
				// The loop stops only when num3 reaches num. It counts whole slices, so the total
				// handed out can pass num.
				while (num3 < num)
				{
					System.Nullable<System.Collections.Generic.KeyValuePair<Proizvodstvo.Plugin.Client.PRabMesto, System.Collections.Generic.List<Proizvodstvo.Plugin.Client.POperTime>>> nullable = this.FindFirstMergedOperTime(dictionary);
					if (nullable.HasValue)
					{
						System.Collections.Generic.KeyValuePair<Proizvodstvo.Plugin.Client.PRabMesto, System.Collections.Generic.List<Proizvodstvo.Plugin.Client.POperTime>> value = nullable.Value;
						Proizvodstvo.Plugin.Client.POperTime pOperTime = value.Value[0];
						dictionary2[value.Key].Add(pOperTime);
						value.Value.RemoveAt(0);
						num3 += pOperTime.Kolvo;
					}
				}
				num = 0;
				foreach (System.Collections.Generic.KeyValuePair<Proizvodstvo.Plugin.Client.PRabMesto, System.Collections.Generic.List<Proizvodstvo.Plugin.Client.POperTime>> current3 in dictionary2)
				{
					// Trailing slices with OperTimeType 1 are dropped from the end of each
					// workplace's list. The scan stops at the first slice of any other type.
					for (int num4 = current3.Value.Count - 1; num4 >= 0; num4--)
					{
						Proizvodstvo.Plugin.Client.POperTime pOperTime2 = current3.Value[num4];
						if (pOperTime2.OperTimeType == 1)
						{
							current3.Value.RemoveAt(num4);
						}
						else
						{
							break;
						}
					}
					if (current3.Value.Count > 0)
					{
						Proizvodstvo.Plugin.Client.POperTime pOperTime3 = current3.Value[0];
						int num6 = 0;
						for (int i = 0; i < current3.Value.Count; i++)
						{
							Proizvodstvo.Plugin.Client.POperTime pOperTime4 = null;
							if (i != current3.Value.Count - 1)
							{
								pOperTime4 = current3.Value[i + 1];
							}
							// A run ends when the next slice is missing or differs in TimeStart
							// date, Smena or OperTimeType. Each run's slices j = num6+1..i are
							// folded into its first slice, which takes the summed Kolvo and Length
							// and the last TimeEnd.
							if (pOperTime4 == null || pOperTime3.TimeStart.Date != pOperTime4.TimeStart.Date || pOperTime4.Smena != pOperTime3.Smena || pOperTime4.OperTimeType != pOperTime3.OperTimeType)
							{
								for (int j = num6 + 1; j <= i; j++)
								{
									Proizvodstvo.Plugin.Client.POperTime pOperTime5 = current3.Value[j];
									pOperTime3.Kolvo += pOperTime5.Kolvo;
									pOperTime3.TimeEnd = pOperTime5.TimeEnd;
									pOperTime3.Length += pOperTime5.Length;
								}
								num += pOperTime3.Kolvo;
								curOper.AddOperTime(pOperTime3, true, true);
								pOperTime3 = pOperTime4;
								num6 = i + 1;
							}
						}
					}
					if (current3.Key.OperTimes.Count > 0)
					{
						// Step1Last is set to the end of the last time now on the workplace, so
						// the next scheduling step starts from the merged result.
						current3.Key.Step1Last = current3.Key.OperTimes[current3.Key.OperTimes.Count - 1].TimeEnd;
					}
				}
			}
		}
		/// <summary>
		/// Only workplaces already marked Closed take part. Items are taken from each, the number
		/// of workplaces kept is worked out, and items are handed out until num units are accepted.
		/// The result is folded into POperTime records via CreateOperTime.
		/// </summary>
		private void MergeOpers(Proizvodstvo.Plugin.Client.POper curOper)
		{
			System.Collections.Generic.List<Proizvodstvo.Plugin.Client.POper.Step1RabMestoClass> list = System.Linq.Enumerable.ToList<Proizvodstvo.Plugin.Client.POper.Step1RabMestoClass>(System.Linq.Enumerable.Where<Proizvodstvo.Plugin.Client.POper.Step1RabMestoClass>(curOper.Step1RabMesta.Values, (Proizvodstvo.Plugin.Client.POper.Step1RabMestoClass x) => x.Closed));
			System.Collections.Generic.Dictionary<Proizvodstvo.Plugin.Client.PRabMesto, Sheduler.MergeRabMestoClass> dictionary = new System.Collections.Generic.Dictionary<Proizvodstvo.Plugin.Client.PRabMesto, Sheduler.MergeRabMestoClass>();
			System.Collections.Generic.Dictionary<Proizvodstvo.Plugin.Client.PRabMesto, System.Collections.Generic.List<Proizvodstvo.Plugin.Client.OperItem>> dictionary2 = new System.Collections.Generic.Dictionary<Proizvodstvo.Plugin.Client.PRabMesto, System.Collections.Generic.List<Proizvodstvo.Plugin.Client.OperItem>>();
			int num = 0;
			// When the next-operation mode is ПередачаПартиями, every item is added as its own
			// record and no runs are merged (see flag in the run test below).
			bool flag = this.Get_NextOper(curOper) == Proizvodstvo.Enums.Enum_NextOper.ПередачаПартиями;
			System.Collections.Generic.List<Proizvodstvo.Plugin.Client.CreatedCount> list2 = new System.Collections.Generic.List<Proizvodstvo.Plugin.Client.CreatedCount>();
			// TempCreatedCount acts as a queue of batches. num3 is the quantity of the current
			// batch. dateTime is the earliest TimeStart an item may have and still be accepted.
			// The first batch is taken off the queue here.
			bool flag2 = curOper.TempCreatedCount != null && curOper.TempCreatedCount.Count > 0;
			double num2 = 0.0;
			double num3 = 0.0;
			System.DateTime dateTime = System.DateTime.MinValue;
			if (flag2 && curOper.TempCreatedCount.Count > 0)
			{
				list2.AddRange(curOper.TempCreatedCount);
				num3 = list2[0].Count;
				if (dateTime < list2[0].Time)
				{
					dateTime = list2[0].Time;
				}
				list2.RemoveAt(0);
			}
			// num4 is the divisor in the workplace-count formula below.
			double num4 = 2.0;
			int num5 = 0;
			foreach (Proizvodstvo.Plugin.Client.POper.Step1RabMestoClass current in list)
			{
				int num6 = 0;
				Proizvodstvo.Plugin.Client.PRabMesto mesto = current.Mesto;
				dictionary2[mesto] = new System.Collections.Generic.List<Proizvodstvo.Plugin.Client.OperItem>();
				Sheduler.MergeRabMestoClass mergeRabMestoClass = new Sheduler.MergeRabMestoClass(mesto);
				dictionary[mesto] = mergeRabMestoClass;
				System.Collections.Generic.List<Proizvodstvo.Plugin.Client.OperItem> items = mergeRabMestoClass.Items;
				foreach (Proizvodstvo.Plugin.Client.OperItem current2 in curOper.GetOperItems(mesto))
				{
					items.Add(current2);
					num6 += current2.Kolvo;
				}
				mergeRabMestoClass.Tpz = curOper.GetTPz(mesto);
				mergeRabMestoClass.TSh = curOper.GetTSh(mesto);
				if (items.Count > 0)
				{
					mergeRabMestoClass.TimeEnd = items[items.Count - 1].TimeEnd;
				}
				curOper.RemoveTempOperItems(mesto);
				num = num6;
				num5 = list.Count;
				// num5 is the number of workplaces to keep. It is 1 when workplace priority is off
				// or the whole operation is short (TSh × Kolvo under 60). Otherwise it is
				// (int)(TSh × quantity / Tpz / 2) + 1. For example, TSh 3, quantity 100 and Tpz 50
				// give 300/50/2 = 3, so num5 is 4. With Tpz 0 it stays at list.Count. num5 is
				// reassigned on every pass, so the last workplace's values decide it.
				if (this.SO.RabMestoPrioretet == 0 || curOper.GetTSh(mesto) * (double)curOper.Kolvo < 60.0)
				{
					num5 = 1;
				}
				else
				{
					if (mergeRabMestoClass.Tpz > 0.0)
					{
						num5 = (int)(mergeRabMestoClass.TSh * (double)num6 / mergeRabMestoClass.Tpz / num4) + 1;
					}
				}
			}
			// A RabMestoKolvo of -1 means no limit. Any other value caps num5.
			int num7 = this.Get_RabMestoKolvo(curOper);
			if (num7 != -1 && num7 < num5)
			{
				num5 = num7;
			}
			System.Collections.Generic.List<Sheduler.MergeRabMestoClass> list3 = null;
			// Forward scheduling keeps the workplaces that finish earliest. Backward scheduling
			// keeps those that finish latest. The rest are dropped from both dictionaries and
			// receive no items.
			if (!this.SO.Backward)
			{
				list3 = System.Linq.Enumerable.ToList<Sheduler.MergeRabMestoClass>(System.Linq.Enumerable.OrderBy<Sheduler.MergeRabMestoClass, System.DateTime>(dictionary.Values, (Sheduler.MergeRabMestoClass x) => x.TimeEnd));
			}
			else
			{
				list3 = System.Linq.Enumerable.ToList<Sheduler.MergeRabMestoClass>(System.Linq.Enumerable.OrderByDescending<Sheduler.MergeRabMestoClass, System.DateTime>(dictionary.Values, (Sheduler.MergeRabMestoClass x) => x.TimeEnd));
			}
			int num8 = 0;
			foreach (Sheduler.MergeRabMestoClass current3 in list3)
			{
				if (num8 >= num5)
				{
					dictionary.Remove(current3.Mesto);
					dictionary2.Remove(current3.Mesto);
				}
				num8++;
			}
			if (num > 0)
			{
				int num9 = 0;
				while (num9 < num)
				{
					// The loop ends once num units are accepted or FindFirstMergedOperItem finds
					// nothing left to give.
					System.Nullable<System.Collections.Generic.KeyValuePair<Proizvodstvo.Plugin.Client.PRabMesto, Sheduler.MergeRabMestoClass>> nullable = this.FindFirstMergedOperItem(dictionary);
					if (!nullable.HasValue)
					{
						break;
					}
					System.Collections.Generic.KeyValuePair<Proizvodstvo.Plugin.Client.PRabMesto, Sheduler.MergeRabMestoClass> value = nullable.Value;
					Proizvodstvo.Plugin.Client.OperItem operItem = value.Value.Items[0];
					value.Value.Items.RemoveAt(0);
					// An item starting before the current batch time is taken off its source but
					// not added to the output, so it is discarded.
					if (operItem.TimeStart >= dateTime)
					{
						dictionary2[value.Key].Add(operItem);
						num9 += operItem.Kolvo;
						if (flag2)
						{
							num2 += (double)operItem.Kolvo;
							// Once the accepted quantity reaches the batch size and more batches
							// remain, the next batch starts. Its count becomes the new target, the
							// counter resets, and dateTime moves forward to the batch time if that
							// is later.
							if (num2 >= num3 && flag2 && list2.Count > 0)
							{
								num3 = (double)list2[0].Count;
								num2 = 0.0;
								if (dateTime < list2[0].Time)
								{
									dateTime = list2[0].Time;
								}
								list2.RemoveAt(0);
							}
						}
					}
				}
				num = 0;
				using (System.Collections.Generic.Dictionary<Proizvodstvo.Plugin.Client.PRabMesto, System.Collections.Generic.List<Proizvodstvo.Plugin.Client.OperItem>>.Enumerator enumerator5 = dictionary2.GetEnumerator())
				{
					while (enumerator5.MoveNext())
					{
						System.Collections.Generic.KeyValuePair<Proizvodstvo.Plugin.Client.PRabMesto, System.Collections.Generic.List<Proizvodstvo.Plugin.Client.OperItem>> current4 = enumerator5.Current;
						for (int num10 = current4.Value.Count - 1; num10 >= 0; num10--)
						{
							Proizvodstvo.Plugin.Client.OperItem operItem2 = current4.Value[num10];
							if (operItem2.ItemType == 1)
							{
								current4.Value.RemoveAt(num10);
							}
							else
							{
								break;
							}
						}
						if (current4.Value.Count > 0)
						{
							Proizvodstvo.Plugin.Client.OperItem operItem3 = current4.Value[0];
							int num12 = 0;
							for (int i = 0; i < current4.Value.Count; i++)
							{
								Proizvodstvo.Plugin.Client.OperItem operItem4 = null;
								if (i != current4.Value.Count - 1)
								{
									operItem4 = current4.Value[i + 1];
								}
								// This uses the same run test as the old merge. For example, take
								// A(day 1, shift 1, Kolvo 5), B(day 1, shift 1, Kolvo 3) and C(day
								// 1, shift 2, Kolvo 4). At i=1 the shift changes, so A becomes
								// Kolvo 8 with B's TimeEnd. At i=2 C is added alone. Length is not
								// summed here.
								if (operItem4 == null || flag || operItem3.TimeStart.Date != operItem4.TimeStart.Date || operItem4.Smena != operItem3.Smena || operItem4.ItemType != operItem3.ItemType)
								{
									for (int j = num12 + 1; j <= i; j++)
									{
										Proizvodstvo.Plugin.Client.OperItem operItem5 = current4.Value[j];
										operItem3.Kolvo += operItem5.Kolvo;
										operItem3.TimeEnd = operItem5.TimeEnd;
									}
									num += operItem3.Kolvo;
									Proizvodstvo.Plugin.Client.POperTime oper = this.CreateOperTime(curOper, operItem3);
									curOper.AddOperTime(oper, true, true);
									operItem3 = operItem4;
									num12 = i + 1;
								}
							}
						}
						if (current4.Key.OperTimes.Count > 0)
						{
							Proizvodstvo.Plugin.Client.POperTime pOperTime = current4.Key.OperTimes[current4.Key.OperTimes.Count - 1];
							current4.Key.Step1Last = pOperTime.TimeEnd;
							// LastAffected is set to the workplace's final operation time along
							// with Step1Last.
							current4.Key.LastAffected = pOperTime;
						}
					}
				}
			}
		}
		/// <summary>
		/// The body is empty, so a call has no effect.
		/// </summary>
		private void ListenWaitDictionaryOld(Proizvodstvo.Plugin.Client.PRabMesto mesto, Proizvodstvo.Plugin.Client.POper curOper, System.DateTime curTime)
		{
		}
		/// <summary>
		/// Called after the first pass of curOper on a workplace. With several workplaces, each one
		/// sleeps once closed, and the merge runs only when the last one closes. A single workplace
		/// merges at once. The Closed flag must be set before MergeOpers, which reads only closed
		/// workplaces.
		/// </summary>
		private void AfterFirstCalculateOper(Proizvodstvo.Plugin.Client.PRabMesto mesto, Proizvodstvo.Plugin.Client.POper curOper, System.DateTime curTime)
		{
			if (curOper.Step1RabMesta.ContainsKey(mesto))
			{
				Proizvodstvo.Plugin.Client.POper.Step1RabMestoClass step1RabMestoClass = curOper.Step1RabMesta[mesto];
				if (step1RabMestoClass != null)
				{
					if (curOper.Step1RabMesta.Count > 1)
					{
						step1RabMestoClass.Closed = true;
						step1RabMestoClass.Mesto.Sleep = true;
						bool flag2 = true;
						foreach (Proizvodstvo.Plugin.Client.POper.Step1RabMestoClass current2 in curOper.Step1RabMesta.Values)
						{
							// Every workplace of the operation records curOper in SleepBy,
							// including ones not yet closed.
							current2.Mesto.SleepBy = curOper;
							if (!current2.Closed)
							{
								flag2 = false;
							}
						}
						if (flag2)
						{
							foreach (Proizvodstvo.Plugin.Client.POper.Step1RabMestoClass current3 in curOper.Step1RabMesta.Values)
							{
								// Sleep and SleepBy are cleared before merging, so all workplaces
								// are free again after the operation's times are placed.
								current3.Mesto.Sleep = false;
								current3.Mesto.SleepBy = null;
							}
							this.MergeOpers(curOper);
							foreach (Proizvodstvo.Plugin.Client.POper.Step1RabMestoClass current4 in curOper.Step1RabMesta.Values)
							{
								current4.Closed = true;
							}
						}
					}
					else
					{
						curOper.Step1RabMesta[mesto].Closed = true;
						this.MergeOpers(curOper);
					}
				}
			}
		}
		/// <summary>
		/// With no PSchedule, the count comes from PSbor's count cut to an int when includeSbor is
		/// set and PSbor exists. Otherwise it is oper.Kolvo. With a PSchedule, the call is handed
		/// on to it.
		/// </summary>
		public int GetCount1(Proizvodstvo.Plugin.Client.POper oper, bool includeSbor)
		{
			if (this.SD.PSchedule == null)
			{
				if (oper.PSbor != null && includeSbor)
				{
					return (int)oper.PSbor.GetCount();
				}
				return oper.Kolvo;
			}
			else
				return this.SD.PSchedule.GetCount1(oper);
		}
		/// <summary>
		/// ИзОбщегоПорядка means the value comes from the priority options for MaxPrioretet. If no
		/// entry exists, that enum value is returned unchanged.
		/// </summary>
		public Proizvodstvo.Enums.Enum_StartOper Get_StartOper(Proizvodstvo.Plugin.Client.POper oper)
		{
			Proizvodstvo.Enums.Enum_StartOper enum_StartOper = (Proizvodstvo.Enums.Enum_StartOper)oper.POperOptions.StartOper;
			if (enum_StartOper == Proizvodstvo.Enums.Enum_StartOper.ИзОбщегоПорядка)
			{
				Proizvodstvo.Plugin.Client.Shedule.PrioretetOptions prioretetOptions = null;
				if (this.SO.PrioretetDict.TryGetValue(oper.MaxPrioretet, out prioretetOptions))
				{
					enum_StartOper = prioretetOptions.StartOper;
				}
			}
			return enum_StartOper;
		}
		public bool Get_CanSplitOper(Proizvodstvo.Plugin.Client.POper oper)
		{
			return oper.POperOptions.CanSplitOper;
		}
		/// <summary>
		/// Стандартная defers to the priority options in the same way as Get_StartOper. MergeOpers
		/// uses the result to decide whether runs may be merged.
		/// </summary>
		public Proizvodstvo.Enums.Enum_NextOper Get_NextOper(Proizvodstvo.Plugin.Client.POper oper)
		{
			Proizvodstvo.Enums.Enum_NextOper enum_NextOper = (Proizvodstvo.Enums.Enum_NextOper)oper.POperOptions.NextOper;
			if (enum_NextOper == Proizvodstvo.Enums.Enum_NextOper.Стандартная)
			{
				Proizvodstvo.Plugin.Client.Shedule.PrioretetOptions prioretetOptions = null;
				if (this.SO.PrioretetDict.TryGetValue(oper.MaxPrioretet, out prioretetOptions))
				{
					enum_NextOper = prioretetOptions.NextOper;
				}
			}
			return enum_NextOper;
		}
		/// <summary>
		/// A value of -1 means inherit from the priority options. If the priority has no entry, -1
		/// is returned and MergeOpers applies no workplace cap.
		/// </summary>
		public int Get_RabMestoKolvo(Proizvodstvo.Plugin.Client.POper oper)
		{
			int num = oper.POperOptions.RabMestoKolvo;
			if (num == -1)
			{
				Proizvodstvo.Plugin.Client.Shedule.PrioretetOptions prioretetOptions = null;
				if (this.SO.PrioretetDict.TryGetValue(oper.MaxPrioretet, out prioretetOptions))
				{
					num = prioretetOptions.RabMestoCount;
				}
			}
			return num;
		}
		/// <summary>
		/// Uses the batch's own Kolvo unless a PSchedule exists, in which case the call is handed
		/// on to it.
		/// </summary>
		public int GetCount1(Proizvodstvo.Plugin.Client.PIzdPartia partia)
		{
			if (this.SD.PSchedule == null)
				return partia.Kolvo;
			else
				return this.SD.PSchedule.GetCount1(partia);
		}
	}
}
