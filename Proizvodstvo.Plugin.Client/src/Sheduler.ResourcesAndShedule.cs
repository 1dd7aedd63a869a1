/*
 * Keeps per-order pools of available resources and per-object lists of finished quantities, each
 * list re-sorted by its comparer after every insert. Lookups report when a requested quantity is
 * covered and can consume what they take. Shedule drives a scheduling pass. At level 0 it locks
 * the zakazs, seeds the resource pools from SD.Materials and reloads work-place calendars. It then
 * gathers and sorts every partia, removes oper times it may delete, clears the finished-quantity
 * tables and runs Step1. If SD.PSbors is non-empty, it repeats the pass at level 1; level 0 then
 * unlocks the zakazs, creates rows and updates completion times.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calculation;
using Calculation.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList.Nodes;
using System.Windows.Forms;
using Calculation.Database;
using Proizvodstvo.Plugin.Server;
using Service;
using Proizvodstvo.Plugin.Client;
using Proizvodstvo.Plugin.Client.Shedule;
using DevExpress.XtraTreeList;

namespace Proizvodstvo.Plugin.Client
{
    public partial class Sheduler
    {

        /// <summary>
        /// Records that count units of objectId become available at curTime under zakazGuid,
        /// creating the nested maps on first use. Guid.Empty as zakazGuid is the shared pool that
        /// GetResource falls back to. Entries are never merged, so adding the same time twice gives
        /// two list items.
        /// </summary>
        public void AddResource(Guid zakazGuid, Guid objectId, DateTime curTime, double count)
        {
            Dictionary<Guid, List<ResourceCount>> res = null;
            if (!this.resources.TryGetValue(zakazGuid, out res))
            {
                res = new Dictionary<Guid, List<ResourceCount>>();
                this.resources[zakazGuid] = res;
            }
            if (!res.ContainsKey(objectId))
            {
                res[objectId] = new List<ResourceCount>();
            }

            res[objectId].Add(new ResourceCount(curTime, count, objectId));
            // Re-sorting after every insert keeps each list in the order ResourceCountComparer
            // gives, and GetResource takes entries from the front of that order.
            res[objectId].Sort(new ResourceCountComparer());
        }
        /// <summary>
        /// Returns the time at which count units of objectId are covered, first from the zakazGuid
        /// pool and then from the shared Guid.Empty pool, or DateTime.MaxValue on a shortfall;
        /// existCount reports the amount found. With decreaseCount the consumed amounts are
        /// subtracted in place. Example: the order pool holds 3 at T1 and 4 at T2, and count is 5.
        /// T1 adds 3, T2 covers the remaining 2, the result is T2, and T2's entry drops to 2.
        /// </summary>
        internal DateTime GetResource(Guid zakazGuid, Guid objectId, double count, bool decreaseCount, out double existCount)
        {
            Dictionary<Guid, Dictionary<Guid, List<ResourceCount>>> res = this.resources;
            DateTime result = DateTime.MaxValue;

            existCount = 0;

            if (res.ContainsKey(zakazGuid))
            {
                Dictionary<Guid, List<ResourceCount>> d = res[zakazGuid];
                double totalCount = 0;
                // d[objectId] is indexed directly, so once an order has a pool it must hold a list
                // for objectId.
                for (int i = 0; totalCount < count && i < d[objectId].Count; i++)
                {
                    ResourceCount r = d[objectId][i];
                    // The entry that closes the gap sets the result time, and only the remainder
                    // count - totalCount is taken from it.
                    if (totalCount + r.Count >= count)
                    {
                        result = r.Time;
                        if (decreaseCount)
                            r.Count = r.Count - (count - totalCount);
                        // The need is now fully covered, so the running total becomes count and the
                        // shared pool is not consulted.
                        totalCount = count;
                        break;
                    }
                    else
                    {
                        // An entry that does not close the gap is counted whole and, when
                        // consuming, zeroed.
                        totalCount += r.Count;
                        if (decreaseCount)
                            r.Count = 0;
                    }
                }
                existCount = totalCount;

            }

            // Reached when the order had no pool or its pool fell short; the shared Guid.Empty
            // pool, which must exist, continues the running total from existCount.
            if (existCount < count)
            {
                Dictionary<Guid, List<ResourceCount>> d = res[Guid.Empty];
                double totalCount = existCount;
                int i = 0;
                if (d.ContainsKey(objectId))
                {
                    for (; totalCount < count && i < d[objectId].Count; i++)
                    {
                        ResourceCount r = d[objectId][i];
                        if (totalCount + r.Count >= count)
                        {
                            if (r.Time > result) result = r.Time;
                            if (decreaseCount)
                                r.Count = r.Count - (count - totalCount);
                            totalCount = count;
                            break;
                        }
                        else
                        {
                            totalCount += r.Count;
                            if (decreaseCount)
                                r.Count = 0;
                        }
                    }
                }
                existCount = totalCount;
            }
            // Any shortfall left after both pools makes the result DateTime.MaxValue, while
            // amounts already consumed stay consumed.
            if (existCount < count)
                result = DateTime.MaxValue;
            else
            { }

            return result;
        }


        /// <summary>
        /// Records count finished units of izdId made on objectId at curTime, in endTimesPartia
        /// when partia is set and in endTimes otherwise. Zero counts are dropped, so they never
        /// become entries. One list holds entries for many products and is re-sorted with
        /// CreatedCountComparer after each insert.
        /// </summary>
        private void AddCompletedCount(Guid objectId, Guid izdId, DateTime curTime, double count, bool partia)
        {
            if (count == 0) return;
            var c = partia ? this.endTimesPartia : this.endTimes;
            if (!c.ContainsKey(objectId))
            {
                c[objectId] = new List<CreatedCount>();
            }

            c[objectId].Add(new CreatedCount(curTime, count, izdId));
            c[objectId].Sort(new CreatedCountComparer());
        }

        /// <summary>
        /// Walks the finished entries for izdId in sorted order and returns every entry touched
        /// until count is covered. Entries for other products are skipped without counting. The
        /// running total grows with each partial entry, so the loop stops once count is covered
        /// or at the end of the list.
        /// </summary>
        internal List<CreatedCount> GetCompletedDateTimes(Guid objectId, Guid izdId, double count, bool decreaseCount, bool partia)
        {
            var c = partia ? this.endTimesPartia : this.endTimes;
            List<CreatedCount> result = new List<CreatedCount>();
            if (c.ContainsKey(objectId))
            {
                double totalCount = 0;

                int i = 0;
                while (totalCount < count && i < c[objectId].Count)
                {
                    CreatedCount r = c[objectId][i];
                    if(r.IzdId == izdId)
                    { 
                        if (totalCount + r.Count >= count)
                        {
                            result.Add(r);
                            // The returned entries are the same objects whose Count is reduced
                            // here, so callers see the amounts left, not the amounts taken.
                            if (decreaseCount)
                                r.Count = r.Count - (count - totalCount);
                            totalCount = count - totalCount;
                            break;
                        }
                        else
                        {
                            result.Add(r);
                            totalCount += r.Count;
                            if (decreaseCount)
                                r.Count = 0;
                        }
                    }
                    i++;
                }
            }



            // An unknown objectId gives an empty list, and a shortfall still returns every
            // matching entry walked.
            return result;
        }
        /// <summary>
        /// Uses the same walk as GetCompletedDateTimes but returns only the time of the entry that
        /// completes count. It returns DateTime.MaxValue when objectId is unknown or the matching
        /// entries fall short. Example: izdId has 2 at T1 and 5 at T2, and count is 4. T1 adds 2,
        /// T2 covers the last 2, the method returns T2, and by default 3 remain at T2.
        /// </summary>
        internal DateTime GetCompletedDateTime(Guid objectId, Guid izdId, double count, bool decreaseCount = true, bool partia = false)
        {
            var c = partia ? this.endTimesPartia : this.endTimes;
            DateTime result = DateTime.MaxValue;
            if (c.ContainsKey(objectId))
            {
                double totalCount = 0;
                
                int i = 0;
                while (totalCount < count && i < c[objectId].Count)
                {
                    CreatedCount r = c[objectId][i];
                    if (r.IzdId == izdId)
                    {
                        if (totalCount + r.Count >= count)
                        {
                            result = r.Time;
                            if (decreaseCount)
                                r.Count = r.Count - (count - totalCount);
                            totalCount = count;
                            break;
                        }
                        else
                        {
                            totalCount += r.Count;
                            if (decreaseCount)
                                r.Count = 0;
                        }
                    }
                    // The index advances on every entry, matching or not, so other products'
                    // entries are passed over.
                    i++;
                }

                if (totalCount < count)
                    result = DateTime.MaxValue;
            }
            
            return result;
        }


        

        /// <summary>
        /// Runs one scheduling pass. Level 0 is the outer call, and level 1 is the nested call made
        /// for sbors.
        /// </summary>
        private void Shedule(Task task, ShedulerData sd, int level)
        {
            // A fresh strategy is created on every call, the nested one included, and points back
            // to this scheduler.
            if (!SO.Backward)
                Strategy = new ShedulerStrategy();
            else Strategy = new ShedulerBackwardStrategy();

            Strategy.Sheduler = this;

            // Zakazs are locked only at level 0 and unlocked later in that same call, so the
            // level-1 pass runs while they are locked.
            if (level == 0)
            {
                foreach (PZakaz zakaz in sd.Zakazs)
                {
                    zakaz.Lock();
                }
            }
            if (level == 1)
            {
                // A level-1 call returns at once when curStep1Count exceeds MaxStep1Count,
                // skipping the whole pass.
                if (curStep1Count > MaxStep1Count) return;
            }


            // Flattens the partias of each izdelie of each zakaz into one list, in zakaz and then
            // izdelie order, before sorting.
            List<PZakaz> zakazs = sd.Zakazs;
            List<PIzdPartia> partias = new List<PIzdPartia>();
            for (int zakazIndex = 0; zakazIndex < zakazs.Count; zakazIndex++)
            {
                PZakaz zakaz = zakazs[zakazIndex];
                for (int izdIndex = 0; izdIndex < zakaz.Izdelia.Count; izdIndex++)
                {
                    PIzdelie izd = zakaz.Izdelia[izdIndex];
                    foreach (PIzdPartia p in izd.Partias)
                    {
                        partias.Add(p);
                    }
                }
            }

            if (level == 0)
            {
                // Materials are loaded only when none are cached, so later passes reuse the same
                // data.
                if (SD.Materials.Count == 0)
                {
                    SD.LoadMaterials(SO.CheckMaterialsExist);
                }

                foreach (var material in SD.Materials)
                {
                    foreach (var mat in material.Value)
                    {
                        // Entries with no Material become resources at DateTime.MinValue, worth 1
                        // if Completed and 0 otherwise. Order-bound material counts Rezerv plus
                        // Vidano, the Guid.Empty key counts Svobod, and both are available from
                        // DateTime.Now.
                        if (((dynamic)mat.Value).Material == null)
                        {
                            Guid putObject = material.Key;
                            Guid forObject = mat.Key;
                            DateTime start = DateTime.MinValue;
                            this.AddResource(putObject, forObject, start, ((dynamic)mat.Value).Completed ? 1 : 0);
                        }
                        else
                        {
                            if (material.Key != Guid.Empty)
                            {
                                AddResource(material.Key, mat.Key, DateTime.Now, ((dynamic)mat.Value).Rezerv + ((dynamic)mat.Value).Vidano);
                            }
                            else
                            {
                                AddResource(material.Key, mat.Key, DateTime.Now, ((dynamic)mat.Value).Svobod);
                            }
                        }
                    }
                }

            }

            // The sorted order here is the order in which partias are handled below and handed to
            // Step1.
            Proizvodstvo.Plugin.Client.Shedule.Sorter<PIzdPartia>.SelectionSort(partias, new ShedullerPartiaComparer(sd, SO));

            // SO is removed from every work place while oper times are being removed, and it is
            // restored before UpdateOperTimesAfterStartDate.
            foreach (var r in SD.RabMesta)
            {
                r.Value.SO = null;
            }
            if (level == 0)
            {
                foreach (var r in SD.RabMesta)
                {
                    // At level 0 each calendar is reset and its items are reloaded from
                    // SO.StartDate onward.
                    r.Value.calendar = null;
                    r.Value.RabCalendar.LoadItems(SO.StartDate, IxsafenDateTime.MaxTime);
                }
            }


            for (int partiasIndex = 0; partiasIndex < partias.Count; partiasIndex++)
            {
                PIzdPartia partia = partias[partiasIndex];
                foreach (POper oper in partia.Opers)
                {
                    // When a PSchedule is present, opers for which GetCount1 returns -1 are left
                    // untouched.
                    if (SD.PSchedule != null && SD.PSchedule.GetCount1(oper) == -1)
                    {
                        //ставить только определённые опреации, загружены не все
                        continue;
                    }
                    // A copy is needed because RemoveOperTime changes oper.OperTimes while the
                    // loop below runs.
                    List<POperTime> removeOperTimes = new List<POperTime>();
                    removeOperTimes.AddRange(oper.OperTimes);
                    if (!((Calculation.Database.DBObject)oper.Row).CanEdit())
                    {
                        continue;
                    }
                    // Frozen opers are skipped on the nested pass; on the other paths the temp
                    // freeze flag is cleared.
                    if (((Calculation.Database.ObjectBase)oper.Row).FlagExist(Calculation.Database.ObjectFlagsTemp.ofFreezed) && level != 0)
                    {
                        continue;
                    }
                    ((Calculation.Database.ObjectBase)oper.Row).ResetFlag(Calculation.Database.ObjectFlagsTemp.ofFreezed);
                    // Opers already calculated keep their times.
                    if (oper.Calculated)
                    {
                        continue;
                    }

                    foreach (POperTime ot in removeOperTimes)
                    {
                        bool ok = true;
                        // Oper times without a row are kept.
                        if (((ObjectBase)ot.Row) == null)
                        { 
                        }
                        else
                        {
                            // An oper time is removed only if its row can be deleted, its oper is
                            // not calculated, it is not frozen, and it is neither calculated nor
                            // completed.
                            if (!((Calculation.Database.DBObject)ot.Row).CanDelete()) ok = false;
                            if (oper.Calculated) ok = false;
                            if (((Calculation.Database.ObjectBase)ot.Row).FlagExist(Calculation.Database.ObjectFlags.Freezed)) ok = false;
                            if (ot.Calculated || ot.Completed) ok = false;
                            
                            if (ok)
                            {
                                oper.RemoveOperTime(ot);
                                if (oper.PRabMesto != null && sd.RabMesta.ContainsKey(((DBObject)oper.PRabMesto).ObjectId))
                                {
                                }
                                // At level 0 the link from the oper row to the oper time's product
                                // is removed too, and a child row that is not new is queued as
                                // deleted.
                                if (level == 0)
                                {
                                    LinkList lnks = ((DBWrapper)oper).Row.OwnLinks.FindByChildRowId(((ObjectBase)((DBWrapper)ot).Row).ProductId);
                                    if (lnks.Count > 0)
                                    {
                                        BaseLink lnk = lnks[0];
                                        ((DBWrapper)oper).Row.RemoveLink(lnk as Link);
                                        if (lnk.ChildRow != null && ((DBObject)lnk.ChildRow).IsNew == false)
                                            ((DBWrapper)oper).Row.AddDeleted((DBObject)lnk.ChildRow);
                                    }
                                }
                            }
                        }
                    }
                    // Sbor oper times get a similar check, with the freeze test on the sbor row
                    // applied only at non-zero levels. A removed time is also taken off the oper's
                    // work place when sd holds it.
                    if (oper.PSbor != null)
                    {
                        removeOperTimes = new List<POperTime>();
                        removeOperTimes.AddRange(oper.PSbor.OperTimes);
                        foreach (POperTime ot in removeOperTimes)
                        {
                            bool ok = true;
                            if (((ObjectBase)ot.Row) == null)
                            {
                            }
                            else
                            {
                                if (!((Calculation.Database.DBObject)ot.Row).CanDelete()) ok = false;
                                if (((Calculation.Database.ObjectBase)oper.PSbor.Row).FlagExist(Calculation.Database.ObjectFlagsTemp.ofFreezed) && level != 0) ok = false;
                                if (ot.Calculated || ot.Completed) ok = false;
                                if (ok)
                                {
                                    oper.PSbor.RemoveOperTime(ot);
                                    if(oper.PRabMesto != null && sd.RabMesta.ContainsKey(((DBObject)oper.PRabMesto).ObjectId) )
                                    {
                                        PRabMesto rm = sd.RabMesta[((DBObject)oper.PRabMesto).ObjectId];
                                        rm.RemoveOperTime(ot);
                                    }
                                    if (level == 0)
                                    {
                                        LinkList lnks = ((DBWrapper)oper.PSbor).Row.OwnLinks.FindByChildRowId(((ObjectBase)((DBWrapper)ot).Row).ProductId);
                                        if (lnks.Count > 0)
                                        {
                                            BaseLink lnk = lnks[0];
                                            
                                            ((DBWrapper)oper.PSbor).Row.RemoveLink(lnk as Link);
                                            // Here the child row is queued as deleted whether or
                                            // not it is new.
                                            if (lnk.ChildRow != null)
                                                ((DBWrapper)oper.PSbor).Row.AddDeleted((DBObject)lnk.ChildRow);
                                        }
                                    }
                                }
                            }
                        }
                    }



                    if (level == 0 && oper.OperTimes.Count == 0)
                    {
                    }
                }
            }
            // Once removals are done, each work place gets SO back and refreshes its oper times
            // after the start date.
            foreach (var r in SD.RabMesta)
            {
                r.Value.SO = SO;
                r.Value.UpdateOperTimesAfterStartDate();
            }

            // Finished-quantity tables and partiasDict are emptied before Step1, so counts from an
            // earlier pass are not reused.
            endTimes.Clear();
            endTimesPartia.Clear();
            partiasDict.Clear();

            Step1(task, sd, level, partias);




            // If sbors exist at level 0, each one sets its oper times and the pass runs again at
            // level 1. That run skips material seeding, calendar reloading, link removal and row
            // creation.
            if (SD.PSbors.Count > 0 && level == 0)
            {
                foreach(var sb in SD.PSbors)
                {
                    PSbor sbor = sb.Value;
                    sbor.SetOperTimes();
                }
                Shedule(task, sd, 1);
            }
            // CheckErrors runs at both levels, so at level 0 it runs after the nested pass.
            CheckErrors(level, partias);

            if (level == 0)
            {
                foreach (PZakaz zakaz in sd.Zakazs)
                {
                    zakaz.UnLock();
                }
            }

            if (level == 0)
            {
                foreach (PZakaz currentZakaz in sd.Zakazs)
                {
                    // переназначать не будем
                }

                // Rows are created only at level 0, after the zakazs are unlocked.
                CreateRows(level, partias);

                foreach (PZakaz currentZakaz in sd.Zakazs)
                {
                    // Completion times are updated unless sd.PSchedule is virtual, and the
                    // argument passed is whether SD.PSchedule is null.
                    if (sd.PSchedule == null || !sd.PSchedule.IsVirtual)
                    {
                        currentZakaz.UpdateComplitingTime(SD.PSchedule == null);
                    }
                }
            }
        }

    }
}
