/*
 * Builds OperItem lists that place a POper's remaining Kolvo, plus an optional TPz span, on one
 * PRabMesto. It walks a WorkCalendar day by day, forward or backward as SO.Backward says, and
 * keeps clear of the intervals passed in as operTimes. CreateItems returns a list, which may be
 * empty, or null when the work cannot be placed inside the bound or there is nothing to place, and
 * it reports through lastItemEnd the furthest boundary reached. CompleteOper passes a completed
 * count to linked child PIzdelie, or to the nearest usable preceding POper, through
 * GetCompletedDateTime. AddNextOpersToRabMesta and GetSelRabMesta pick candidate PRabMesto entries
 * for operations and register each operation on them, which fills Step1RabMesta, StartOnStep1 and
 * InSelectedOpers; the two FindFirst helpers return the dictionary entry whose first list element
 * starts earliest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calculation.Database;
using System.Diagnostics;
using Service;
using Proizvodstvo.Enums;
using System.Collections.Concurrent;
using Proizvodstvo.Plugin.Client.Shedule;
using Proizvodstvo.Plugin.Server;

namespace Proizvodstvo.Plugin.Client
{
    public partial class Sheduler
    {

        #region CreateItems

        /// <summary>
        /// Forward planning needs end after start and backward planning needs end before start.
        /// operTimes are intervals that new items must not overlap. When useTPz has a value it
        /// replaces the computed decision on whether to place a TPz span. A null result means
        /// nothing was placed: items are built into a local list and that list is dropped as soon
        /// as any item would cross end.
        /// </summary>
        private List<OperItem> CreateItems(PIzdPartia izd, POper oper, PRabMesto rabMesto, WorkCalendar c, DateTime start, DateTime end, List<POperTime> operTimes, out DateTime lastItemEnd, bool? useTPz)
        {
            bool bw = SO.Backward;
            // By De Morgan this is true when Step1RabMesta holds more than one entry and
            // RabMestoPrioretet is Same, when Get_NextOper is anOperVseKotorieNaTomZhe, or when
            // Get_StartOper is osAvtomatOzhidaet. When true, the forward placement puts at most
            // one unit in each item and the backward placement asks for exactly one unit per item.
            var needSplitRabMesta = !((oper.Step1RabMesta.Count <= 1 || SO.RabMestoPrioretet != RabMestoPrioretetEnum.Same) && Get_NextOper(oper) != Enum_NextOper.anOperVseKotorieNaTomZhe) || Get_StartOper(oper) == Enum_StartOper.osAvtomatOzhidaet;
            // An out parameter must be set on every path, so the early returns below all report
            // lastItemEnd equal to start.
            lastItemEnd = start;
            if (izd.Cooperated)
                return null;
            if (izd.DontCreate)
                return null;
            // The check is made on the calendar's DefaultItem only, so it rejects the whole
            // calendar and not a single day.
            if (c.DefaultItem.Holiday || c.DefaultItem.Celebration)
                return null;
            // The range must be non-empty in the planning direction. For example, a forward call
            // with start equal to end returns null at once.
            if (!bw)
            {
                if (end <= start)
                    return null;
            }
            else
            {
                if (end >= start)
                    return null;
            }
            // ots gathers every non-temporary time of the operation on any rabMesto, plus
            // temporary ones on this rabMesto; it is only used to total the Kolvo already done.
            // ots2 keeps just this rabMesto's entries; it feeds lastItemEnd and the trailing time
            // totals. Non-temporary entries are matched by Row reference, while temporary ones are
            // matched by ObjectId.
            List<POperTime> ots = new List<POperTime>();

            List<POperTime> ots2 = new List<POperTime>();
            foreach (POperTime ot in oper.OperTimes)
            {
                if (!ot.TempCalculated)
                {
                    if (ot.RabMesto == rabMesto.Row)
                        ots2.Add(ot);
                    ots.Add(ot);
                }
                else
                {
                    if (ot.RabMesto != null && ot.RabMesto.ObjectId == rabMesto.Row.ObjectId)
                    {
                        ots2.Add(ot);
                        ots.Add(ot);
                    }
                }
            }

            TimeSpan totalTime = TimeSpan.Zero;
            TimeSpan totalTimeTz = TimeSpan.Zero;
            // Sums working time over the unbroken run of Work entries at the tail of ots2. For
            // example, a tail of Relax, Work 20 min, Work 10 min gives 30 min, and the Relax stops
            // the scan.
            for (int i = ots2.Count - 1; i >= 0; i--)
            {
                POperTime ot = ots2[i];
                if (ot.OperTimeType == POperTime.POperTimeType.Work)
                {
                    totalTime += c.GetWorkingTime(ot.TimeStart, ot.TimeEnd);
                }
                else
                {
                    break;
                }
            }
            // This is an assignment, not a sum. After the loop it holds the working time of the
            // earliest entry in the trailing run of zero-Kolvo WorkNoRelax entries, and it is zero
            // when the last entry is anything else.
            for (int i = ots2.Count - 1; i >= 0; i--)
            {
                POperTime ot = ots2[i];
                if (ot.OperTimeType == POperTime.POperTimeType.WorkNoRelax && ot.Kolvo == 0)
                {
                    totalTimeTz = c.GetWorkingTime(ot.TimeStart, ot.TimeEnd);
                }
                else
                {
                    break;
                }
            }

            // By default the TPz span is placed only when this rabMesto has a non-zero TPz and no
            // Work time was recorded at the tail, so it is not placed again after work has begun.
            bool useTpz = oper.GetTPz(rabMesto) != 0 && totalTime == TimeSpan.Zero;
            if (useTPz.HasValue)
                useTpz = useTPz.Value;
            TimeSpan ostPlan = TimeSpan.Zero;
            double tpzMinutes = oper.GetTPz(rabMesto);
            // The TPz value is scaled by the rabMesto's work coefficient. For example, 30 with a
            // coefficient of 1.5 becomes 20.
            tpzMinutes = tpzMinutes / rabMesto.GetWorkCoef();
            if (useTpz)
            {
                ostPlan = IxsafenDateTime.GetTimeSpan((tpzMinutes));
            }
            // A PSbor's TPz replaces the scaled value and is not divided by the coefficient.
            if (useTpz && oper.PSbor != null)
                ostPlan = IxsafenDateTime.GetTimeSpan(oper.PSbor.GetTPz(rabMesto));
            // A zero span turns the TPz placement off, even when useTPz forced it on.
            if (ostPlan == TimeSpan.Zero)
            {
                useTpz = false;
            }

            // In the storon case there is no unit-by-unit placement. At most one item covering the
            // whole count is produced, and the method always returns right after that block.
            bool storon = oper.IsStoron || rabMesto.IsCommon;

            TimeSpan ost = TimeSpan.Zero;
            if (!storon)
            {
                // Per-unit span: the TSh divided by the same work coefficient.
                ost = IxsafenDateTime.GetTimeSpan(oper.GetTSh(rabMesto) / rabMesto.GetWorkCoef());
            }
            else
            {
                // Values under 60 are multiplied by 60, and any TPz is added multiplied by 24*60.
                // For example, TSh 2 with TPz 1 gives 120 + 1440 = 1560 before conversion.
                double gph = oper.GetTSh(rabMesto);
                if (gph < 60)
                    gph = gph * 60;
                if (tpzMinutes != 0)
                    gph = gph + tpzMinutes * 24 * 60;
                ost = IxsafenDateTime.GetTimeSpan(gph);
            }
            // A PSbor's TSh replaces the per-unit span, again without the coefficient.
            if (oper.PSbor != null)
                ost = IxsafenDateTime.GetTimeSpan(oper.PSbor.GetTSh(rabMesto));
            // With neither a TPz span nor a per-unit span there is nothing to lay out in time.
            if (ostPlan == TimeSpan.Zero && ost == TimeSpan.Zero)
                return null;
            List<OperItem> result = new List<OperItem>();
            double count = 0;

            lastItemEnd = start;

            // totalcount is the target Kolvo from GetCount1; count below starts from what is
            // already recorded, and the loop places the difference.
            int totalcount = GetCount1(oper, true);
            if (totalcount == 0)
            {
                return null;
            }

            // count becomes the Kolvo already recorded for the operation. lastItemEnd moves to the
            // latest end (forward) or earliest start (backward) among this rabMesto's times, so
            // the caller sees where earlier work on this rabMesto stopped.
            if (!storon)
            {
                foreach (POperTime wot in ots)
                {
                    count += wot.Kolvo;
                }
                foreach (POperTime wot in ots2)
                {
                    if (!bw)
                    {
                        if (wot.TimeEnd > lastItemEnd)
                            lastItemEnd = wot.TimeEnd;
                    }
                    else
                    {
                        if (wot.TimeStart < lastItemEnd)
                            lastItemEnd = wot.TimeStart;
                    }
                }
                // PSbor times add to the done count and may move lastItemEnd as well. Here the
                // direction is read from SO.Backward rather than bw.
                if (oper.PSbor != null)
                {
                    foreach (POperTime wot in oper.PSbor.OperTimes)
                    {
                        count += wot.Kolvo;
                        if (!SO.Backward)
                        {
                            if (wot.TimeEnd > lastItemEnd)
                                lastItemEnd = wot.TimeEnd;
                        }
                        else
                        {
                            if (wot.TimeStart < lastItemEnd)
                                lastItemEnd = wot.TimeStart;
                        }
                    }
                }
            }
            else
            {
                // A single item is created only when nothing is recorded yet. If times already
                // exist, the storon path returns an empty list.
                if (ots.Count == 0)
                {
                    OperItem item = null;
                    if (!bw)
                    {
                        if (ost != TimeSpan.Zero)
                        {
                            // The item spans ost, or one calendar day when ost is zero, and
                            // carries the whole totalcount as its Kolvo.
                            lastItemEnd = start + ost;
                        }
                        else
                            lastItemEnd = start.AddDays(1);
                        item = new OperItem()
                        {
                            TimeStart = start,
                            TimeEnd = lastItemEnd,
                            Kolvo = totalcount,
                            RabMesto = rabMesto
                        };
                        WorkCalendarItem item2 = c.GetItem(start);
                        var item3 = c.GetItem(lastItemEnd.AddDays(1d));
                        // lastItemEnd is reported as the start of the calendar item one day after
                        // the item's end, not the item's end itself.
                        lastItemEnd = item3.Start;
                        item.ItemType = OperItem.OperItemType.Work;
                    }
                    else
                    {
                        if (ost != TimeSpan.Zero)
                        {
                            lastItemEnd = start - ost;
                        }
                        else
                            lastItemEnd = start.AddDays(-1);
                        item = new OperItem()
                        {
                            TimeStart = lastItemEnd,
                            TimeEnd = start,
                            Kolvo = totalcount,
                            RabMesto = rabMesto
                        };
                        WorkCalendarItem item2 = c.GetItem(start);
                        var item3 = c.GetItem(lastItemEnd.AddDays(-1d));
                        // Mirror of the forward case: the end of the calendar item one day before
                        // the item's start.
                        lastItemEnd = item3.End;
                        item.ItemType = OperItem.OperItemType.Work;
                    }
                    result.Add(item);
                }
            }

            // The non-short-circuit | gives the same result as || here. Either the recorded Kolvo
            // already meets the target or the storon path has finished.
            if (count >= totalcount | storon)
            {
                return result;
            }


            // TempCreatedCount splits the target into batches. Each batch has a Count and a Time
            // from which it is available. countTo is the size of the current batch, and start is
            // pushed forward to the first batch's time when that time is later.
            List<CreatedCount> counts = new List<CreatedCount>();
            bool created = oper.TempCreatedCount != null && oper.TempCreatedCount.Count > 0;

            double count1 = 0;
            double countTo = totalcount;
            if (created)
            {
                if (oper.TempCreatedCount.Count > 0)
                {
                    counts.AddRange(oper.TempCreatedCount);
                    countTo = counts[0].Count;
                    if (start < counts[0].Time)
                        start = counts[0].Time;
                    counts.RemoveAt(0);
                }
            }

            // dt tracks the last item boundary produced. c2 is the calendar day being filled.
            // iitem is the item under construction, which is replaced with a fresh one after each
            // add.
            WorkCalendarItem calItem = c.GetItem(start);
            DateTime dt = calItem.GetNearTime(start, !SO.Backward);
            WorkCalendarItem c2 = calItem;
            OperItem iitem = new OperItem() { RabMesto = rabMesto };

            // Only the part of the TPz span not already covered by trailing Work time is left to
            // place. For example, a 30 min span with 10 min already worked leaves 20 min, and
            // values below zero are clamped to zero.
            TimeSpan tpz = ostPlan;
            if (useTpz)
            {
                tpz = ostPlan - totalTime;
                if (tpz < TimeSpan.Zero)
                {
                    tpz = TimeSpan.Zero;
                }
            }
            // A partial-unit remainder carried over from earlier WorkNoRelax time seeds the split
            // accumulator, so the first fragment placed here can complete that unit.
            TimeSpan splitTimeSpan = totalTimeTz;
            bool usetpz1 = useTpz;

            // usetpz1 keeps the day loop running for a pending TPz span even when every unit is
            // placed; with the target already met, no span is needed.
            if (count >= totalcount)
            {
                usetpz1 = false;
            }
            bool needtpz = false;
            // Each pass handles one calendar day, and c2 advances by one day at the bottom of the
            // loop body.
            while (count < totalcount | usetpz1)
            {
                if (!SO.Backward)
                {
                    // Reaching a day or a boundary past end means the remaining work does not fit,
                    // so the whole list is discarded.
                    if (dt > end || c2.Date > end)
                        return null;
                    // This only happens after a batch moved start later, which makes the loop step
                    // over the earlier days without placing anything.
                    if (c2.Date < start.Date)
                    {
                        c2 = c.GetItemByDate(c2.Date.AddDays(1));
                        continue;
                    }
                }
                else
                {
                    // In the backward direction dt starts out possibly holding a MinValue
                    // sentinel, which is excluded so that it does not look like a crossing of end.
                    if ((dt != IxsafenDateTime.MinValue && dt != DateTime.MinValue && dt < end) || c2.Date < end.Date)
                        return null;
                    if (c2.Date > start.Date)
                    {
                        c2 = c.GetItemByDate(c2.Date.AddDays(-1));
                        continue;
                    }
                }
                // Days marked Holiday take no items but still advance c2.
                if (!c2.Holiday)
                {
                    // The direction flag is passed so that the periods are handed back in the
                    // order the day is filled.
                    WorkPeriod[] perm = c2.GetPeriods(!bw);
                    for (int smena1 = 0; smena1 < perm.Length; smena1++)
                    {
                        // A shift entered on one row is worked as that shift without a break.
                        WorkPeriod per = perm[smena1].AsWorked();
                        // The pending TPz state is refreshed at each period. Once the span is
                        // fully placed, useTpz is false and the loop below stops when every unit
                        // is done.
                        usetpz1 = useTpz;
                        if (count >= totalcount && !usetpz1)
                        {
                            break;
                        }
                        if (!per.Empty)
                        {
                            // cs and ce are the period's bounds on this day. ts1wp is its
                            // available working length, and they are narrowed in the steps below.
                            DateTime cs = c2.CreateTime(per.Start, false);
                            DateTime ce = c2.CreateTime(per.End, false);
                            TimeSpan ts1wp = per.Length;
                            if (!bw)
                            {
                                // Only the first item on the start day is clipped. Periods that
                                // end before start are skipped, and a period straddling start
                                // begins at start with its working time recomputed. For example,
                                // 08:00–17:00 with start 10:30 becomes 10:30–17:00.
                                if (result.Count == 0 && c2.Date == start.Date)
                                {
                                    if (ce <= start)
                                        continue;
                                    if (cs < start)
                                    {
                                        cs = start;
                                        ts1wp = c2.GetWorkingTime(cs, ce);
                                    }
                                }
                            }
                            else
                            {
                                // Backward mirror: periods starting at or after start are skipped,
                                // and a straddling period is cut to end at start.
                                if (result.Count == 0 && c2.Date == start.Date)
                                {
                                    if (cs >= start)
                                        continue;
                                    if (ce > start)
                                    {
                                        ce = start;
                                        ts1wp = c2.GetWorkingTime(cs, ce);
                                    }
                                }
                            }
                            // The intervals in operTimes are cut out of the period, and what is
                            // left becomes a list of free TimePeriods.
                            List<TimePeriod> periods = new List<TimePeriod>();
                            bool exitfor1 = false;
                            foreach (POperTime mp in operTimes)
                            {
                                // An interval covering the whole period makes it unusable, and the
                                // period is skipped.
                                if (mp.TimeStart <= cs && mp.TimeEnd >= ce)
                                {
                                    exitfor1 = true;
                                    break;
                                }
                                if (mp.TimeEnd <= cs || mp.TimeStart >= ce)
                                {
                                }
                                else
                                {
                                    // An interval overlapping the front moves cs to its end. If
                                    // that interval is a Relax entry, the free part after it is
                                    // flagged as needing the TPz span again.
                                    if (mp.TimeStart <= cs && mp.TimeEnd <= ce)
                                    {
                                        cs = mp.TimeEnd;
                                        needtpz = mp.OperTimeType == POperTime.POperTimeType.Relax;
                                    }
                                    // An interval overlapping the back pulls ce to its start.
                                    if (mp.TimeStart >= cs && mp.TimeEnd >= ce)
                                    {
                                        ce = mp.TimeStart;
                                    }
                                    // An interval strictly inside splits off the free part before
                                    // it. For example, a period of 08:00–17:00 with an interval of
                                    // 10:00–11:00 yields 08:00–10:00 here, and 11:00–17:00 is
                                    // added after the loop.
                                    if (mp.TimeStart > cs && mp.TimeEnd < ce)
                                    {
                                        TimePeriod tp = new TimePeriod()
                                        {
                                            Start = cs,
                                            End = mp.TimeStart,
                                            NeedTPz = needtpz,
                                            Break = GetBreak(per, cs, ce)
                                        };
                                        periods.Add(tp);
                                        needtpz = mp.OperTimeType == POperTime.POperTimeType.Relax;
                                        cs = mp.TimeEnd;
                                    }
                                }
                            }
                            if (exitfor1)
                                continue;
                            // The remaining free stretch is always added last. needtpz is cleared
                            // so that a Relax flag does not leak into the next period.
                            TimePeriod tp2 = new TimePeriod()
                            {
                                Start = cs,
                                End = ce,
                                NeedTPz = needtpz,
                                Break = GetBreak(per, cs, ce)
                            };
                            periods.Add(tp2);
                            needtpz = false;
                            if (!bw)
                            {
                                // cs is reused as a cursor. If an item already ran past the start
                                // of the next free period, the rest of this period is left unused.
                                cs = periods[0].Start;
                                foreach (TimePeriod tp in periods)
                                {
                                    if (cs > tp.Start)
                                    {
                                        break;
                                    }
                                    // A free stretch that follows a Relax interval restarts the
                                    // full TPz span, even if part of it was placed earlier.
                                    if (tp.NeedTPz)
                                    {
                                        useTpz = true;
                                        tpz = ostPlan;
                                        usetpz1 = true;
                                    }
                                    ts1wp = tp.Length;
                                    cs = tp.Start;
                                    ce = tp.End;
                                    if (useTpz)
                                    {
                                        // When the stretch can hold the rest of the span, iitem is
                                        // given its times here but is added to the list only in
                                        // the block below. The cursor and the remaining time then
                                        // move past it.
                                        if (ts1wp >= tpz)
                                        {
                                            useTpz = false;
                                            iitem.TimeStart = c2.CreateTime(cs, false);
                                            iitem.Smena = smena1;
                                            iitem.TimeEnd = per.CreateTime(cs, tpz);
                                            cs = iitem.TimeEnd;
                                            ts1wp -= tpz;
                                        }
                                        else
                                        {
                                            // Otherwise, a span longer than TimeToSplitOper may be
                                            // split across stretches longer than
                                            // TimeToSplitOperRabMesto. For example, with 45 min
                                            // left, a 30 min stretch and limits of 20 and 15, a 30
                                            // min item is added and 15 min remain. In every other
                                            // case the stretch is given up.
                                            if (ostPlan.TotalMinutes > SO.TimeToSplitOper)
                                            {
                                                if (ts1wp.TotalMinutes > SO.TimeToSplitOperRabMesto)
                                                {
                                                    iitem.TimeStart = c2.CreateTime(cs, false);
                                                    iitem.TimeEnd = per.CreateTime(cs, ts1wp);
                                                    tpz -= ts1wp;
                                                    iitem.Smena = smena1;
                                                    iitem.CItem = c2;
                                                    iitem.ItemType = OperItem.OperItemType.OneStankoOfTwoAndMore;
                                                    result.Add(iitem);
                                                    iitem = new OperItem() { RabMesto = rabMesto };
                                                }
                                            }
                                            // When the TPz span does not fit, no units are placed
                                            // in this stretch.
                                            ts1wp = TimeSpan.Zero;
                                        }
                                    }
                                    // Once the span is complete, the pending TPz item is added.
                                    // iitem only has a start time if a span was placed, so a fresh
                                    // item is not added empty.
                                    if (usetpz1 && !useTpz)
                                    {
                                        if (iitem.TimeStart != DateTime.MinValue)
                                        {
                                            iitem.Smena = smena1;
                                            iitem.CItem = c2;
                                            iitem.ItemType = OperItem.OperItemType.OneStankoOfTwoAndMore;
                                            result.Add(iitem);
                                            dt = iitem.TimeEnd;
                                            if (dt > end)
                                                return null;
                                            iitem = new OperItem() { RabMesto = rabMesto };
                                        }
                                    }
                                    if (ts1wp > TimeSpan.Zero && !useTpz)
                                    {
                                        // A zero per-unit span counts all units as done at once,
                                        // with no items for them.
                                        if (ost.TotalSeconds == 0)
                                        {
                                            count = totalcount;
                                        }
                                        else
                                        {
                                            while (ts1wp.TotalSeconds > 0)
                                            {
                                                int count2 = 0;

                                                // Whole units that fit in the remaining time. For
                                                // example, 100 min left with a 30 min span gives 3
                                                // units and 90 min, leaving 10 min for the next pass
                                                // of this loop.
                                                count2 = (int)(ts1wp.TotalSeconds / ost.TotalSeconds);

                                                if (needSplitRabMesta && count2 > 0)
                                                    count2 = 1;

                                                // The count is capped at what is still missing, so
                                                // the last item never exceeds totalcount.
                                                if (count2 > totalcount - count)
                                                    count2 = (int)(totalcount - count);
                                                bool exprt = count2 > 0;
                                                TimeSpan spts = new TimeSpan(ost.Ticks * count2);
                                                // When one unit longer than TimeToSplitOper does not
                                                // fit, or a split unit is already in progress, the
                                                // whole remaining stretch becomes a fragment with
                                                // Kolvo 0. A new split starts only if the fragment
                                                // exceeds TimeToSplitOperRabMesto. Otherwise exprt
                                                // stays false and the stretch is left.
                                                if (count < totalcount && (
                                                    (ost.TotalMinutes > SO.TimeToSplitOper && count2 == 0)
                                                    || splitTimeSpan != TimeSpan.Zero))
                                                {
                                                    spts = ts1wp;
                                                    if (splitTimeSpan == TimeSpan.Zero)
                                                    {
                                                        if (ts1wp.TotalMinutes > SO.TimeToSplitOperRabMesto)
                                                        {
                                                            splitTimeSpan = ts1wp;
                                                            exprt = true;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        splitTimeSpan = splitTimeSpan + ts1wp;
                                                        exprt = true;
                                                    }
                                                    // Once the fragments reach one unit, only the part
                                                    // of this stretch needed to finish it is used. For
                                                    // example, with ost 60 min, 40 min carried over and
                                                    // 50 min here: countadd 0, remainder 40, spts 20 min
                                                    // and count2 1, which leaves 30 min for the next
                                                    // pass.
                                                    if (splitTimeSpan.TotalSeconds >= ost.TotalSeconds)
                                                    {
                                                        TimeSpan tsadd = splitTimeSpan - ts1wp;
                                                        int countadd = (int)(tsadd.Ticks / ost.Ticks);
                                                        TimeSpan tstmp = tsadd - new TimeSpan(ost.Ticks * countadd);
                                                        spts = ost - tstmp;
                                                        count2 = countadd + 1;
                                                        splitTimeSpan = TimeSpan.Zero;
                                                    }
                                                }
                                                if (exprt)
                                                {
                                                    // If iitem already holds a finished TPz span that
                                                    // was not added, the units are appended after its
                                                    // end within the same item.
                                                    if (iitem.TimeStart == DateTime.MinValue)
                                                        iitem.TimeStart = c2.CreateTime(cs, false);
                                                    if (iitem.TimeEnd == DateTime.MinValue)
                                                    {
                                                        // The end is computed through the work period rather
                                                        // than by plain addition, so the length is laid out
                                                        // against the period's working time.
                                                        iitem.TimeEnd = per.CreateTime(iitem.TimeStart, spts);
                                                    }
                                                    else
                                                    {
                                                        iitem.TimeEnd = per.CreateTime(iitem.TimeEnd, spts);
                                                    }
                                                    iitem.Kolvo = count2;
                                                    iitem.Smena = smena1;
                                                    iitem.CItem = c2;
                                                    iitem.ItemType = OperItem.OperItemType.Work;
                                                    result.Add(iitem);
                                                    dt = iitem.TimeEnd;
                                                    // An item ending past end discards the whole result.
                                                    if (dt > end)
                                                        return null;
                                                    iitem = new OperItem() { RabMesto = rabMesto };
                                                    count = count + count2;
                                                    // The cursor moves to the item's end, so the next
                                                    // item in this stretch follows directly.
                                                    cs = dt;
                                                    ts1wp = ts1wp - spts;
                                                    // Batch tracking: count1 counts the units of the
                                                    // current batch. When it reaches countTo, the next
                                                    // batch takes over, and the placement pauses if that
                                                    // batch becomes available only after the cursor.
                                                    if (created)
                                                    {
                                                        count1 = count1 + count2;
                                                        if (count1 >= countTo)
                                                        {
                                                            if (created && counts.Count > 0)
                                                            {
                                                                countTo = counts[0].Count;
                                                                count1 = 0;
                                                                if (cs < counts[0].Time)
                                                                {
                                                                    // The later batch time becomes the new start. The
                                                                    // break gives up the rest of this stretch, and the
                                                                    // day loop then skips days before that start.
                                                                    start = counts[0].Time;
                                                                    counts.RemoveAt(0);
                                                                    break;
                                                                }
                                                                else
                                                                {
                                                                    counts.RemoveAt(0);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                    break;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Backward placement fills each free stretch from its end toward
                                // its start, so the stretches are handled last first.
                                periods.Reverse();
                                foreach (TimePeriod tp in periods)
                                {
                                    // If an item already reached earlier than this stretch's end,
                                    // the remaining stretches are not used.
                                    if (ce < tp.End)
                                    {
                                        break;
                                    }
                                    ts1wp = tp.Length;
                                    cs = tp.Start;
                                    ce = tp.End;
                                    if (ts1wp > TimeSpan.Zero && count < totalcount)
                                    {
                                        if (ost.TotalSeconds == 0)
                                        {
                                            count = totalcount;
                                            continue;
                                        }
                                        while (ts1wp.TotalSeconds > 0)
                                        {
                                            int count2 = 0;
                                            // With the split flag set, every item carries at most
                                            // one unit; otherwise as many whole units as fit.
                                            if (!needSplitRabMesta)
                                                count2 = (int)(ts1wp.TotalSeconds / ost.TotalSeconds);
                                            else
                                                count2 = 1;

                                            if (count2 > totalcount - count)
                                                count2 = (int)(totalcount - count);
                                            bool exprt = count2 > 0;
                                            TimeSpan spts = new TimeSpan(ost.Ticks * count2);
                                            // Same fragment and carryover rules as the forward
                                            // branch, with the fragment counted back from the
                                            // stretch's end.
                                            if (count < totalcount && (
                                                (ost.TotalMinutes > SO.TimeToSplitOper && count2 == 0)
                                                || splitTimeSpan != TimeSpan.Zero))
                                            {
                                                spts = ts1wp;
                                                if (splitTimeSpan == TimeSpan.Zero)
                                                {
                                                    if (ts1wp.TotalMinutes > SO.TimeToSplitOperRabMesto)
                                                    {
                                                        splitTimeSpan = ts1wp;
                                                        exprt = true;
                                                    }
                                                }
                                                else
                                                {
                                                    splitTimeSpan = splitTimeSpan + ts1wp;
                                                    exprt = true;
                                                }
                                                if (splitTimeSpan.TotalSeconds >= ost.TotalSeconds)
                                                {
                                                    TimeSpan tsadd = splitTimeSpan - ts1wp;
                                                    int countadd = (int)(tsadd.Ticks / ost.Ticks);
                                                    TimeSpan tstmp = tsadd - new TimeSpan(ost.Ticks * countadd);
                                                    spts = ost - tstmp;
                                                    count2 = countadd + 1;
                                                    splitTimeSpan = TimeSpan.Zero;
                                                }
                                            }

                                            if (exprt)
                                            {
                                                // The item is anchored at ce and grows backward, and
                                                // a second unit batch extends its start further
                                                // back.
                                                if (iitem.TimeEnd == DateTime.MinValue)
                                                    iitem.TimeEnd = c2.CreateTime(ce, false);
                                                if (iitem.TimeStart == DateTime.MinValue)
                                                {
                                                    iitem.TimeStart = per.CreateTime(iitem.TimeEnd, -spts);
                                                }
                                                else
                                                {
                                                    iitem.TimeStart = per.CreateTime(iitem.TimeStart, -spts);
                                                }
                                                iitem.Kolvo = count2;
                                                iitem.Smena = smena1;
                                                iitem.CItem = c2;
                                                iitem.ItemType = OperItem.OperItemType.Work;
                                                result.Add(iitem);
                                                dt = iitem.TimeStart;
                                                // Backward, crossing end means an item starting
                                                // before the lower bound, and the result is
                                                // discarded.
                                                if (dt < end)
                                                    return null;
                                                iitem = new OperItem() { RabMesto = rabMesto };
                                                count = count + count2;
                                                // ce moves to the item's start, so the next item
                                                // ends where this one begins.
                                                ce = dt;
                                                ts1wp = ts1wp - spts;
                                                if (created)
                                                {
                                                    count1 = count1 + count2;
                                                    if (count1 >= countTo)
                                                    {
                                                        if (created && counts.Count > 0)
                                                        {
                                                            countTo = counts[0].Count;
                                                            count1 = 0;
                                                            // Unlike the forward branch, this path does not
                                                            // remove the batch from the list before the break.
                                                            if (cs < counts[0].Time)
                                                            {
                                                                start = counts[0].Time;
                                                                break;
                                                            }
                                                            else
                                                            {
                                                                counts.RemoveAt(0);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                                break;
                                        }
                                    }
                                    // In backward order the TPz span is placed only once every
                                    // unit is in, so it lands earlier in time than the units it
                                    // precedes.
                                    if (count >= totalcount)
                                    {
                                        if (tp.NeedTPz)
                                        {
                                            useTpz = true;
                                            tpz = ostPlan;
                                        }
                                        if (useTpz)
                                        {
                                            // If the stretch has room left, the span is taken from
                                            // directly below ce.
                                            if (ts1wp >= tpz)
                                            {
                                                useTpz = false;
                                                iitem.TimeEnd = c2.CreateTime(ce, false);
                                                iitem.Smena = smena1;
                                                iitem.TimeStart = per.CreateTime(ce, -tpz);
                                                cs = iitem.TimeEnd;
                                                ts1wp -= tpz;
                                            }
                                            else
                                            {
                                                // Otherwise the same split limits as the forward
                                                // branch decide whether a partial span item fills
                                                // the rest of the stretch.
                                                if (ostPlan.TotalMinutes > SO.TimeToSplitOper)
                                                {
                                                    if (ts1wp.TotalMinutes > SO.TimeToSplitOperRabMesto)
                                                    {
                                                        iitem.TimeEnd = c2.CreateTime(ce, false);
                                                        iitem.TimeStart = per.CreateTime(ce, -ts1wp);
                                                        tpz -= ts1wp;
                                                        iitem.Smena = smena1;
                                                        iitem.CItem = c2;
                                                        iitem.ItemType = OperItem.OperItemType.OneStankoOfTwoAndMore;
                                                        result.Add(iitem);
                                                        iitem = new OperItem() { RabMesto = rabMesto };
                                                    }
                                                }
                                                ts1wp = TimeSpan.Zero;
                                            }
                                        }
                                        // A finished span item is added here, and a start before
                                        // end discards the whole result.
                                        if (usetpz1 && !useTpz)
                                        {
                                            if (iitem.TimeStart != DateTime.MinValue)
                                            {
                                                iitem.Smena = smena1;
                                                iitem.CItem = c2;
                                                iitem.ItemType = OperItem.OperItemType.OneStankoOfTwoAndMore;
                                                result.Add(iitem);
                                                dt = iitem.TimeStart;
                                                if (dt < end)
                                                    return null;
                                                iitem = new OperItem() { RabMesto = rabMesto };
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Debugger.Break signals an attached debugger when the day cursor strays far
                // outside the calendar's range. It does not end the loop.
                if (c2.Date.Year > 2100)
                {
                    Debugger.Break();
                }
                if (c2.Date.Year < 1000)
                {
                    Debugger.Break();
                }
                // The next pass works on the adjacent day in the planning direction.
                if (!bw)
                    c2 = c.GetItemByDate(c2.Date.AddDays(1));
                else
                    c2 = c.GetItemByDate(c2.Date.AddDays(-1));
            }
            // lastItemEnd only moves outward. If dt, the last boundary written, is further than
            // the recorded extent, it replaces it.
            if (!bw)
            {
                if (dt > lastItemEnd)
                    lastItemEnd = dt;

            }
            else
            {
                if (dt < lastItemEnd)
                    lastItemEnd = dt;
            }
            return result;
        }

        #endregion

        /// <summary>
        /// The completed count goes one of two ways. For a top-level operation, or one sharing a
        /// parent with the partia's first operation, it is scaled onto child PIzdelie. For any
        /// other operation it is handed to the nearest preceding operation that has rab mesta and a
        /// non-zero Kolvo.
        /// </summary>
        private void CompleteOper(POper oper, int completedcount)
        {
            PIzdPartia dbPartia = oper.Partia;
            PIzdelie piz = oper.Partia.PIzdelie;
            int count = completedcount;
            if (oper.LevelOper == 0 || dbPartia.FirstOper.ParentOper == oper.ParentOper)
            {
                #region Transfer count to izdelia

                // Only links into the Izdelie chapter whose child is a Row are followed.
                if (piz.Level >= 0)
                {
                    foreach (Link link in piz.Row.OwnLinks)
                    {
                        var piz1 = link.ChildRow as Row;
                        if (piz1 != null && link.ChildChapterId == GuidHelper.Izdelie)
                        {
                            // The child quantity is the link's Kolvo times the completed count,
                            // rounded up. For example, Kolvo 0.5 with 3 completed gives ceil(1.5)
                            // = 2.
                            int count1 = (int)Math.Ceiling(Convert.ToDouble(link["Kolvo"]) * count);
                            PIzdelie piz2 = SD.PIzdelia[link.ChildRow.ObjectId];
                            // Children without operations or without a LastOper are passed over.
                            if(piz2.Opers.Count > 0 && piz2.LastOper != null)
                            {
                                DateTime dt = GetCompletedDateTime(piz2.LastOper.Row.ObjectId, Guid.Empty, count1, true, false);
                            }
                        }
                    }
                }

                #endregion
            }
            else
            {
                // Only the first predecessor is followed at each step. The walk skips operations
                // without rab mesta or with zero Kolvo, and it ends with null when none remain.
                POper prev = dbPartia.GetPrevOpers(oper).FirstOrDefault();
                while (prev != null && (!prev.HasRabMesta || prev.Kolvo == 0))
                {
                    prev = dbPartia.GetPrevOpers(prev).FirstOrDefault();
                }
                // Here the count comes from GetCount1 for this operation, not from completedcount.
                int count1 = GetCount1(oper, false);
                if (prev != null)
                {
                    // The partia's ObjectId is passed together with the predecessor's parent
                    // operation id.
                    DateTime dt = GetCompletedDateTime(prev.ParentOper.ObjectId, dbPartia.Row.ObjectId, count1, true, true);
                }
            }

        }

        #region AddNextOpersToRabMesta

        private void GetSelRabMestaOld(List<POper> opers)
        {
        }
        /// <summary>
        /// The strategy decides which operations follow; the rab mesta are then selected for those
        /// operations.
        /// </summary>
        private void AddNextOpersToRabMesta(POper oper)
        {
            List<POper> nextopers = Strategy.AddNextOpersToRabMesta(oper);
            // With a PSchedule present, only the operations found in executableopers by ObjectId
            // are kept.
            if(SD.PSchedule != null)
            {
                List<POper> nextopers2 = new List<POper>();
                foreach(POper wd in nextopers)
                {
                    if(executableopers.ContainsKey(wd.Row.ObjectId))
                    {
                        nextopers2.Add(wd);
                    }
                }
                nextopers = nextopers2;
            }
            GetSelRabMesta(nextopers);
        }
        /// <summary>
        /// Operations without rab mesta, already completed, or already registered are passed over,
        /// so a second call for the same operation has no effect once it was registered.
        /// </summary>
        private void GetSelRabMesta(List<POper> opers)
        {
            foreach (POper oper in opers)
            {
                if (!oper.HasRabMesta)
                    continue;
                if (oper.StepCompleted)
                    continue;
                if (oper.InSelectedOpers)
                    continue;
                List<PRabMesto> mestas = new List<PRabMesto>();
                // A fixed PRabMesto on the operation is the only candidate. If it is not found in
                // SD.RabMesta, null is added, and the active check below drops it.
                if (oper.PRabMesto != null)
                {
                    PRabMesto rab = null;
                    if (SD.RabMesta.ContainsKey(oper.PRabMesto.ObjectId))
                    {
                        rab = SD.RabMesta[oper.PRabMesto.ObjectId];
                    }
                    mestas.Add(rab);
                }
                else
                {
                    foreach (PRabMestoNorma norma in oper.RabMestaNormi)
                    {
                        // Norms that are switched off, or whose TPz and TSh are both zero, give no
                        // candidates.
                        if (!norma.UseNorma || (norma.TPz == 0 && norma.TSh == 0))
                            continue;
                        PRabMesto rab = null;
                        if (SD.RabMesta.ContainsKey(norma.RabMesto.ObjectId))
                        {
                            rab = SD.RabMesta[norma.RabMesto.ObjectId];
                        }
                        // Unknown or already collected rab mesta are not added twice, so
                        // overlapping norms produce a list with no duplicates.
                        if (rab == null || mestas.Contains(rab))
                            continue;
                        // UseSame widens the choice to every rab mesto listed under the same Name.
                        // With UseRabMestaGroups on and a non-blank group code, the rab mesta
                        // listed under that code are added too.
                        if (norma.UseSame)
                        {
                            List<PRabMesto> rabmsame = SD.SameRabMesta[rab.Name];
                            foreach (PRabMesto rabm in rabmsame)
                            {
                                if (!mestas.Contains(rabm))
                                    mestas.Add(rabm);
                            }
                            if (SO.UseRabMestaGroups && !string.IsNullOrWhiteSpace(rab.RabMestoGroupCode))
                            {
                                rabmsame = SD.SameRabMesta[rab.RabMestoGroupCode];
                                foreach (PRabMesto rabm in rabmsame)
                                {
                                    if (!mestas.Contains(rabm))
                                        mestas.Add(rabm);
                                }
                            }


                        }
                        else
                        {
                            mestas.Add(rab);
                        }
                    }
                }
                // Step1RabMesta is rebuilt from scratch on each call rather than merged.
                oper.Step1RabMesta = new Dictionary<PRabMesto, POper.Step1RabMestoClass>();
                foreach (PRabMesto rab in mestas)
                {
                    // Only active rab mesta that can be planned are registered.
                    if (rab != null && rab.Active && rab.CanPlan)
                    {
                        Guid rabMestoId = rab.Row.ObjectId;
                        // StartOper is called for each candidate, and StartOnStep1 keeps the value
                        // from the last one. DateTime.MaxValue means the operation cannot start,
                        // and then it is not registered there.
                        DateTime dt = Strategy.StartOper(oper);
                        DateTime pt2 = rab.Step1Last;
                        bool add = false;
                        if (dt != DateTime.MaxValue)
                        {
                            add = true;
                        }
                        oper.StartOnStep1 = dt;
                        if (add)
                        {
                            oper.Step1RabMesta[rab] = new POper.Step1RabMestoClass();
                            oper.Step1RabMesta[rab].Mesto = rab;
                            // Index records the position this operation takes in the rab mesto's
                            // SelOpers1, taken before AddSelOper adds it.
                            oper.Step1RabMesta[rab].Index = rab.SelOpers1.Count;
                            oper.Step1RabMesta[rab].Start = dt;
                            rab.AddSelOper(oper, new ShedullerRabMestoOpersComparer(SD, SO, rab));
                            // If no candidate accepted the operation, InSelectedOpers stays false
                            // and a later call tries it again.
                            oper.InSelectedOpers = true;
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Only the first item of each entry is compared, and empty entries are ignored. The strict
        /// &lt; keeps the earliest entry met in enumeration order on ties, and the result is null
        /// when no entry starts before IxsafenDateTime.MaxTime.
        /// </summary>
        KeyValuePair<PRabMesto, MergeRabMestoClass>? FindFirstMergedOperItem(Dictionary<PRabMesto, MergeRabMestoClass> dict)
        {
            KeyValuePair<PRabMesto, MergeRabMestoClass>? result = null;
            DateTime found = IxsafenDateTime.MaxTime;
            foreach (var kvp in dict)
            {
                var value = kvp.Value.Items;
                if (value.Count > 0)
                {
                    var item = value[0];
                    if (item.TimeStart < found)
                    {
                        found = item.TimeStart;
                        result = kvp;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Same selection as FindFirstMergedOperItem, applied to plain POperTime lists: the entry
        /// whose element at index 0 has the earliest TimeStart, or null.
        /// </summary>
        KeyValuePair<PRabMesto, List<POperTime>>? FindFirstMergedOperTime(Dictionary<PRabMesto, List<POperTime>> dict)
        {
            KeyValuePair<PRabMesto, List<POperTime>>? result = null;
            DateTime found = IxsafenDateTime.MaxTime;
            foreach (var kvp in dict)
            {
                var value = kvp.Value;
                if (value.Count > 0)
                {
                    var item = value[0];
                    if (item.TimeStart < found)
                    {
                        found = item.TimeStart;
                        result = kvp;
                    }
                }
            }
            return result;
        }
    }
}
