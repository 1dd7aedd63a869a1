/*
 * Groups several POper operations into one PSbor and moves scheduled time slots between the group
 * and its operations. GetOperTimes copies each operation's calculated or completed POperTime rows
 * into the group, and SetOperTimes takes the open slots of the operation that starts latest and
 * splits them back across every operation, scaling or sharing quantity by the SborKolvo mode.
 * AddOperTime and RemoveOperTime keep the group's time-sorted OperTimes list, the ShedulerData or
 * PSchedule registry of virtual slots and the matching PRabMesto in step. GetCount, GetTPz and
 * GetTSh combine per-operation values by a sum or maximum chosen from stored mode fields.
 */
using Calculation;
using Calculation.Database;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Proizvodstvo.Plugin.Client
{
    //Сбор
    public class PSbor : PartNamespace2.DBW_Sbor
    {
        private System.Collections.Generic.List<POper> opers = new List<POper>();
        ShedulerData sd = null;
        List<POperTime> operTimes = new List<POperTime>();

        public PSbor(IElementWithProperties elem)
            : base(elem)
        {
            
        }
        public List<POper> Opers
        {
            get
            {
                return opers;
            }
            set
            {
                opers = value;
            }
        }
        public ShedulerData ShedulerData
        {
            set
            {
                sd = value;
            }
            get
            {
                return sd;

            }
        }
        /// <summary>
        /// SborKolvo picks the rule: 0 sums Kolvo over all operations, 1 takes the Kolvo of the
        /// last operation in the list, 2 uses the group's own Kolvo; any other value, or mode 0 or
        /// 1 with no operations, yields 0.
        /// </summary>
        public double GetCount()
        {
            double res = 0;
            if (SborKolvo == 0)
            {
                foreach (POper oper in this.Opers)
                {
                    res += oper.Kolvo;
                }
            }
            if (SborKolvo == 1)
            {
                foreach (POper oper in this.Opers)
                {
                    res = oper.Kolvo;
                }
            }
            if (SborKolvo == 2)
            {
                res = Kolvo;
            }


            return res;

        }
        internal void GetOperTimes()
        {
            PSbor ps = this as PSbor;
            LinkList opers = ps.Row.OwnLinks.FindChapterLinks("Oper");
            // Runs only when the in-memory Opers list matches the row's "Oper" links in count;
            // otherwise nothing is copied.
            if (ps.Opers.Count != opers.Count) return;

            if (ps.SborKolvo == 0)
            {
                foreach (POper oper in ps.Opers)
                {
                    List<POperTime> opt = oper.OperTimes.ToList();
                    foreach (POperTime times in opt)
                    {
                        if (times.Calculated || times.Completed)
                        {
                            times.ToRow();
                            // Each slot is saved to its row and cloned; the clone's Oper link is
                            // cleared so the copy belongs to the group and not the operation, and
                            // the original slot stays on the operation.
                            dynamic opertime = times.Row.Clone(true, false);
                            opertime.Oper = null;

                            POperTime pot = new POperTime(opertime);
                            pot.PSbor = ps;
                            ps.AddOperTime(pot, true, true);
                        }
                    }
                }
            }

            // Mode 1 copies the slots of the first operation only, since all operations are
            // treated as sharing one quantity.
            if (ps.SborKolvo == 1)
            {
                if (ps.Opers.Count > 0)
                {
                    List<POperTime> opt = ps.Opers[0].OperTimes.ToList();

                    foreach (POperTime times in opt)
                    {
                        if (times.Calculated || times.Completed)
                        {
                            times.ToRow();
                            dynamic opertime = times.Row.Clone(true, false);
                            opertime.Oper = null;

                            POperTime pot = new POperTime(opertime);
                            pot.PSbor = ps;
                            ps.AddOperTime(pot, true, true);
                        }
                    }
                }
            }
            if (ps.SborKolvo == 2)
            {
                if (ps.Opers.Count > 0)
                {
                    // Reads SborKolvo from the group's own link to the first operation's row; the
                    // link must exist, because First is read without a check.
                    double kolvo = (double)((dynamic)ps.Row.OwnLinks.FindByChildRowId((ps.Opers[0].Row as Row).ObjectId).First).SborKolvo;

                    List<POperTime> opt = ps.Opers[0].OperTimes.ToList();

                    foreach (POperTime times in opt)
                    {
                        if (times.Calculated || times.Completed)
                        {
                            times.ToRow();
                            dynamic opertime = times.Row.Clone(true, false);
                            opertime.Oper = null;
                            POperTime pot = new POperTime(opertime);
                            pot.PSbor = ps;
                            // Converts the operation's quantity to group units by dividing by the
                            // link factor and truncating to int, e.g. Kolvo 10 with factor 3 gives
                            // 3.
                            opertime.Kolvo = (int)(times.Kolvo / kolvo);

                            ps.AddOperTime(pot, true, true);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Requires Opers to be non-empty, since Opers[0] is read before any check; it returns at
        /// once if the first operation has no slots.
        /// </summary>
        internal void SetOperTimes()
        {

            PSbor ps = this as PSbor;

            int maxi = 0;
            if (ps.Opers[0].OperTimes.Count == 0) return;

            DateTime lastDate = ps.Opers[0].OperTimes[0].TimeStart;
            // Finds the operation whose first slot starts latest, starting from the first
            // operation's first slot; ties keep the earlier index, and operations with no slots
            // are skipped.
            for (int i = 0; i < ps.Opers.Count; i++)
            {
                POper oper = ps.Opers[i];
                if (oper.OperTimes.Count == 0) continue;

                if (oper.OperTimes[0].TimeStart > lastDate)
                {
                    lastDate = oper.OperTimes[0].TimeStart;
                    maxi = i;
                }

            }

            POper maxoper = ps.Opers[maxi];

            // Only slots that are neither calculated nor completed move to the group; finished
            // slots stay with their operation.
            foreach (POperTime operTime in maxoper.OperTimes)
            {
                if (!operTime.Calculated && !operTime.Completed)
                {
                    ps.AddOperTime(operTime, true, true);
                    operTime.POper = null;
                }
            }

            // Every operation's open slots are removed here, including those just moved from
            // maxoper; a copy of each list is iterated because RemoveOperTime changes it.
            foreach (POper oper in ps.Opers)
            {
                List<POperTime> opt = oper.OperTimes.ToList();


                foreach (POperTime operTime in opt)
                {
                    if (!operTime.Calculated && !operTime.Completed)
                    {
                        oper.RemoveOperTime(operTime);
                    }
                }
            }
            // Each group slot is cloned once per operation and linked to that operation's row;
            // kolvoCalculated carries the slot quantity that is still unassigned across the
            // operations.
            foreach (POperTime optime in OperTimes)
            {
                double kolvoCalculated = optime.Kolvo;

                foreach (POper oper in Opers)
                {
                    optime.ToRow();
                    dynamic opertime = optime.Row.Clone(true, false);
                    opertime.Oper = oper.Row;
                    POperTime pot = new POperTime(opertime);
                    pot.PSbor = ps;
                    double temp = 0;
                    // Mode 0 fills each operation's remaining need in list order: slot 10 with
                    // operation A needing 6 and B needing 7 gives A 6 and B 4; an operation with
                    // no remaining need gets 0.
                    if (ps.SborKolvo == 0)
                    {
                        double kolvo2 = oper.PKolvoCalculated;
                        double prk = oper.Kolvo - kolvo2;
                        if (prk > 0)
                        {
                            if (kolvoCalculated < prk)
                            {
                                temp = kolvoCalculated;
                                kolvoCalculated = 0;
                            }
                            else
                            {
                                temp = prk;
                                kolvoCalculated -= prk;
                            }
                        }
                    }

                    if (ps.SborKolvo == 1)
                    {
                        temp = kolvoCalculated;
                    }

                    // Mode 2 multiplies the group quantity by the link factor of each operation,
                    // the reverse of the division in GetOperTimes.
                    if (ps.SborKolvo == 2)
                    {
                        double prk = (double)((dynamic)ps.Row.OwnLinks.FindByChildRowId((oper.Row as Row).ObjectId).First).SborKolvo;
                        temp = kolvoCalculated * prk;
                    }

                    opertime.Kolvo = temp;


                    // Clones with zero quantity are dropped before being read back or attached, so
                    // an operation with nothing assigned gets no slot and is not flagged.
                    if (temp == 0) continue;
                    pot.FromRow();

                    (oper.Row as Row).SetFlag(ObjectFlagsTemp.Recalculated);
                    oper.AddOperTime(pot, true, true);

                }
            }
            (ps.Row as Row).SetFlag(ObjectFlagsTemp.Recalculated);
        }
        /// <summary>
        /// SborTpzType 1 sums the operations' values for the workplace, 0 takes the largest; any
        /// other value leaves the result at 0.
        /// </summary>
        public double GetTPz(PRabMesto rabMesto)
        {
            double res = 0;
            foreach (POper oper in Opers)
            {
                double tpz = oper.GetTPz(rabMesto);
                if (SborTpzType == 1)
                {
                    res += tpz;
                }
                if (SborTpzType == 0)
                {
                    res = Math.Max(res, tpz);
                }
            }
            return res;
        }
        /// <summary>
        /// Same rule as GetTPz, with the mode taken from SborTSht.
        /// </summary>
        public double GetTSh(PRabMesto rabMesto)
        {
            double res = 0;

            foreach (POper oper in Opers)
            {
                double tpz = oper.GetTSh(rabMesto);
                if (SborTSht == 1)
                {
                    res += tpz;
                }
                if (SborTSht == 0)
                {
                    res = Math.Max(res, tpz);
                }
            }

            return res;
        }


        internal List<POperTime> OperTimes
        {
            get
            {
                return operTimes;
            }
            set
            {
                operTimes = value;
            }
        }

        /// <summary>
        /// Does nothing for a null time or one with no Element. Virtual slots are registered by row
        /// ObjectId in the PSchedule registry when one exists, else in ShedulerData, and a repeat
        /// id overwrites the earlier entry.
        /// </summary>
        public void AddOperTime(POperTime time, bool checkVirtual, bool sort)
        {
            if ((time == null) || (time.Element == null)) return;
            if (checkVirtual)
            {
                if (time.Row.FlagExist(ObjectFlags.Virtual))
                {
                    PShedulle ps = this.ShedulerData.PSchedule;
                    if (ps != null)
                    {
                        ps.virtualOperTimes[(time.Row as Row).ObjectId] = time;
                    }
                    else
                    {
                        this.ShedulerData.virtualOperTimes[(time.Row as Row).ObjectId] = time;
                    }
                }
            }

            time.PSbor = this;
            if (sort)
            {
                // The slot is inserted at the position found by the binary search; when no equal
                // element exists, the complement of the result gives the insertion point, which
                // keeps the list ordered only if it was ordered before.
                int index = OperTimes.BinarySearch(time, new PRabMesto.POperTimeTimeComparer());
                if (index < 0) index = ~index;
                OperTimes.Insert(index, time);
            }
            else
            {
                OperTimes.Add(time);
            }

            Row rabMesto = time.RabMesto;
            // A slot with no workplace falls back to the first operation's workplace, so Opers
            // must be non-empty here; the slot is passed on only when ShedulerData already knows
            // that workplace.
            if (rabMesto == null) rabMesto = Opers[0].PRabMesto;
            if (rabMesto != null)
            {
                if (this.ShedulerData.RabMesta.ContainsKey(rabMesto.ObjectId))
                {
                    this.ShedulerData.RabMesta[rabMesto.ObjectId].AddOperTime(time);
                }
            }
        }
        public void RemoveOperTime(POperTime time)
        {
            if ((time == null) || (time.Element == null)) return;
            OperTimes.Remove(time);
            if (time.Row.FlagExist(ObjectFlags.Virtual))
            {
                PShedulle ps = this.ShedulerData.PSchedule;
                if (ps != null)
                {
                    if (ps.virtualOperTimes.ContainsKey(time.Row.ObjectId)) ps.virtualOperTimes.Remove(time.Row.ObjectId);
                }
                else
                {
                    if (this.ShedulerData.virtualOperTimes.ContainsKey(time.Row.ObjectId)) this.ShedulerData.virtualOperTimes.Remove(time.Row.ObjectId);
                }
                // Removes the id from ShedulerData's registry even when PSchedule exists, so it is
                // cleared from both places when it was present in either.
                if (this.ShedulerData.virtualOperTimes.ContainsKey(time.Row.ObjectId)) this.ShedulerData.virtualOperTimes.Remove(time.Row.ObjectId);
            }

            // Uses the same workplace fallback as AddOperTime, so removal reaches the PRabMesto
            // the slot was added to.
            Row rabMesto = time.RabMesto;
            if (rabMesto == null) rabMesto = Opers[0].PRabMesto;
            if (rabMesto != null)
            {
                if (this.ShedulerData.RabMesta.ContainsKey(rabMesto.ObjectId))
                {
                    this.ShedulerData.RabMesta[rabMesto.ObjectId].RemoveOperTime(time);
                }
            }
        }
    }
}
