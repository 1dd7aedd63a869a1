/*
 * Wraps a batch row for client-side scheduling and ties it to its item, the item's order and a
 * sub-order. AddOper puts each operation in this batch's list and in the order-wide map.
 * UpdateOpers then walks the item's calculatable operation sequence and files this batch's
 * CalculatableOpers into predecessor and successor lookups, which GetPrevOpers and GetNextOpers
 * read. PSumOperLength adds this batch's OperLength to the largest total found among the batches
 * of parent items. Dispose disposes the operations and empties the lookups.
 */
using System;
using System.Collections.Generic;
using Calculation.Service;
using Calculation.Database;
using PartNamespace2;
using Proizvodstvo.ObjectTypes;
using Proizvodstvo.Plugin.Client;
using Service;
using Proizvodstvo.Plugin.Server;

namespace Proizvodstvo.Plugin.Client
{
    public class PIzdPartia : DBW_IzdPartia
    {
        #region Fields
        /// <summary>
        /// Filled on first successful read of ScheduleOptions; while it is null, every read asks
        /// the schedule again.
        /// </summary>
        private ScheduleVirtualRow scheduleOptions;
        int zakazPrioretet = 0;
        int partiaPrioretet = 0;
        int fullPrioretet = -1;
        private PSubZakaz pSubZakaz;
        PIzdelie izd = null;
        List<POper> opers = new List<POper>();
        /// <summary>
        /// Keyed by the ObjectId of an item-level operation; each list holds this batch's
        /// operations whose parent operation comes directly before that key (nextopersDict mirrors
        /// this for the one directly after).
        /// </summary>
        Dictionary<Guid, List<POper>> prevopersDict = new Dictionary<Guid, List<POper>>();
        Dictionary<Guid, List<POper>> nextopersDict = new Dictionary<Guid, List<POper>>();
        POper lastOper;
        POper firstOper;
        double sumOperLength = -1;
        List<POper> copers = new List<POper>();
        #endregion Fields

        #region Constructor
        public PIzdPartia(IElementWithProperties elem)
            : base(elem)
        {
        }
        #endregion Constructor

        #region Methods
        internal void BeforeShedulle()
        {
        }
        internal void AfterShedulle()
        {
        }
        #endregion Methods

        #region Internal Properties
        public ScheduleVirtualRow ScheduleOptions
        {
            get
            {
                if (scheduleOptions == null)
                {
                    if (PZakaz.SD.PSchedule != null)
                    {
                        scheduleOptions = PZakaz.SD.PSchedule.FindVirtualRowByPartia(Row);
                    }
                }
                return scheduleOptions;
            }
        }

        public DateTime StartBeforePartia
        {
            get
            {
                // MaxValue is a sentinel for "no limit found" and is turned into
                // IxsafenDateTime.MinValue at the end.
                DateTime date = DateTime.MaxValue;
                // A non-empty schedule value for this row takes priority, and the row's own
                // StartBefore is then ignored even if earlier.
                if (PZakaz.SD.PSchedule != null && PZakaz.SD.PSchedule.GetStartBefore(Row.ObjectId) != IxsafenDateTime.MinValue)
                {
                    DateTime zadanDate = PZakaz.SD.PSchedule.GetStartBefore(Row.ObjectId);
                    if (zadanDate.IsNotNull() && zadanDate < date)
                    {
                        date = zadanDate;
                    }
                }
                else
                {
                    if (StartBefore.IsNotNull() && StartBefore < date)
                    {
                        date = StartBefore;
                    }
                }
                if (date == DateTime.MaxValue)
                    date = IxsafenDateTime.MinValue;
                return date;
            }
        }

        public Guid SubZakazGuid
        {
            get { return Row.GetLinkValue("SubZakaz"); }
            set
            {
                Row.SetDBValue("SubZakaz",value);
            }
        }
        public override string ToString()
        {
            // Dereferences PIzdelie and its order, so it needs PIzdelie to have been assigned.
            return PIzdelie.PZakaz.Caption+" -- " + PIzdelie.Caption + "-" + PIzdelie.Level;
        }

        public PSubZakaz PSubZakaz
        {
            get { return pSubZakaz; }
            set { pSubZakaz = value; }
        }

        public POper LastOper
        {
            get
            {
                
                return lastOper;
            }
            set
            {
                
                lastOper = value;
            }
        }
        public POper FirstOper
        {
            get
            {
                
                return firstOper;
            }
            set
            {
                
                firstOper = value;
            }
        }

        public bool PartiaStarted
        {
            get
            {
                // Returns true at the first operation time that is calculated or completed; an
                // empty Opers list gives false.
                foreach (POper oper in this.Opers)
                {
                    foreach (POperTime operTime in oper.OperTimes)
                    {
                        if (operTime.Calculated || operTime.Completed)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        public bool Forward
        {
            get
            {
                // A first operation without an end-before limit also selects forward scheduling;
                // when FirstOper is null only PartiaStarted decides.
                if (this.FirstOper != null && this.FirstOper.EndBeforeOper == IxsafenDateTime.MinValue)
                {
                    return true;
                }
                else if (this.PartiaStarted) // Если партия уже началась, то выбираем прямое расписание смотает прошлого состояния
                {
                    return true;
                }
                else
                    return false;
            }
        }

        public List<POper> GetPrevOpers(POper oper)
        {
            // Looks up by the operation's ParentOperId, not its own id; the stored list itself is
            // returned, so changing it changes the lookup, while unknown ids get a new empty list.
            if (prevopersDict.ContainsKey(oper.ParentOperId))
                return prevopersDict[oper.ParentOperId];
            else
                return new List<POper>();
        }
        public List<POper> GetNextOpers(POper oper)
        {
            if (nextopersDict.ContainsKey(oper.ParentOperId))
                return nextopersDict[oper.ParentOperId];
            else
                return new List<POper>();
        }


        public int ZakazPrioretet
        {
            get
            {
                return zakazPrioretet;
            }

            set
            {
                zakazPrioretet = value;
            }
        }

        public int PartiaPrioretet
        {
            get
            {
                return partiaPrioretet;
            }

            set
            {
                partiaPrioretet = value;
            }
        }
        public int FullPrioretet
        {
            get
            {
                return fullPrioretet;
            }

            set
            {
                fullPrioretet = value;
            }
        }
        public PIzdelie PIzdelie
        {
            get
            {
                return izd;
            }

            set
            {
                izd = value;
            }
        }

        public PZakaz PZakaz
        {
            get
            {
                // Requires PIzdelie to be set; ScheduleOptions and StartBeforePartia go through
                // this property too.
                return izd.PZakaz;
            }

       
        }

        /// <summary>
        /// Для клиента   Внутренний метод!!
        /// </summary>
        /// <param name="oper"></param>
        internal void AddOper(POper oper,int index)
        {
            // Sets the back-references, then registers by Row.Id in the order map, where a
            // repeated id replaces the earlier entry.
            oper.PIzdelie = PIzdelie;
            oper.Partia = this;

            PZakaz.opers[oper.Row.Id] = oper;
            // An index of -1 appends; any other index inserts there and must lie within the list's
            // bounds, or List.Insert throws.
            if (index == -1)
                opers.Add(oper);
            else
                opers.Insert(index,oper);
           
        }

        /// <summary>
        /// Внутренний метод
        /// </summary>
        internal void UpdateOpers()
        {
            // Rebuilt from scratch on each call; with no Opers both dictionaries stay empty.
            prevopersDict.Clear();
            nextopersDict.Clear();
            if (opers.Count > 0)
            {
                foreach (POper oper in PIzdelie.CalculatableOpers)
                {
                    // Every item operation gets empty lists first, so the indexed Add calls below
                    // always find their key.
                    prevopersDict[oper.Row.ObjectId] = new List<POper>();
                    nextopersDict[oper.Row.ObjectId] = new List<POper>();
                }
                for (int i = 0; i < PIzdelie.CalculatableOpers.Count; i++)
                {
                    POper oper = PIzdelie.CalculatableOpers[i];

                    POper prevoper = null;
                    if (i != 0)
                    {
                        prevoper = PIzdelie.CalculatableOpers[i - 1];
                    }
                    POper nextoper = null;
                    if (i != PIzdelie.CalculatableOpers.Count - 1)
                    {
                        nextoper = PIzdelie.CalculatableOpers[i + 1];
                    }
                    // Example: item operations A, B, C and batch operations a1 (parent A) and b1
                    // (parent B). At i=0, a1 is marked first and added to prev[B]. At i=1, b1 is
                    // added to prev[C] and next[A]. So GetPrevOpers(b1) gives [a1] and
                    // GetNextOpers(a1) gives [b1].
                    List<POper> aspekts = copers.FindAll(x => x.ParentOperId == oper.Row.ObjectId);


                    foreach (POper aspekt in aspekts)
                    {
                        // These flags are only ever set to true here and are not cleared when the
                        // sequence changes.
                        if (i == 0)
                        {
                            aspekt.IsFirstOper = true;
                        }
                        if (i == PIzdelie.CalculatableOpers.Count - 1)
                        {
                            aspekt.IsLastOper = true;
                        }

                        if (nextoper != null)
                            prevopersDict[nextoper.Row.ObjectId].Add(aspekt);
                        if (prevoper != null)
                            nextopersDict[prevoper.Row.ObjectId].Add(aspekt);
                    }
                }
            }
        }

        /// <summary>
        /// Сумма всех операций и операций предыдущих партий, умнож на количество на 
        /// которые претендует партия
        /// </summary>
        public double PSumOperLength
        {
            get
            { 
                // A stored -1 or 0 counts as not yet computed, so a total of 0 is recomputed on
                // every read. The recursion climbs through parent items. Example: OperLength 5
                // with parent batch totals 3 and 8 gives 5 + 8 = 13.
                if (SumOperLength == -1 || SumOperLength == 0)
                {
                    double maxPSumOperLength = 0;
                    var pds= GetParentPartias();
                    foreach (PIzdPartia pd in pds)
                    {
                        double plength = pd.PSumOperLength;
                        if (plength > maxPSumOperLength)
                            maxPSumOperLength = plength;
                    }
                    SumOperLength = OperLength + maxPSumOperLength;
                }
                return SumOperLength;
            }
        }

        public List<PIzdPartia> GetParentPartias()
        {
            List<PIzdPartia> list = new List<PIzdPartia>();
            // Each parent link is resolved in the order via FindIzdelie; links that do not resolve
            // are skipped, and every batch of each found parent is collected.
            var parentRow = PIzdelie.ParentIzdelia;
          
            foreach (Calculation.Database.Link link in parentRow)
            {
                PIzdelie p = PZakaz.FindIzdelie(link.Row.ObjectId);
                if (p != null)
                {
                    foreach (PIzdPartia pp in p.Partias)
                    {
                        list.Add(pp);
                    }
                        
                }
            }
            return list;
        }
        #endregion Properties

        #region Public Properties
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

        public List<POper> CalculatableOpers
        {
            get
            {
                return copers;
            }

            set
            {
                copers = value;
            }
        }

        public Calculation.Database.LinkList Materials 
        {
            get
            {
                // Taken from this row's own links in the "AllPocup" chapter.
                return Row.OwnLinks.FindChapterLinks("AllPocup");
            }
        }
        public override void Dispose()
        {
            // The base is disposed first; the two lookups hold the same operation objects, so they
            // are emptied along with Opers.
            base.Dispose();
            LastOper = null;
            FirstOper = null;
            foreach (POper oper in Opers)
            {
                oper.Dispose();
            }
            Opers.Clear();

            nextopersDict.Clear();
            prevopersDict.Clear();
        }

        #endregion Public Properties

    }
}
