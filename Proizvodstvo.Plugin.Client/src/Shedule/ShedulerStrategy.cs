/*
 * Computes when each production operation can start and picks which workstation and operation the
 * scheduler runs next. Assigning the Sheduler property copies the scheduler's data and options
 * into SD and SO. StartOper derives a start time from the option start date, the completion of
 * child items or of the preceding operation and, in deficit mode, material availability.
 * GetFirstRabMesto chooses a workstation from SD, and GetCurrentOper chooses an operation on it.
 * AddNextOpersToRabMesta returns the operations that follow a started one, including the first
 * operations of parent items that link to its item as a child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calculation.Database;
using System.Windows.Forms;
using Service;


namespace Proizvodstvo.Plugin.Client.Shedule
{
    /// <summary>
    /// Every public method is virtual, so a derived strategy can replace any single step of the
    /// start-time or selection rules.
    /// </summary>
    public class ShedulerStrategy
    {
        private Sheduler sheduler;
        internal ShedulerData SD;

        public Sheduler Sheduler
        {
            get => sheduler;
            set
            {
                // The field is set before SD and SO are read because the getter used on the next
                // lines returns it; assigning null throws there.
                sheduler = value;
                SD = Sheduler.SD;
                SO = Sheduler.SO;
            }
        }


        #region Алгоритм расчета сдвигов операций


        /// <summary>
        /// Returns the earliest start for the operation, only ever raising timeNeed from the
        /// options start date; DateTime.MaxValue means it cannot be scheduled yet.
        /// </summary>
        public virtual DateTime StartOper(POper oper)
        {
            var partia = oper.Partia;
            // In deficit mode a batch already flagged as short of materials is never started.
            if (Sheduler.DeficitMode)
                if (partia.HasDeficit)
                    return DateTime.MaxValue;
            var izdelie = oper.Partia.PIzdelie;
            var timeNeed = SO.StartDate;

            int count1 = Sheduler.GetCount1(partia);
            if (timeNeed < oper.StartAfterOper)
                timeNeed = oper.StartAfterOper;

            DateTime temp;
            // Operations at level zero, or sharing a parent with the batch's first operation, open
            // the batch and wait on child items and materials; any other operation waits on its
            // predecessor.
            if ((oper.LevelOper == 0) || (partia.FirstOper.ParentOper == oper.ParentOper))
            {
                if ((partia.FirstOper != null) && (timeNeed < partia.FirstOper.StartAfterOper))
                {
                    timeNeed = partia.FirstOper.StartAfterOper;
                }
                #region Сначала рассчитать относительно деталей
                if (izdelie.Level >= 0)
                    foreach (Link link in izdelie.Row.OwnLinks)
                    {
                        var childRow = link.ChildRow as Row;
                        if (childRow == null) continue;
                        if (link.ChildChapterId == GuidHelper.Izdelie)  //сначала детали...
                        {
                            // Quantity of the child item needed for this batch, rounded up: Kolvo
                            // 2.5 with count1 3 gives 7.5, so 8.
                            int posibleCount = (int)Math.Ceiling(Convert.ToDouble(link["Kolvo"]) * count1);
                            var otherIzdelie = Sheduler.SD.PIzdelia[link.ChildRow.ObjectId];
                            {
                                if (otherIzdelie.Opers.Count > 0)
                                {
                                    if (otherIzdelie.LastOper != null)
                                    {
                                        // Both start modes wait for the same completion time of
                                        // the child item's last operation; in either case
                                        // TempCreatedCount is left null.
                                        if (Sheduler.Get_StartOper(oper) == Enums.Enum_StartOper.eb)
                                        {
                                            oper.TempCreatedCount = null;
                                            var time = Sheduler.GetCompletedDateTime(otherIzdelie.LastOper.Row.ObjectId, Guid.Empty, posibleCount);
                                            if (time > timeNeed)
                                            {
                                                timeNeed = time;
                                                // The completion time is then adjusted by the
                                                // operation's own rule for starting after that child
                                                // item.
                                                timeNeed = oper.GetTimeStartAfterIzdelie(otherIzdelie, timeNeed);
                                            }
                                        }
                                        else
                                        {
                                            var time = Sheduler.GetCompletedDateTime(otherIzdelie.LastOper.Row.ObjectId, Guid.Empty, posibleCount);
                                            if (time > timeNeed)
                                            {
                                                timeNeed = time;
                                                timeNeed = oper.GetTimeStartAfterIzdelie(otherIzdelie, timeNeed);
                                            }
                                            oper.TempCreatedCount = null;
                                        }
                                    }
                                }
                            }
                        }
                    }
                #endregion


                #region Посмотреть требование по материалам
                // Materials are checked only in deficit mode with the option on, and only while a
                // finite start exists.
                if (Sheduler.DeficitMode)
                    if (SO.CheckMaterialsDeficit)
                        if (timeNeed != DateTime.MaxValue)
                        {
                            //необходимые материалы для детали
                            double dblExists;
                            DateTime date = Sheduler.GetResource(partia.PZakaz.Row.ObjectId, partia.PZakaz.Row.ObjectId, 1, false, out dblExists);
                            //ищем материал на ЗАКАЗ (сначала на позицию заказа (пустопорожняя работа), потом на ЗАКАЗ)
                            if (date == DateTime.MaxValue)
                            {
                                // The second lookup runs only when the first gives MaxValue; if
                                // either finds a date, the material check ends without changing
                                // timeNeed.
                                date = Sheduler.GetResource(partia.PZakaz.Row.ObjectId, partia.Izdelie.ObjectId, 1, false, out dblExists);
                                if (date == DateTime.MaxValue)
                                {
                                    foreach (Link link in partia.Materials)
                                    {
                                        double dblKolvo;
                                        dblKolvo = (double)((dynamic)link).Kolvo;
                                        // Material links with zero or negative quantity impose no
                                        // constraint.
                                        if (dblKolvo > 0)
                                        {
                                            date = Sheduler.GetResource(partia.PZakaz.Row.ObjectId, link.ChildRow.ProductId, dblKolvo, true, out dblExists);
                                            if (date > timeNeed)
                                            {
                                                // MaxValue means no matching material can be found,
                                                // so the batch is flagged and later calls return
                                                // MaxValue at once.
                                                if (date == DateTime.MaxValue)
                                                {
                                                    //подходящих материалов нет - действительно нехватка
                                                    partia.HasDeficit = true;
                                                }

                                                // Once timeNeed becomes MaxValue, no later material
                                                // can raise it further.
                                                timeNeed = date;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                #endregion

            }
            else
            {
                //определяем предыдущую операцию внутри партии
                POper preOper = partia.GetPrevOpers(oper).FirstOrDefault();

                //поиск предыдущих операций среди полуфабрикатов - там тоже может осуществляться запуск
                while ((preOper != null) && ((!preOper.HasRabMesta) || (preOper.Kolvo == 0)))
                    preOper = partia.GetPrevOpers(preOper).FirstOrDefault();

                //кол-во которое может быть запущенно в текущей операции 
                int curOperCount = Sheduler.GetCount1(oper, false);

                // With no preceding operation that has workstations and a nonzero quantity,
                // timeNeed is left as computed so far.
                if (preOper != null)
                {
                    int preOperCount = Sheduler.GetCount1(preOper, false);
                    // The predecessor is waited on when it has a quantity to run, or always when
                    // the option to check completions outside this schedule is set.
                    if ((preOperCount > 0) || SO.CheckNotThisShedulleCompleted)
                    {
                        if (Sheduler.Get_StartOper(oper) == Enums.Enum_StartOper.eb)
                        {
                            // Completion records of the predecessor for this operation's quantity
                            // are kept in TempCreatedCount; the first record gives the start, and
                            // an empty list makes the operation unschedulable.
                            List<CreatedCount> li = Sheduler.GetCompletedDateTimes(preOper.ParentOper.ObjectId, partia.Row.ObjectId, curOperCount, false, true);
                            oper.TempCreatedCount = li;
                            if (li.Count > 0)
                            {
                                temp = oper.GetTimeStartAfterPrevOper(preOper, li[0].Time);
                                if (temp > timeNeed)
                                    timeNeed = temp;
                            }
                            else
                                timeNeed = DateTime.MaxValue;
                        }
                        else
                        {
                            // The other start mode uses a single completion time and keeps no
                            // records.
                            temp = Sheduler.GetCompletedDateTime(preOper.ParentOper.ObjectId, partia.Row.ObjectId, curOperCount, false, true);
                            temp = oper.GetTimeStartAfterPrevOper(preOper, temp);
                            if (temp > timeNeed)
                                timeNeed = temp;
                            oper.TempCreatedCount = null;
                        }
                    }
                }

            }
            return timeNeed;

        }


        /// <summary>
        /// End time of an operation, taken from the operation itself.
        /// </summary>
        public virtual DateTime GetOperTime(POper oper)
        {
            return oper.GetEnd();
        }

        /// <summary>
        /// End time of one time slot, read directly from it.
        /// </summary>
        public virtual DateTime GetOperTime(POperTime operTime)
        {
            return operTime.TimeEnd;
        }  

        #endregion

        #region служебные алгоритмы

        /// <summary>
        /// Returns a workstation whose SelOpers1 is non-empty and that is not sleeping, or null if
        /// none. Each workstation's SelOpers1 is sorted first, including skipped ones. Example: A
        /// (Step1Last 10:00, first op 9:00) is taken; B (Step1Last 8:00, first op 11:00) starts
        /// after its Step1Last and 11:00 is not earlier than 9:00, so A stays; C (Step1Last 9:30,
        /// first op 9:00) has 9:30 before 10:00, so C wins.
        /// </summary>
        public virtual PRabMesto GetFirstRabMesto()
        {
            var dt = DateTime.MaxValue;
            PRabMesto result = null;
            foreach (var mesto in Sheduler.SD.RabMesta.Values)
            {
                /*Сначала сортируем по наименьшему StartOnStep1. Среди тех операций, которые имеют одинаковый StartOnStep1 - по номеру.*/
                mesto.SortSelOpers(new ShedullerRabMestoOpersComparer(SD, SO, mesto));
                if (mesto.SelOpers1.Count > 0 && !mesto.Sleep)
                {
                    POper oper = mesto.SelOpers1[0];
                    // A candidate whose first operation starts at or after its own Step1Last
                    // replaces the current pick only if that operation starts before the pick's
                    // first operation.
                    if (result != null && oper.StartOnStep1 >= mesto.Step1Last)//мы уже нашли РМ с запуском операции раньше, чем время заканчивания 
                    {
                        var oper1 = result.SelOpers1[0]; //нашли РМ с запуском раньше всех на первом этапе
                        if (oper.StartOnStep1 < oper1.StartOnStep1)
                        {
                            dt = mesto.Step1Last;
                            result = mesto;
                        }
                    }
                    else if (mesto.Step1Last < dt)
                    {
                        // Otherwise the workstation with the earliest Step1Last wins.
                        dt = mesto.Step1Last;
                        result = mesto;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Picks the operation to run on a workstation; SelOpers1 must hold at least one operation,
        /// which GetFirstRabMesto guarantees for what it returns.
        /// </summary>
        public virtual POper GetCurrentOper(PRabMesto mesto)
        {
            List<POper> selOpers = null;
            if (mesto != null)
            {
                /*Сначала сортируем по наименьшему StartOnStep1. Среди тех операций, которые имеют одинаковый StartOnStep1 - по номеру.*/
                mesto.SortSelOpers(new ShedullerRabMestoOpersComparer(SD, SO, mesto));
                selOpers = mesto.SelOpers1;
            }


            DateTime dt = mesto.Step1Last;
            POper oper = null;

            // An operation the workstation is sleeping on takes precedence if it is still among
            // the selected ones.
            if (mesto.SleepBy != null)
            {
                #region Работа со спящими операциями
                foreach (var po in selOpers)
                    if (po == mesto.SleepBy)
                    {
                        oper = po;
                        break;
                    }
                #endregion
            }

            if (oper == null)
            {
                foreach (var po in selOpers)
                {
                    // Next choice is the first operation in sorted order that can start by the
                    // workstation's Step1Last.
                    if (po.StartOnStep1 <= dt)
                    {
                        oper = po;
                        break;
                    }
                }
            }

            //выбираем первую по списку
            if (oper == null)
            {
                // If every operation starts later, the first in sorted order is taken.
                oper = selOpers[0];
            }
            return oper;
        }



        /// <summary>
        /// Когда запустилась операция - надо посмотреть - можно ли запустить и следующие операции
        /// </summary>
        /// <param name="oper"></param>
        /// <returns></returns>
        public virtual List<POper> AddNextOpersToRabMesta(POper oper)
        {
            // The list comes from the batch's own following operations.
            PIzdPartia partia = oper.Partia;
            List<POper> NextOpers = partia.GetNextOpers(oper);

            // With no following operation in the batch, the item is finished, so work passes to
            // items of the same order that link to it as a child.
            if (NextOpers.Count == 0)
            {
                List<PIzdelie> uses = partia.PZakaz.Izdelia.FindAll(delegate (PIzdelie x)
                    { return x.Izdelia.Find(delegate (DBObject y)
                    { return (y as BaseLink).ChildRowId == partia.PIzdelie.Row.ObjectId; }) != null; });

                foreach (PIzdelie izdelie in uses)
                {
                    foreach (PIzdPartia partia1 in izdelie.Partias)
                    {
                        // For each batch of such a parent item, the operations sharing the parent
                        // of its first calculable operation are its starting operations.
                        List<POper> nextOpers1 = partia1.CalculatableOpers
                            .FindAll(delegate (POper x)
                            { return x.ParentOperId == partia1.CalculatableOpers[0].ParentOperId; });
                        NextOpers.AddRange(nextOpers1);
                    }
                }
            }

            return NextOpers;
        }
        #endregion

        /// <summary>
        /// Scheduler options, null until the Sheduler property is assigned.
        /// </summary>
        internal ShedulerOptions SO = null;
    }
}
