/*
 * Plans operations backward from the schedule's end date. StartOper derives an operation's latest
 * time from the options' end date, the "end before" limits and the completion time of whatever
 * consumes its output. The remaining overrides pick the workplace and operation to handle next and
 * return the operations to place after the current one, walking the process chain against its
 * direction. The Sheduler, SD and SO objects supply the shared state, and each workplace's
 * selected operations are re-sorted with ShedullerRabMestoOpersComparer before any choice.
 * Partial-completion start mode and material deficit accounting throw exceptions in this
 * direction.
 */
namespace Proizvodstvo.Plugin.Client.Shedule
{
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Linq;
    using BaseControls;
    using Calculation;
    using Calculation.Controls;
    using Calculation.Database;
    using Calculation.Dialogs;
    using Calculation.Service;
    using Controls;
    using Enums = Proizvodstvo.Enums;
    using Service;

    public class ShedulerBackwardStrategy : ShedulerStrategy
    {
        /// <summary>
        /// Returns DateTime.MaxValue when the operation cannot be timed: in deficit mode for a
        /// batch with a deficit, or when a consuming product's first operation has no completion
        /// time. Otherwise res starts at SO.EndDate and is pulled earlier by the limits below.
        /// </summary>
        public override DateTime StartOper(POper oper)
        {
            PIzdPartia partia = oper.Partia;

            if(this.Sheduler.DeficitMode && partia.HasDeficit)
                return DateTime.MaxValue;

            var izdelie = oper.Partia.PIzdelie;

            var res = SO.EndDate;
            // Batch quantity in this product's units, later converted into units of each consuming
            // product.
            int count = Sheduler.GetCount1(partia);

            // IxsafenDateTime.MinValue marks an unset "end before" limit, so it is skipped rather
            // than pulling the start back to the minimum date.
            if(res > oper.EndBeforeOper && oper.EndBeforeOper != IxsafenDateTime.MinValue)
                res = oper.EndBeforeOper;

            // The batch's last operation is bounded by the products that use this product, through
            // its applicability links.
            if(oper.IsLastOper)
            {
                var lastOper = partia.LastOper;
                if(lastOper != null)
                {
                    if(res > lastOper.EndBeforeOper && lastOper.EndBeforeOper != IxsafenDateTime.MinValue)
                    {
                        res = lastOper.EndBeforeOper;
                    }
                }

                var applicabilities = izdelie.Row.GetApplicabilities();

                foreach(Link link in applicabilities)
                {
                    var row = link.Row as Row;
                    // Only Row links whose parent chapter is the product chapter are counted.
                    if(row != null && link.ParentChapterId == Service.GuidHelper.Izdelie)
                    {
                        // Converts the quantity into consuming-product units, rounding up; e.g.
                        // count 10 with Kolvo 3 gives ceil(3.33) = 4.
                        int count1 = (int) Math.Ceiling(count/Convert.ToDouble(link["Kolvo"]));

                        var izd = Sheduler.SD.GetIzdelie(row.ObjectId);

                        if(izd != null && izd.Opers.Count > 0 && izd.FirstOper != null)
                        {
                            // Partial-completion start mode is rejected for a consumer in backward
                            // order.
                            if(Sheduler.Get_StartOper(oper) == Enums.Enum_StartOper.Start)
                            {
                                throw new Exception("Для обратного порядка режим частичного завершения недопустим");
                            }

                            DateTime lastIzdelieEnd = Sheduler.GetCompletedDateTime(izd.FirstOper.Row.ObjectId,
                                Guid.Empty, count1, false);

                            if(lastIzdelieEnd == DateTime.MaxValue)
                            {
                                return DateTime.MaxValue;
                            }

                            // Only an earlier completion tightens res, and
                            // GetTimeStartBeforeIzdelie then recomputes res from that moment; a
                            // later completion leaves res unchanged.
                            if(lastIzdelieEnd < res)
                            {
                                res = lastIzdelieEnd;
                                res = oper.GetTimeStartBeforeIzdelie(izd, res);
                            }
                            oper.TempCreatedCount = null;
                        }
                    }
                }

                // Material deficit accounting is rejected only when a usable time was found.
                if(Sheduler.DeficitMode && SO.CheckMaterialsDeficit && res != DateTime.MaxValue)
                {
                    throw new Exception("Для обратного порядка режим учета ресурсов недопустим");
                }
            }
            else
            {
                var nextOper = partia.GetNextOpers(oper).FirstOrDefault();

                // Skips following operations that have no workplaces or a zero quantity, so the
                // bound comes from the nearest one that is actually scheduled.
                while(nextOper != null && (!nextOper.HasRabMesta || nextOper.Kolvo == 0))
                {
                    nextOper = partia.GetNextOpers(nextOper).FirstOrDefault();
                }

                var count1 = Sheduler.GetCount1(oper, false);

                if(nextOper != null)
                {
                    var count_next = Sheduler.GetCount1(nextOper, false);

                    // The next operation bounds this one only if it still has quantity to
                    // schedule, or if completions outside this schedule are being checked.
                    if(count_next > 0 || SO.CheckNotThisShedulleCompleted)
                    {
                        if(Sheduler.Get_StartOper(oper) == Enums.Enum_StartOper.Start)
                        {
                            throw new Exception("Для обратного порядка режим частичного завершения недопустим");
                        }

                        // Replaces res outright rather than taking the minimum, so the end date
                        // and the operation's own limit set above no longer apply on this path.
                        res = Sheduler.GetCompletedDateTime(nextOper.ParentOper.ObjectId,
                            partia.Row.ObjectId, count1, false, true);

                        res = oper.GetTimeStartBeforeNextOper(nextOper, res);
                        oper.TempCreatedCount = null;
                    }
                }
            }

            return res;
        }

        public override DateTime GetOperTime(POper oper)
        {
            return oper.GetStart();
        }

        public override DateTime GetOperTime(POperTime operTime)
        {
            return operTime.TimeStart;
        }

        /// <summary>
        /// Picks the awake workplace with operations whose Step1Last is latest. A workplace whose
        /// last sorted operation starts at or after its own Step1Last wins only if that operation
        /// starts later than the current pick's last operation. Example: A (Step1Last 10:00, last
        /// operation 9:00) is picked first. B (Step1Last 12:00, last operation 12:30) then replaces
        /// it because 12:30 &gt; 9:00. Returns null if no workplace qualifies.
        /// </summary>
        public override PRabMesto GetFirstRabMesto()
        {
            DateTime maxTime = DateTime.MinValue;
            PRabMesto first = null;
            
            foreach(PRabMesto mesto in this.Sheduler.SD.RabMesta.Values)
            {
                // Sorting must come first, because the choice reads the last element in comparer
                // order.
                mesto.SortSelOpers(new ShedullerRabMestoOpersComparer(SD, SO, mesto));
                if(mesto.SelOpers1.Count > 0 && !mesto.Sleep)
                {
                    POper lastOper = mesto.SelOpers1[mesto.SelOpers1.Count - 1];

                    if(first != null)
                    {
                        if(lastOper.StartOnStep1 >= mesto.Step1Last)
                        {
                            var firstLastOper = first.SelOpers1[first.SelOpers1.Count - 1];
                            if(lastOper.StartOnStep1 > firstLastOper.StartOnStep1)
                            {
                                maxTime = mesto.Step1Last;
                                first = mesto;
                            }
                        }
                        else if(mesto.Step1Last > maxTime)
                        {
                            maxTime = mesto.Step1Last;
                            first = mesto;
                        }
                    }
                    else if(mesto.Step1Last > maxTime)
                    {
                        maxTime = mesto.Step1Last;
                        first = mesto;
                    }
                }
            }

            return first;
        }

        /// <summary>
        /// Prefers the operation the workplace is sleeping on, if it is still among the selected
        /// operations. Next comes the first sorted operation starting at or after Step1Last, and
        /// otherwise the last sorted operation.
        /// </summary>
        public override POper GetCurrentOper(PRabMesto mesto)
        {
            List<POper> sorted = null;

            if(mesto != null)
            {
                mesto.SortSelOpers(new ShedullerRabMestoOpersComparer(SD, SO, mesto));
                sorted = mesto.SelOpers1;
            }

            DateTime time = mesto.Step1Last;
            POper oper = null;

            if(mesto.SleepBy != null)
            {
                foreach(var selectedOper in sorted)
                {
                    if(selectedOper == mesto.SleepBy)
                    {
                        oper = selectedOper;
                        break;
                    }
                }
            }

            if(oper == null)
            {
                foreach(POper selectedOper in sorted)
                {
                    if(selectedOper.StartOnStep1 >= time)
                    {
                        oper = selectedOper;
                        break;
                    }
                }
            }

            if(oper == null)
                oper = sorted[sorted.Count - 1];
            return oper;
        }

        /// <summary>
        /// In backward order, the operations placed after this one are its predecessors within the
        /// batch.
        /// </summary>
        public override System.Collections.Generic.List<POper> AddNextOpersToRabMesta(POper oper)
        {
            PIzdPartia partia = oper.Partia;

            List<POper> prevOpers = partia.GetPrevOpers(oper);
            // When there are no predecessors, this is the batch's first operation, so the last
            // operations of every batch of its component products are returned instead. Component
            // links that SD cannot resolve are skipped.
            if(prevOpers.Count == 0)
            {
                var izdelia = new List<PIzdelie>();
                foreach(Link izdL in partia.PIzdelie.Izdelia)
                {
                    var izd = SD.GetIzdelie(izdL.ChildRowId);
                    if(izd != null)
                        izdelia.Add(izd);
                }

                foreach(var izdelie in izdelia)
                {
                    foreach(PIzdPartia izdPartia in izdelie.Partias)
                    {
                        // Only calculatable operations are considered, filtered to those marked as
                        // last.
                        var lastOpers = izdPartia.CalculatableOpers.FindAll(x => x.IsLastOper);
                        prevOpers.AddRange(lastOpers);
                    }
                }
            }

            return prevOpers;
        }
    }
}
