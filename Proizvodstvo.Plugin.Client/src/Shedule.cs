/*
 * Wraps database rows for production scheduling. POperTime is one time slot (work, setup or break)
 * of an operation, an assembly or the workplace itself. PUchastok and PPodrazd hold the lists of
 * their child units and workplaces. PRabMesto keeps its slots in lists sorted by start time, plus
 * a dictionary keyed by row object id, and keeps each slot's cached rabMestoIndex equal to its
 * position in the main list. PRabMesto also keeps a queue of selected operations whose order the
 * scheduler's comparer decides, and loads its work calendar lazily on first use.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;
using PartNamespace2;
using Calculation;
using Calculation.Database;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList;
using Proizvodstvo.Plugin.Client;
using Proizvodstvo.Plugin.Client.Shedule;
using System.Windows.Forms.VisualStyles;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraGrid;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraEditors.ViewInfo;
using Proizvodstvo.Plugin.Server;
using DevExpress.XtraGrid.Views.BandedGrid;

namespace Proizvodstvo.Plugin.Client
{
    //**************************************************************************
    public class POperTime : DBW_OperTime
    {
        /// <summary>
        /// Exposed through TempCalculated and shown in ToString.
        /// </summary>
        private bool tempCalculated = false;

        /// <summary>
        /// Position of this slot in its workplace's operTimes list, -1 until added.
        /// PRabMesto.AddOperTime and RemoveOperTime keep it current, and removal relies on it.
        /// </summary>
        internal int rabMestoIndex = -1;
        internal int operIndex = -1;

        //POperation
        private POper oper = null;
        private PSbor sbor = null;

        // Values of OperTimeType for the time of an operation: work, setup (no piece made), a break.
        public static class POperTimeType
        {
            public const int Work = 0;
            public const int WorkNoRelax = 1;
            public const int Relax = 3;
        }
        //---------------------------------------
        public POperTime(IElementWithProperties elem) : base(elem) { }
        //---------------------------------------
        public bool CanShow(ShedulerData sd, ShedullerGraphicForm form)
        {
            // Completed slots are hidden unless the form asks for them. A completed slot that is
            // allowed falls past the next block and returns true.
            if (Completed && !form.ShowCompleted) return false;
            // With a schedule selected, an unfinished slot shows only if its row's "Schedule" link
            // or its document id equals that schedule's object id. With no schedule selected,
            // every unfinished slot shows.
            if (!Completed && sd.PSchedule != null)
            {
                Guid schOID = (sd.PSchedule.Row as DBObject).ObjectId;
                Row r = Schedule;

                return (Row as IElementWithProperties).GetLinkValue(
                    "Schedule") == schOID ||
                   (Row as ObjectBase).DocumentID == schOID;
            }
            return true;
        }

        public PRabMesto PRabMesto
        {
            get 
            {
                // Looked up through the owning operation's ShedulerData, so POper must be set
                // whenever the link is non-empty.
                if (RabMestoGuid != Guid.Empty)
                    return POper.ShedulerData.RabMesta[RabMestoGuid];
                else return null;
            }
        }

        public Guid RabMestoGuid
        {
            // The link is read from and written to the "RabMesto" property of the underlying
            // element.
            get { return (Row as IElementWithProperties).GetLinkValue("RabMesto"); }
            set { (Row as IElementWithProperties).SetDBValue("RabMesto", value); }
        }

        public bool TempCalculated
        {
            get { return tempCalculated; }
            set { tempCalculated = value; }
        }
        //---------------------------------------
        //---------------------------------------
        public override void ToRow()
        {
            base.ToRow();
        }
        //---------------------------------------
        public override void FromRow()
        {
            base.FromRow();
        }
        //---------------------------------------
        //---------------------------------------
        public POper POper
        {
            get { return oper; }
            set { oper = value; }
        }
        //---------------------------------------
        //---------------------------------------
        public PSbor PSbor
        {
            get { return sbor; }
            set { sbor = value; }
        }
        //---------------------------------------
        //---------------------------------------
        public override string ToString()
        {
            // The long form includes the operation, workplace, temp flag and row id. Without an
            // operation, only times and quantity are printed.
            if (POper != null)
                return               
                TimeStart.ToString() +  "--" +
                TimeEnd.ToString() + "--" +
                Kolvo.ToString() + " " +
                POper.ToString() + "  " + 
                RabMesto.ToString() + 
                " Temp = " + TempCalculated.ToString() + "  " +
                (Row as DBObject).ObjectId.ToString();
            else
                return 
                TimeStart.ToString() + "--" +
                TimeEnd.ToString() + "--" +
                Kolvo.ToString();
        }
    }
    //**************************************************************************
    //**************************************************************************
    public class PUchastok : DBW_Uchastok
    {
        /// <summary>
        /// Filled only through AddPodrazd or by replacing the whole list through the setter.
        /// </summary>
        private List<PPodrazd> podrazds = new List<PPodrazd>();
        private bool sort = true;
        //======================================
        public PUchastok(IElementWithProperties elem) : base(elem) { }
        //======================================
        //======================================
        public List<PPodrazd> Podrazds
        {
            get
            {
                // The list comes back in the order the items were added. The flag only records
                // that an add happened since the last read.
                if (sort)
                {
                    sort = false;
                }
                return podrazds;
            }
            set { podrazds = value; }
        }
        //---------------------------------------
        public void AddPodrazd(PPodrazd podrazd)
        {
            sort = true;
            podrazds.Add(podrazd);
        }
    }

    //**************************************************************************
    //**************************************************************************
    public class PPodrazd : DBW_Podrazd
    {
        /// <summary>
        /// Filled through AddRabMesto or by replacing the whole list through the setter.
        /// </summary>
        private List<PRabMesto> rabMesta = new List<PRabMesto>();
        private bool sort = true;
        //======================================
        public PPodrazd(IElementWithProperties elem) : base(elem) { }
        //======================================
        //======================================
        public List<PRabMesto> RabMesta
        {
            get
            {
                if (sort)
                {
                    sort = false;
                }
                return rabMesta;
            }
            set { rabMesta = value; }
        }
        //---------------------------------------
        public void AddRabMesto(PRabMesto mesto)
        {
            sort = true;
            rabMesta.Add(mesto);
        }
    }

    //**************************************************************************
    //**************************************************************************
    public class PRabMesto : DBW_RabMesto
    {
        /// <summary>
        /// Setting Update to true also calls UpdateList.
        /// </summary>
        private bool update = true;
        //---
        private DateTime step1Last = DateTime.MinValue;
        private bool sleep = false;
        private POper sleepby = null;
        //---------------------------------------
        private DateTime minStep1OperTime = DateTime.MinValue;
        //---------------------------------------
        private POperTime lastAffected = null;
        //---------------------------------------
        private List<POper> selOpers = new List<POper>();
        /// <summary>
        /// GetSelOpers and SortSelOpers reorder selOpers only while this flag is true, and
        /// SortSelOpers clears it before sorting.
        /// </summary>
        private bool sortSelOpers = false;
        
        private ShedulerOptions so = null;
        private ShedulerData sd = null;

        /// <summary>
        /// Cache filled by RabCalendar on first access. Once set, it is reused until replaced.
        /// </summary>
        internal WorkCalendar calendar = null;

        /// <summary>
        /// Maps a slot row's object id to its slot, so adding a slot for a row that is already
        /// present replaces the old one.
        /// </summary>
        private Dictionary<Guid, POperTime> operDict = new Dictionary<Guid, POperTime>();

        /// <summary>
        /// All three lists are kept sorted by TimeStart. operTimes holds every slot,
        /// operTimesAfterStartDate holds slots ending after SO.StartDate, and ownOperTimes holds
        /// slots with neither operation nor assembly.
        /// </summary>
        private List<POperTime> operTimes = new List<POperTime>();
        private List<POperTime> operTimesAfterStartDate = new List<POperTime>();
        private List<POperTime> ownOperTimes = new List<POperTime>();
        //---------------------------------------
        public PRabMesto(IElementWithProperties elem) : base(elem) { }
        //======================================
        internal void BeforeShedulle()
        {
        }
        //---------------------------------------
        internal void AfterShedulle()
        {
            // Drops only per-run data (temporary calendar state, the after-start list and the
            // selection queue). operTimes and the dictionary survive between runs.
            if (RabCalendar != null)
                RabCalendar.ClearTemp();
            OperTimesAfterStartDate.Clear();
            SelOpers1.Clear();
        }
        //---------------------------------------
        public override string ToString()
        {
            return Name + " № " + InvNomer + 
                "Step1Last " + Step1Last.ToString() + " " + Sleep.ToString() + "   " +
                Convert.ToString(SleepBy);
        }
        //---------------------------------------
        public bool Update
        {
            get { return update; }
            set 
            { 
                update = value;
                if (update) UpdateList();
            }
        }
        //---------------------------------------
        public DateTime Step1Last
        {
            get { return step1Last; }
            set
            {
                step1Last = value;
            }
        }
        //---------------------------------------
        public bool Sleep
        {
            get { return sleep; }
            set
            {
                sleep = value;
            }
        }
        //---------------------------------------
        public POper SleepBy
        {
            get { return sleepby; }
            set
            {
                sleepby = value;
            }
        }
        //---------------------------------------
        public DateTime MinStep1OperTime
        {
            get { return minStep1OperTime; }
            set
            {
                minStep1OperTime = value;
            }
        }
        //---------------------------------------
        public POperTime LastAffected
        {
            get
            {
                // Walks from the latest start backwards and returns the first operation or
                // assembly slot, skipping others. For example, with slots [operation 8:00, break
                // 12:00] it returns the 8:00 slot, or null if none qualifies.
                for (int i = operTimes.Count - 1; i >= 0; i--)
                {
                    POperTime optime = operTimes[i];
                    if (optime.OperTimeType == OperTimeType.OTT_OPERATION ||
                       optime.OperTimeType == OperTimeType.OTT_SBOR)
                    {
                        return optime;
                    }
                }
                return null;
            }
            set 
            { 
                lastAffected = value; 
            }
        }
        //----------------------------------------
        //----------------------------------------
        public List<POper> SelOpers1
        {
            get { return selOpers; }
            set { selOpers = value; }
        }
        //----------------------------------------
        public double GetWorkCoef()
        {
            return WorkCoef;
        }
        //----------------------------------------
        public List<POper> GetSelOpers(ShedullerRabMestoOpersComparer comparer)
        {
            if (sortSelOpers)
                SortSelOpers(comparer);
            return selOpers;
        }
        //----------------------------------------
        public void RemoveSelOper(POper oper)
        {
            selOpers.Remove(oper);
        }
        //----------------------------------------
        public void SortSelOpers(ShedullerRabMestoOpersComparer comparer)
        {
            // Builds the order as a chain. Each round scans the remaining operations and keeps the
            // one the comparer ranks before the current best, given the previously chosen one. The
            // chosen one then becomes the new predecessor. The chain starts from the operation of
            // the workplace's last operation or assembly slot. This takes quadratic time in the
            // queue length.
            if (!sortSelOpers) return;
            sortSelOpers = false;
            List<POper> list = new List<POper>();
            POper prev = null;
            if (LastAffected != null) prev = LastAffected.POper;
            while (selOpers.Count > 0)
            {
                POper item = selOpers[0];
                int index = 0;
                for (int j = 1; j < selOpers.Count; j++)
                {
                    POper item1 = selOpers[j];
                    // A result below zero means item1 should come before the current best item
                    // when following prev.
                    int res = comparer.Compare1(prev, item1, item);
                    if (res < 0)
                    {
                        item = item1;
                        index = j;
                    }
                }
                list.Add(item);
                prev = item;
                selOpers.RemoveAt(index);
            }
            // The original list is emptied by RemoveAt, so the newly built list replaces it.
            selOpers = list;
        }
        //----------------------------------------
        private int SearchIndex(POper oper, ShedullerRabMestoOpersComparer comparer)
        {
            // Returns the first position j where the comparer puts oper before selOpers[j]. The
            // predecessor is the element before j, or the last affected operation at j = 0. If no
            // position qualifies, it returns Count and the operation is appended.
            int i = selOpers.Count;
            POper prev = null;
            if (LastAffected != null) prev = LastAffected.POper;
            for (int j = 0; j < selOpers.Count; j++)
            {
                POper oper1 = selOpers[j];
                int res = comparer.Compare1(prev, oper, oper1);
                if (res < 0)
                {
                    i = j;
                    break;
                }
                prev = oper1;
            }
            return i;
        }
        //----------------------------------------
        public void AddSelOper (POper oper, ShedullerRabMestoOpersComparer comparer)
        {
            // The comparer is given the current queue before searching, so Compare1 can see the
            // whole queue.
            comparer.Opers = SelOpers1;
            int i = SearchIndex(oper, comparer);
            if (i < 0) i = ~i;
            SelOpers1.Insert(i, oper);
        }

        private void UpdateOperTimeIndexes(int start, int end)
        {
            // The end bound is inclusive. When the last element was removed, start exceeds end and
            // nothing is renumbered.
            for (int i = start; i <= end; i++)
            {
                POperTime time = operTimes[i];
                time.rabMestoIndex = i;
            }
        }
        //----------------------------------------
        public ShedulerOptions SO 
        {
            get { return so; }
            set { so = value; }
        }

        public ShedulerData ShedulerData
        {
            get { return sd; }
            set { sd = value; }
        }
        //----------------------------------------
        public void AddOperTime(POperTime time)
        {
            // Locks on the workplace object, so concurrent AddOperTime calls on one workplace run
            // one at a time.
            lock (this)
            {
                if (time == null || time.Element == null) return;
                int index;
                // An existing slot for the same row is taken out of every structure first, so the
                // new slot can go in at the position its start time calls for.
                if (operDict.ContainsKey((time.Element as Row).ObjectId))
                {
                    POperTime oldTime = operDict[(time.Element as Row).ObjectId];
                    index = oldTime.rabMestoIndex;
                    // Removal uses the old slot's cached index, and every later slot moves down
                    // one, so the indices from there on are rewritten.
                    operTimes.RemoveAt(index);
                    UpdateOperTimeIndexes(index, operTimes.Count - 1);
                    ownOperTimes.Remove(oldTime);
                    operTimesAfterStartDate.Remove(oldTime);
                    operDict.Remove((time.Element as Row).ObjectId);
                }

                // When no start time is equal, the complement of a negative result is the
                // insertion point. For example, starts [8, 10, 12] and a new 11 give ~2, so the
                // slot is inserted at 2 and indices 2..3 are renumbered. When a start time is
                // equal, the slot goes at the matching index found.
                index = operTimes.BinarySearch(time, new POperTimeTimeComparer());
                if (index < 0) index = ~index;
                operTimes.Insert(index, time);
                time.rabMestoIndex = index;
                // Every slot from the insertion point onward has shifted by one, so their cached
                // indices are rewritten.
                UpdateOperTimeIndexes(index, operTimes.Count - 1);

                //----
                if (time.POper == null && time.PSbor == null)
                {
                    index = ownOperTimes.BinarySearch(time, new POperTimeTimeComparer());
                    if (index < 0) index = ~index;
                    ownOperTimes.Insert(index, time);
                }
                //----
                if (SO != null && time.TimeEnd > SO.StartDate)
                {
                    index = operTimesAfterStartDate.BinarySearch(time,
                        new POperTimeTimeComparer());
                    if (index < 0) index = ~index;
                    operTimesAfterStartDate.Insert(index, time);
                }
                //----
                operDict[(time.Element as Row).ObjectId] = time;
            }
        }

        internal void UpdateOperTimesAfterStartDate()
        {
            // Rebuilt by filtering operTimes, which is already sorted, so the result stays sorted
            // by start time. SO must be set.
            operTimesAfterStartDate.Clear();
            foreach (POperTime time in operTimes)
            {
                if (time.TimeEnd > SO.StartDate)
                {                    
                    operTimesAfterStartDate.Add(time);
                }
            }
        }

        public void ClearOperTimes()
        {
            // Empties the dictionary and the main list.
            operDict.Clear();
            operTimes.Clear();
        }

        public void RemoveOperTime(POperTime time)
        {
            if (time == null || time.Element == null) return;           
            // The dictionary indexer throws KeyNotFoundException when this row's id was never
            // added.
            POperTime oldTime = operDict[(time.Element as Row).ObjectId];
            // Removal goes by the stored slot's cached rabMestoIndex rather than a search, so the
            // index has to be current.
            int index = oldTime.rabMestoIndex;
            operTimes.RemoveAt(index);
            UpdateOperTimeIndexes(index, operTimes.Count - 1);
            // Removed from the own list by slot reference when the slot has no operation.
            if (time.POper == null)
            {
                ownOperTimes.Remove(time);
            }
            // Removed from the after-start list only if it ends after the current start date.
            if (SO != null && time.TimeEnd > SO.StartDate)
            {
                operTimesAfterStartDate.Remove(time);
            }
            if (operDict.ContainsKey((time.Element as Row).ObjectId))
            {
                operDict.Remove((time.Element as Row).ObjectId);
            }
        }

        public WorkCalendar RabCalendar
        {
            get
            {
                // Tries the workplace's Calendar row first. If that row is absent or yields no
                // calendar, a calendar row is created from this workplace's row through
                // CalendarHelper. The result is cached in calendar.
                if (calendar == null)
                {
                    if (Calendar != null)
                        calendar = WorkCalendar.LoadWorkCalendar(Calendar);
                    if (calendar == null)
                        calendar =
                             WorkCalendar.LoadWorkCalendar(
                             CalendarHelper.Instance.CreateRowCalendar(Row) as Row);
                }
                return calendar;
            }
        }
        
        private void UpdateList()
        { 
        }

        internal List<POperTime> OperTimes
        {
            get { return operTimes; }
        }

        internal List<POperTime> OperTimesAfterStartDate
        {
            get { return operTimesAfterStartDate; }
        }

        internal List<POperTime> OwnOperTimes
        {
            get { return ownOperTimes; }
        }

        public override void Dispose()
        {
            base.Dispose();
            // Disposes only the workplace's own slots. Slots of operations and assemblies are just
            // dropped from the lists.
            foreach (POperTime time in ownOperTimes)
                time.Dispose();
            operTimes.Clear();
            ownOperTimes.Clear();
            selOpers.Clear();
        }
        //----------------------------------------------
        internal class POperTimeTimeComparer : IComparer<POperTime>
        {
            #region IComparer<POperTime> Members

            public int Compare(POperTime x, POperTime y)
            {
                // Orders by TimeStart alone, so slots with equal starts compare as 0.
                return x.TimeStart.CompareTo(y.TimeStart);
            }

            #endregion
        }
    }
    //**************************************************************************
    //**************************************************************************
    public class OperTimesComparer : IComparer<POperTime>
    {
        #region IComparer<POperTime> Members

        public int Compare(POperTime x, POperTime y)
        {
            // Same start-time ordering as PRabMesto's nested comparer, but public.
            return x.TimeStart.CompareTo(y.TimeStart);
        }

        #endregion
    }
    //**************************************************************************
}
