/*
 * Places the operations of item batches onto workplaces in time, turns placed items into
 * operation-time objects, links changed times to their owners and reports missed start and end
 * deadlines. CreateOperTimes picks a workplace: the one passed in, the operation's own, or the
 * best result among its norms. It calls CreateOperTimes1, which scans that workplace's busy times
 * forward, or backward when SO.Backward is set, for a gap and hands the bounds to CreateItems. The
 * chosen items are then attached to the operation as temporary items. CreateRows and CheckErrors
 * act only at level 0, and task_TaskCompleted opens the graphic form with the computed
 * ShedulerData once the background task ends. TimePeriod cuts a working interval around a shift
 * break, and the small nested classes hold values and time orderings.
 */
using System;
using System.Collections.Generic;

using Calculation;
using Calculation.Database;
using Calculation.Controls;
using Calculation.Interfaces;

using Proizvodstvo.Plugin.Client.Shedule;
using Calculation.Forms;
using DevExpress.XtraEditors;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using Service;

namespace Proizvodstvo.Plugin.Client
{
    public partial class Sheduler
    {
        #region Создание и удаление итемов

        /// <summary>
        /// Prepares operation and assembly rows at level 0, and does nothing at any other level. It
        /// flags the rows as operations and pulls each order's ZakazStarted back to its earliest
        /// operation time. Each changed operation time gets its owner's parent and a link from the
        /// owner row.
        /// </summary>
        private void CreateRows(int level, List<PIzdPartia> izdelia)
        {
            if (level == 0)
            {
                for (int i = 0; i < izdelia.Count; i++)
                {
                    PIzdPartia izd = izdelia[i];
                    foreach (POper oper in izd.Opers)
                    {
                        ((ObjectBase)oper.Row).SetFlag(ObjectFlagsTemp.IsOperation);
                        foreach (POperTime opertime in oper.OperTimes)
                        {
                            // Because && binds tighter than ||, an unset ZakazStarted takes
                            // TimeStart whatever its value, while a set one is lowered only by a
                            // dated, earlier TimeStart. Example: ZakazStarted 10:00 with times
                            // 09:00 and MinValue gives 09:00, and the MinValue time is ignored.
                            if (izd.PIzdelie.PZakaz.ZakazStarted == IxsafenDateTime.MinValue || izd.PIzdelie.PZakaz.ZakazStarted > opertime.TimeStart && (opertime.TimeStart != IxsafenDateTime.MinValue))
                                izd.PIzdelie.PZakaz.ZakazStarted = opertime.TimeStart;

                            // Only changed times are rewired; unchanged ones keep their parent id
                            // and links as they are.
                            if (((DBObject)opertime.Row).IsChanged)
                            {
                                ((ObjectBase)opertime.Row).ParentObjId = ((ObjectBase)oper.Row).ParentObjId;

                                // An existing link from the operation row to this time's product
                                // id is reused, so a later pass over the same time adds no second
                                // link.
                                LinkList llist = ((DBWrapper)oper).Row.OwnLinks.FindByChildRowId(((ObjectBase)opertime.Row).ProductId);
                                Calculation.Database.BaseLink newlink = null;
                                if (llist.Count > 0)
                                    newlink = llist[0];
                                else
                                {
                                    newlink = ((ObjectBase)oper.Row).CreateLink(typeof(Link), ((ObjectBase)opertime.Row));
                                    ((DBWrapper)oper).Row.AddLink(newlink as Link);
                                }
                            }
                        }
                    }
                    // This loop sits inside the batch loop, so every assembly in SD.PSbors is
                    // visited once per batch; the existing-link lookup makes later visits add
                    // nothing new.
                    foreach (PSbor sbor in SD.PSbors.Values)
                    {
                        ((ObjectBase)sbor.Row).SetFlag(ObjectFlagsTemp.IsOperation);
                        foreach (POperTime opertime in sbor.OperTimes)
                        {
                            // Same rewiring as for operations, with the assembly row as owner;
                            // assembly times do not move ZakazStarted.
                            if (((DBObject)opertime.Row).IsChanged)
                            {
                                ((ObjectBase)opertime.Row).ParentObjId = ((ObjectBase)sbor.Row).ParentObjId;

                                LinkList llist = ((DBWrapper)sbor).Row.OwnLinks.FindByChildRowId(((ObjectBase)opertime.Row).ProductId);
                                Calculation.Database.BaseLink newlink = null;
                                if (llist.Count > 0)
                                    newlink = llist[0];
                                else
                                {
                                    newlink = ((ObjectBase)sbor.Row).CreateLink(typeof(Link), ((ObjectBase)opertime.Row));
                                    ((DBWrapper)sbor).Row.AddLink(newlink as Link);
                                }
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Reports deadline misses at level 0 for operations, item batches, sub-orders and orders.
        /// A deadline equal to IxsafenDateTime.MinValue counts as unset and is skipped.
        /// </summary>
        private void CheckErrors(int level, List<PIzdPartia> izdelia)
        {
            if (level == 0)
            {
                foreach (PZakaz zak in SD.Zakazs)
                {
                    //проверяем изделия
                    foreach (PIzdelie iz in zak.Izdelia)
                    {
                        foreach (PIzdPartia izd in iz.Partias)
                        {
                            // The bounds start at opposite extremes, so the first operation with
                            // times sets both. A batch whose operations have no times keeps
                            // MaxValue as its start and is reported as not started whenever its
                            // StartBefore is set.
                            DateTime izdStart = DateTime.MaxValue;
                            DateTime izdEnd = DateTime.MinValue;
                            for (int l = 0; l < izd.Opers.Count; l++)
                            {
                                POper oper = izd.Opers[l];
                                // The first time's start and the last time's end form the
                                // operation's span, so OperTimes must be in time order. An
                                // operation with no times gets MaxValue and MinValue: it never
                                // lowers the batch start or raises its end, but it counts as not
                                // started if StartBefore is set.
                                DateTime opStart = oper.OperTimes.Count > 0 ? oper.OperTimes[0].TimeStart : DateTime.MaxValue;
                                DateTime opEnd = oper.OperTimes.Count > 0 ? oper.OperTimes[oper.OperTimes.Count - 1].TimeEnd : DateTime.MinValue;
                                if (opEnd > izdEnd)
                                    izdEnd = opEnd;
                                if (opStart < izdStart)
                                    izdStart = opStart;


                                // Example: with EndBefore at 18:00, a last time ending at 18:30
                                // raises an error event tied to the operation's ObjectId, while
                                // ending exactly at 18:00 passes because the test is strict.
                                if (oper.EndBefore != IxsafenDateTime.MinValue && opEnd > oper.EndBefore)
                                {
                                    API.PrintOutput(new ImportEvent(string.Format("Заказ {2} Изд. {0} операция {1} не закончена в срок", izd.Caption, oper.Name.ToString(),izd.PZakaz.Code),
                                        EventResult.Error, NotTime, oper.Row.ObjectId));
                                }

                                if (oper.StartBefore != IxsafenDateTime.MinValue && opStart > oper.StartBefore)
                                {
                                    API.PrintOutput(new ImportEvent(string.Format("Заказ {2} Изд. {0} операция {1} не начата в срок", izd.Caption, oper.Name.ToString(),izd.PZakaz.Code),
                                        EventResult.Error, NotTime, oper.Row.ObjectId));
                                }
                            }

                            // izdEnd and izdStart cover all operations of the batch, so one late
                            // operation also makes its batch late.
                            if (izd.EndBefore != IxsafenDateTime.MinValue && izdEnd > izd.EndBefore)
                            {
                                API.PrintOutput(new ImportEvent(string.Format("Заказ {1} Изд. {0} не закончено в срок", izd.Caption,izd.PZakaz.Code),
                                        EventResult.Error, NotTime, izd.Row.ObjectId));
                            }

                            if (izd.StartBefore != IxsafenDateTime.MinValue && izdStart > izd.StartBefore)
                            {
                                API.PrintOutput(new ImportEvent(string.Format("Заказ {1} Изд. {0} не начато в срок", izd.Caption,izd.PZakaz.Code),
                                        EventResult.Error, NotTime, izd.Row.ObjectId));
                            }
                        }
                    }

                    foreach (PSubZakaz subzak in zak.SubZakazs.Values)
                    {
                        // Sub-order bounds come from the order's GetRealStartDateTime and
                        // GetRealEndDateTime, not from the batch spans gathered above.
                        DateTime subStart = zak.GetRealStartDateTime(subzak);
                        DateTime subEnd = zak.GetRealEndDateTime(subzak);
                        DateTime subStartBefore = subzak.StartBefore;
                        DateTime subEndBefore = subzak.EndBefore;

                        if (subEndBefore != IxsafenDateTime.MinValue && subEnd > subEndBefore)
                        {
                            API.PrintOutput(new ImportEvent(string.Format("Заказ {1} Подзаказ {0} не закончен в срок", subzak.Row.Caption,zak.Code),
                                EventResult.Error, NotTime, subzak.Row.ObjectId));
                        }

                        if (subStartBefore != IxsafenDateTime.MinValue && subStart > subStartBefore)
                        {
                            API.PrintOutput(new ImportEvent(string.Format("Заказ {1} Подзаказ {0} не начат в срок", subzak.Row.Caption,zak.Code),
                                EventResult.Error, NotTime, subzak.Row.ObjectId));
                        }
                    }

                    //проверяем заказы
                    DateTime zakStart = zak.GetRealStartDateTime(null);
                    // The order's own bounds use the same two methods, called with null instead of
                    // a sub-order.
                    DateTime zakEnd = zak.GetRealEndDateTime(null);

                    if (zak.EndBefore != IxsafenDateTime.MinValue && zakEnd > zak.EndBefore)
                    {
                        API.PrintOutput(new ImportEvent(string.Format("Заказ {0} не закончен в срок", zak.Caption),
                                        EventResult.Error, NotTime, zak.Row.ObjectId));
                    }

                    if (zak.StartBefore != IxsafenDateTime.MinValue && zakStart > zak.StartBefore)
                    {
                        API.PrintOutput(new ImportEvent(string.Format("Заказ {0} не начат в срок", zak.Caption),
                                        EventResult.Error, NotTime, zak.Row.ObjectId));
                    }

                }
            }

        }

        /// <summary>
        /// Finds a gap on one workplace for the operation and lets CreateItems fill it. items gets
        /// the placed pieces, or null if no attempt succeeded. The returned time is the out value
        /// of the last CreateItems call. If it still equals start and the operation has times, the
        /// last time's value from Strategy.GetOperTime is returned instead.
        /// </summary>
        private DateTime CreateOperTimes1(PIzdPartia izd, POper oper, DateTime start, Row rabMestoRow, out List<OperItem> items)
        {
            DateTime result = start;

            PRabMesto rm = null;
            items = null;
            // A workplace missing from SD.RabMesta is not scheduled: items stays null and only the
            // fallback at the end can change the result.
            if (SD.RabMesta.ContainsKey(rabMestoRow.ObjectId))
            {
                rm = SD.RabMesta[rabMestoRow.ObjectId];

                WorkCalendar calendar = rm.RabCalendar;

                // tm is the earliest candidate start; it is raised to oper.StartAfterOper when
                // that is later.
                DateTime tm = start;

                //учитываем ограничение по срокам начала операции
                if (tm < oper.StartAfterOper)
                    tm = oper.StartAfterOper;

                //определяем время окончания предыдущей операции
                POperTime prev = null;
                // Collects this operation's own times on the workplace. Saved times are matched by
                // row reference, and temporarily calculated ones by ObjectId, with a null check
                // because their RabMesto can be unset.
                List<POperTime> opers = new List<POperTime>();
                foreach (POperTime time in oper.OperTimes)
                {
                    if (!time.TempCalculated)
                    {
                        if (time.RabMesto == rabMestoRow)
                            opers.Add(time);
                    }
                    else
                    {
                        if (time.RabMesto != null && time.RabMesto.ObjectId == rabMestoRow.ObjectId)
                        {
                            opers.Add(time);
                        }
                    }
                }

                int cnt = opers.Count;
                // If the operation already has a dated piece here ending after tm, the new piece
                // continues from its end, and that piece becomes prev for GetTimeStartRabMesto.
                // Example: tm 08:00 and a last own piece ending 10:30 give tm 10:30.
                if (cnt > 0 && opers[cnt - 1].TimeEnd != IxsafenDateTime.MinValue && opers[cnt - 1].TimeEnd > tm)
                {
                    POperTime tmp = opers[cnt - 1];
                    tm = tmp.TimeEnd;
                    prev = tmp;
                }

                //определяем время начала следующей операции
                DateTime end1;
                // end1 is the outer bound handed to CreateItems: the plan end when going forward
                // and the plan start when going backward. The gap search below narrows it.
                end1 = SO.EndDate;
                if (SO.Backward)
                    end1 = SO.StartDate;//для расчета назад



                if (!SO.Backward)
                {
                    // skipAfterIndex stays -2 until a gap turns out to end at a time of the
                    // operation's own assembly. It then holds that gap's start index, so later
                    // iterations keep the same start and only push the end past those assembly
                    // times.
                    int skipAfterIndex = -2;

                    // The gap search runs only for operations without IsStoron on a non-common
                    // workplace that already has busy times. Otherwise the whole range from tm to
                    // end1 is offered in one call with needTPz true.
                    if (!oper.IsStoron && !rm.IsCommon && rm.OperTimesAfterStartDate.Count > 0)
                    {
                        List<POperTime> skippedDataList = new List<POperTime>();//содержит операции, которые пропробовали заполнить время, но прошлая операция для партии, не давала такой возможности.

                        // skipIndex runs from -1 to Count-1. Index i means the gap after busy time
                        // i, and -1 the gap before the first one. Example: three busy times give
                        // gaps -1, 0, 1 and 2, the last one open-ended. skippedDataList is never
                        // cleared, so each attempt gets every entry skipped so far.
                        int skipIndex = -2;
                        while (skipIndex < rm.OperTimesAfterStartDate.Count - 1)
                        {
                            skipIndex++;


                            POperTime endTime = null;
                            bool? needTPz = null;
                            // While skipAfterIndex is set, endTime stays pinned to the recorded
                            // gap start; a recorded -1 leaves it null, meaning no busy time before
                            // the gap.
                            if (skipAfterIndex >= -1)//для операций перескочивших сбор и попробовавших юзнуть внаглую.
                            {
                                if (skipAfterIndex >= 0)
                                    endTime = rm.OperTimesAfterStartDate[skipAfterIndex];
                            }
                            else
                            {
                                if (skipIndex >= 0)
                                    endTime = rm.OperTimesAfterStartDate[skipIndex];
                            }

                            // The gap cannot start before the busy time in front of it, and that
                            // time becomes prev.
                            if (endTime != null)
                            {
                                if (endTime.TimeEnd > tm)
                                {
                                    tm = endTime.TimeEnd;
                                }
                                prev = endTime;
                            }

                            //конкретного дебила погасить.
                            if (skipIndex != rm.OperTimesAfterStartDate.Count - 1
                                && cnt > 0 && opers[cnt - 1].TimeEnd != IxsafenDateTime.MinValue && endTime != opers[cnt - 1])
                            {
                                // Reached when the operation already has a dated piece here, this
                                // gap does not follow that piece, and this is not the final open
                                // gap. A continuation is placed only right after its own last
                                // piece or after everything.
                                continue;
                            }

                            POperTime nextTime = null;
                            // nextTime is the busy time that closes the gap. Entries without POper
                            // whose type is Storon or Sbor are passed over and collected in
                            // skippedDataList, so the gap reaches beyond them and CreateItems
                            // receives them separately.
                            if (skipIndex < rm.OperTimesAfterStartDate.Count - 1)
                            {
                                for (int k = skipIndex + 1; k < rm.OperTimesAfterStartDate.Count; k++)
                                {
                                    nextTime = rm.OperTimesAfterStartDate[k];
                                    //перескакиваем операторы и сборы (как чужих так и своих взявшихся ниоткуда).
                                    if (nextTime.POper == null && (nextTime.OperTimeType == OperTimeType.Storon || nextTime.OperTimeType == OperTimeType.Sbor))
                                    {
                                        skippedDataList.Add(nextTime);
                                        nextTime = null;
                                    }
                                    else
                                        break;
                                }
                            }

                            if (nextTime != null)
                            {
                                // A closing time with an unset start leaves end1 as it was, from
                                // an earlier gap or the plan bound.
                                if (nextTime.TimeStart != IxsafenDateTime.MinValue)
                                    end1 = nextTime.TimeStart;

                                // The gap closes at or before tm, so nothing fits. Example: tm
                                // 11:00 and a next start of 10:00 move on to the next gap.
                                if (end1 <= tm)
                                {
                                    continue;//добиваем следующих за 0вым мусоронавозившихся.
                                }

                                int ii = skipIndex;

                                //значит мы пытаемся перескочить на свой сбор по внутреннему пср сборки. а это не внаглую.
                                if (oper.PSbor != null && nextTime.POper != null && oper.PSbor==nextTime.POper.PSbor)
                                {
                                    // The gap ends at a time of the operation's own assembly.
                                    // Instead of filling it, the first such start index is kept,
                                    // and the next iteration looks past that time.
                                    if (skipAfterIndex == -2)
                                        skipAfterIndex = ii;
                                    continue;
                                }

                                if (endTime != null)
                                {
                                    // Nothing is fitted between two busy times of the same
                                    // operation row, nor between two of the same assembly row.
                                    if (endTime.POper != null && nextTime.POper != null && endTime.POper.Row.Id == nextTime.POper.Row.Id)
                                    {//меняем OperVid,
                                        continue;
                                    }
                                    if (endTime.PSbor != null && nextTime.PSbor != null && endTime.PSbor.Row.Id == nextTime.PSbor.Row.Id)
                                    {//меняем OperVid,
                                        continue;
                                    }
                                }
                            }
                            else
                            {
                                // No closing time follows this gap, so it is open to the end.
                                end1 = DateTime.MaxValue;
                            }

                            if (endTime != null)
                            {
                                // needTPz stays null unless the preceding busy time belongs to an
                                // operation with the same ParentOper, or to the same parent item
                                // with equal TPz and TSh on this workplace. In those cases false
                                // is passed.
                                if (endTime.POper != null && endTime.POper.ParentOper != null && oper.ParentOper != null)
                                {
                                    if (endTime.POper.ParentOper.ObjectId == oper.ParentOper.ObjectId)
                                        needTPz = false;
                                    if (endTime.POper.PIzdelie.ParentIzdelieGuid == oper.PIzdelie.ParentIzdelieGuid)
                                    {
                                        if (endTime.POper.GetTPz(rm)==oper.GetTPz(rm)
                                                && endTime.POper.GetTSh(rm) == oper.GetTSh(rm))
                                        {
                                            needTPz = false;

                                        }
                                    }
                                }
                            }

                            // GetTimeStartRabMesto adjusts tm against prev before each attempt.
                            tm=oper.GetTimeStartRabMesto(prev, tm, !SO.Backward);

                            // A non-null items list means the gap held the operation, and the
                            // search stops.
                            items = CreateItems(izd, oper, rm, calendar, tm, end1, skippedDataList, out result, needTPz);

                            if (items != null)
                                break;

                            // A failed attempt drops any pinned start, so the next gap is bounded
                            // by its own preceding busy time.
                            skipAfterIndex = -2;
                        }
                    }
                    else
                    {
                        // Without the gap search, the operation is offered the range from tm to
                        // end1 in a single call.
                        items = CreateItems(izd, oper, rm, calendar, tm, end1, new List<POperTime>(), out result, true);
                    }
                }
                else
                {
                    //расчет назад
                    if (!oper.IsStoron && !rm.IsCommon && rm.OperTimesAfterStartDate.Count > 0)
                    {
                        // Mirrors the forward search, walking from the latest busy time down; tm
                        // moves earlier and end1 is a lower bound.
                        List<POperTime> skippedDataList = new List<POperTime>();

                        // skipIndex runs from Count down to -1. Index i means the gap ending at
                        // busy time i, Count the gap after the last one, and 0 the gap before the
                        // first. At -1 the range has neither busy time as a bound.
                        int skipIndex = rm.OperTimesAfterStartDate.Count + 1;
                        while (skipIndex >= 0)
                        {
                            skipIndex--;

                            POperTime startTime = null;
                            if (skipIndex < rm.OperTimesAfterStartDate.Count)//старт рассчета с конца
                                if (skipIndex >= 0)
                                    startTime = rm.OperTimesAfterStartDate[skipIndex];

                            // The placement must end no later than the start of the busy time
                            // above the gap, which also becomes prev.
                            if (startTime != null)
                            {
                                if (startTime.TimeStart < tm)
                                {
                                    tm = startTime.TimeStart;
                                }
                                prev = startTime;
                            }

                            //конкретного дебила погасить.
                            if (skipIndex != 0
                                && cnt > 0 && opers[cnt - 1].TimeStart != IxsafenDateTime.MinValue && startTime != opers[0])
                            {
                                // When the operation already has a dated piece here, only index 0
                                // or the gap ending at its first own piece is tried.
                                continue;
                            }
                            POperTime prevTime = null;
                            // prevTime is the busy time below the gap; Storon and Sbor entries
                            // without POper are skipped and collected, as in the forward search.
                            if (skipIndex > 0)
                            {
                                for (int k = skipIndex - 1; k >= 0; k--)
                                {
                                    prevTime = rm.OperTimesAfterStartDate[k];
                                    //перескакиваем операторы и сборы (как чужих так и своих взявшихся ниоткуда).
                                    if (prevTime.POper == null && (prevTime.OperTimeType == OperTimeType.Storon || prevTime.OperTimeType == OperTimeType.Sbor))
                                    {
                                        skippedDataList.Add(prevTime);
                                        prevTime = null;
                                    }
                                    else
                                        break;
                                }
                            }

                            if (prevTime != null)
                            {
                                if (prevTime.TimeEnd != IxsafenDateTime.MinValue)
                                    end1 = prevTime.TimeEnd;

                                // The lower bound is at or after tm, so the gap is empty.
                                if (end1 >= tm)
                                {
                                    continue;//добиваем следующих за 0вым мусоронавозившихся.
                                }




                                if (startTime != null)
                                {
                                    if (startTime.POper != null && prevTime.POper != null && startTime.POper.Row.Id == prevTime.POper.Row.Id)
                                    {//меняем OperVid,
                                        continue;
                                    }
                                    if (startTime.PSbor != null && prevTime.PSbor != null && startTime.PSbor.Row.Id == prevTime.PSbor.Row.Id)
                                    {//меняем OperVid,
                                        continue;
                                    }
                                }
                            }
                            else
                            {
                                // Nothing lies below this gap, so it is open down to MinValue.
                                end1 = DateTime.MinValue;
                            }
                            tm = oper.GetTimeStartRabMesto(prev, tm, !SO.Backward);
                            // Backward attempts pass needTPz as null and keep no pinned start for
                            // the operation's own assembly.
                            items = CreateItems(izd, oper, rm, calendar, tm, end1, skippedDataList, out result, null);

                            if (items != null)
                                break;
                        }
                    }
                    else
                    {
                        items = CreateItems(izd, oper, rm, calendar, tm, end1, new List<POperTime>(), out result, true);
                    }
                }
            }
            // Example: an unknown workplace leaves result at start, so the last existing time of
            // the operation decides the returned value.
            if (result == start && oper.OperTimes.Count > 0)
            {
                result = Strategy.GetOperTime(oper.OperTimes[oper.OperTimes.Count - 1]);
            }

            return result;
        }

        /// <summary>
        /// Chooses the workplace for an operation and attaches its placed items as temporary items.
        /// It returns the new current time: the last item's end going forward, or its start going
        /// backward. An operation with neither a PRabMesto nor norms is not placed, and start comes
        /// back unchanged.
        /// </summary>
        private DateTime CreateOperTimes(PIzdPartia izd, POper oper, DateTime start, int level, Row mesto)
        {
            DateTime result = start;

            if (oper.PRabMesto != null || oper.RabMestaNormi.Count > 0)
            {


                Row tmpMestoRow = oper.PRabMesto;
                // A passed mesto takes precedence over the operation's own workplace.
                if (mesto != null)
                    tmpMestoRow = mesto;

                List<OperItem> tmpItemList = null;
                // The starting candidate is MaxValue forward and MinValue backward, so any
                // produced candidate can beat it.
                DateTime tm = SO.Backward ? DateTime.MinValue : DateTime.MaxValue;

                if (tmpMestoRow != null)
                {
                    tm = CreateOperTimes1(izd, oper, start, tmpMestoRow, out tmpItemList);
                }
                else
                {
                    // skipIndex counts the norms tried. A used norma with both TPz and TSh zero is
                    // tried only when no norma before it was, so at least one candidate is
                    // computed even if all norms are zero.
                    int skipIndex = 0;
                    foreach (PRabMestoNorma norma in oper.RabMestaNormi)
                        if (norma.UseNorma && (norma.TPz != 0 || norma.TSh != 0 || skipIndex == 0))
                        {
                            skipIndex++;

                            List<OperItem> tempItemList = null;
                            DateTime tempTm = CreateOperTimes1(izd, oper, start, norma.RabMesto, out tempItemList);

                            // Going forward the earliest finish wins, and going backward the
                            // latest start. Example: forward candidates of 14:00 and then 13:30
                            // pick the second norma's workplace.
                            bool isFaster = tempTm < tm;
                            if (SO.Backward)
                            {
                                isFaster = tempTm > tm;
                            }


                            //т.е. если банально time совпали, то для округления выбирается тот, что был раньше в norma.
                            if (isFaster)
                            {
                                tmpMestoRow = norma.RabMesto;
                                tmpItemList = tempItemList;
                                tm = tempTm;
                            }


                        }
                }



                // Without items, tm is returned as computed: a candidate's time, or MaxValue
                // forward and MinValue backward when no norma qualified. Sorting with
                // OperItemsComparer makes the last item set the returned time.
                if (tmpItemList != null && tmpMestoRow != null)
                {
                    //эти итемы мы будем присобачивать к опера, если получится, и удалять их в случае неудачи.
                    tmpItemList.Sort(new OperItemsComparer());
                    foreach (OperItem item in tmpItemList)
                    {
                        oper.AddTempOperItem(item);

                        tm = item.TimeEnd;
                        if (SO.Backward)
                            tm = item.TimeStart;
                    }
                }

                //Текущее время
                result = tm;
            }

            return result;
        }

        /// <summary>
        /// Turns one placed OperItem into a new operation-time object flagged TempObject. It copies
        /// times, quantity, type and workplace, and takes the operation's TPz and TSh for that
        /// workplace.
        /// </summary>
        public POperTime CreateOperTime(POper oper, OperItem item)
        {
            ObjectBase row = PartNamespace2.Chapters.OperTime.CreateObject();
            POperTime res = new POperTime(row as IElementWithProperties);
            ((ObjectBase)res.Row).SetFlag(ObjectFlags.TempObject);
            res.TimeStart = item.TimeStart;
            res.TimeEnd = item.TimeEnd;
            res.Kolvo = item.Kolvo;
            // the pieces the next operation of the batch waits for (AddCompletedCount)
            res.KolvoForUse = item.Kolvo;
            res.OperTimeType = item.ItemType;
            res.RabMesto = item.RabMesto.Row;
            res.TPz = oper.GetTPz(item.RabMesto);
            res.TSh = oper.GetTSh(item.RabMesto);
            res.Oper = oper.Row;
            // With a schedule, the time is tied to the schedule row as its Schedule and Document.
            // It takes the Comment of the schedule child row stored under the operation's
            // ObjectId, read through dynamic and so resolved at run time.
            if (SD.PSchedule != null)
            {
                res.Schedule = SD.PSchedule.Row;
                ((ObjectBase)res.Row).Document = SD.PSchedule.Row;
                Row row1 = null;
                if (SD.PSchedule.ChildRowsDict.TryGetValue(oper.Row.ObjectId, out row1))
                {
                    res.Comment = ((dynamic)row1).Comment;
                }
            }
            // A negative Smena on the item leaves the time's own value unchanged.
            if (item.Smena >= 0)
                res.Smena = item.Smena;
            // Falls back to the operation's own workplace when the item's workplace has no row;
            // item.RabMesto itself is dereferenced above and must not be null.
            if (res.RabMesto == null)
                res.RabMesto = oper.PRabMesto;
            return res;
        }
        #endregion
        #region Task запуска составления плана
        /// <summary>
        /// Runs when the scheduling task ends. It first detaches both handlers from the task, then
        /// on success shows the result in a new docked ShedullerGraphicForm and clears this.task.
        /// </summary>
        private void task_TaskCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            Task task = Task.GetTask(sender);
            task.DoWork -= new System.ComponentModel.DoWorkEventHandler(task_DoWork);
            task.TaskCompleted -= new System.ComponentModel.RunWorkerCompletedEventHandler(task_TaskCompleted);
            // A cancelled run opens no form.
            if (e.Cancelled)
                return;
            // The error itself is shown by the task's runner (ProgressForm.Execute) after this handler.
            if (e.Error != null)
            {
                this.task = null;
                return;
            }

            // as yields null if Result is not a ShedulerData, and the form is built with that
            // value either way; the form also gets the same SO used for the run.
            ShedulerData data = e.Result as ShedulerData;

            ShedullerGraphicForm form = new ShedullerGraphicForm(ServiceManager.Instance.MainForm, data);
            form.So = SO;

            (ServiceManager.Instance.MainForm as MainForm).AddDockControl(form, DockState.Document);
            // Forces a full collection and waits for finalizers after the form is open.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // Type.GetType("Mono.Runtime") is non-null only when running on Mono, where the extra
            // wait is skipped.
            if (Type.GetType("Mono.Runtime") == null) // not implemented under Mono
                GC.WaitForFullGCComplete();//т.к. иногда оперативка по несколько Гб раздувается и без этого нормально не отдается.

            this.task = null;
        }

        #endregion
        #region TimePeriod
        /// <summary>
        /// Период времени в котором должна быть сделана операция на рабочем месте
        /// </summary>
        class TimePeriod
        {
            DateTime start;
            DateTime end;
            bool needTPz;
            /// <summary>
            /// breakLength is subtracted in Length; CreatePeriods always sets it to zero.
            /// </summary>
            TimeSpan breakLength;

            /// <summary>
            /// Cuts curStart–curEnd around the break of wp, with break bounds built by
            /// curItem.CreateTime. Example with a 12:00–13:00 break: 10:00–15:00 gives 10:00–12:00
            /// plus 13:00–15:00, and 10:00–12:30 gives 10:00–12:00. 12:30–14:00 gives 13:00–14:00,
            /// and 08:00–11:00 stays whole.
            /// </summary>
            public static List<TimePeriod> CreatePeriods(DateTime curStart, DateTime curEnd, bool needTPz,
                WorkCalendarItem curItem, WorkPeriod wp)
            {
                DateTime tmpStart = curStart;
                DateTime tmpEnd = curEnd;
                //перерывы
                DateTime breakStart = curStart;
                DateTime breakEnd = curEnd;
                bool isAfterBreak = false;
                DateTime tBreakStart = curItem.CreateTime(wp.BreakStart, false);
                DateTime tBreakEnd = curItem.CreateTime(wp.BreakEnd, false);

                if (tmpStart < tBreakStart)
                {
                    // Only a period that reaches into the break is cut; a part after the break end
                    // becomes a second period.
                    if (tmpEnd > tBreakStart)
                    {
                        isAfterBreak = tmpEnd > tBreakEnd;
                        if (isAfterBreak)
                        {
                            breakStart = tBreakEnd;
                            breakEnd = tmpEnd;
                        }
                        tmpEnd = tBreakStart;
                    }
                }
                else //операция началась во 2й части смены
                {
                    // A start inside the break moves to the break end; a start at or after the
                    // break end leaves the period whole.
                    if (tmpStart < tBreakEnd)
                    {
                        tmpStart = tBreakEnd;
                    }
                }
                List<TimePeriod> tmpPeriods = new List<TimePeriod>();

                TimePeriod time;
                time = new TimePeriod()
                {
                    Start = tmpStart,
                    End = tmpEnd,
                    NeedTPz = needTPz,
                    Break = default(TimeSpan)
                };
                tmpPeriods.Add(time);

                // The second part always has NeedTPz false, so only the first part can carry the
                // caller's needTPz.
                if (isAfterBreak)
                {
                    time = new TimePeriod()
                    {
                        Start = breakStart,
                        End = breakEnd,
                        NeedTPz = false,
                        Break = default(TimeSpan)
                    };
                    tmpPeriods.Add(time);
                }

                return tmpPeriods;
            }

            public DateTime Start
            {
                get { return start; }
                set { start = value; }
            }
            public DateTime End
            {
                get { return end; }
                set { end = value; }
            }
            public bool NeedTPz
            {
                get { return needTPz; }
                set { needTPz = value; }
            }
            /// <summary>
            /// Length is the span minus Break.
            /// </summary>
            public TimeSpan Length
            {
                get { return End - Start - Break; }
            }
            /// <summary>
            /// Продолжительность перерыва внутри времени данного объекта.
            /// </summary>
            public TimeSpan Break
            {
                get { return breakLength; }
                set { breakLength = value; }
            }
        }
        #endregion

        public class SomeRabMestoClass
        {
            DateTime end;
            POper oper;

            public DateTime End
            {
                get { return end; }
                set { end = value; }
            }
            public POper Oper
            {
                get { return oper; }
                set { oper = value; }
            }
        }
        /// <summary>
        /// Holds a workplace given at construction together with its item list, end time and TPz
        /// and TSh values; items starts as an empty list, not null.
        /// </summary>
        private class MergeRabMestoClass
        {
            List<OperItem> items = new List<OperItem>();
            DateTime timeEnd;
            double tpz;
            double tsht;
            PRabMesto mesto;


            public MergeRabMestoClass(PRabMesto mesto)
            {
                this.mesto = mesto;
            }



            public List<OperItem> Items
            {
                get { return items; }
                set { items = value; }
            }
            public DateTime TimeEnd
            {
                get { return timeEnd; }
                set { timeEnd = value; }
            }
            public double Tpz
            {
                get { return tpz; }
                set { tpz = value; }
            }
            public double TSh
            {
                get { return tsht; }
                set { tsht = value; }
            }
            public PRabMesto Mesto
            {
                get { return mesto; }
                set { mesto = value; }
            }
        }



        /// <summary>
        /// Orders CreatedCount values by Time, earliest first.
        /// </summary>
        private class CreatedCountComparer : IComparer<CreatedCount>
        {
            #region IComparer<CreatedCount> Members

            public int Compare(CreatedCount x, CreatedCount y)
            {
                return x.Time.CompareTo(y.Time);
            }

            #endregion
        }
        /// <summary>
        /// Orders ResourceCount values by Time, earliest first.
        /// </summary>
        private class ResourceCountComparer : IComparer<ResourceCount>
        {
            #region IComparer<ResourceCount> Members

            public int Compare(ResourceCount x, ResourceCount y)
            {
                return x.Time.CompareTo(y.Time);
            }

            #endregion
        }
        /// <summary>
        /// Pairs a moment with a count and the Guid of a resource; all three are set by the
        /// constructor.
        /// </summary>
        private class ResourceCount
        {
            System.DateTime date;
            double count = 0.0;
            Guid resId = Guid.Empty;

            public ResourceCount(DateTime time, double count, Guid id)
            {
                Time = time;
                Count = count;
                resId = id;
            }

            public DateTime Time
            {
                get { return date; }
                set { date = value; }
            }
            public double Count
            {
                get { return count; }
                set { count = value; }
            }
            public Guid ResId
            {
                get { return resId; }
                set { resId = value; }
            }
        }
    }
}
