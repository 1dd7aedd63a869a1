/*
 * Holds the in-memory state of one Izdelie row: its ordered POper list, its PIzdPartia list, the
 * owning PZakaz and link lists of parent and child Izdelie rows that are loaded on first use.
 * AddOper and AddPartia set the child's PIzdelie back-reference before placing it in the list.
 * Dispose releases the base wrapper, disposes every partia and operation, then empties both lists
 * and both link caches, so a later read of ParentIzdelia or Izdelia queries the row again.
 */
using Calculation;
using Calculation.Database;
using System;
using System.Collections.Generic;

namespace Proizvodstvo.Plugin.Client
{
    //Изделие
    public class PIzdelie : PartNamespace2.DBW_Izdelie
    {
        private POper lastOper;
        private POper firstOper;
        private Row mainMaterial = null;
        /// <summary>
        /// Kept apart from opers; nothing in this class fills it, so its contents come only through
        /// the CalculatableOpers setter or list mutation by callers.
        /// </summary>
        private List<POper> copers = new List<POper>();
        private List<POper> opers = new List<POper>();
        /// <summary>
        /// Internal so other classes in the assembly can set or reset the cache directly; null
        /// means not loaded yet.
        /// </summary>
        internal LinkList parentizdelia = null;
        private LinkList izdelia = null;
        private List<PIzdPartia> partias = new List<PIzdPartia>();
        private bool mainIzdelie = false;
        private PZakaz zakaz = null;

        public PIzdelie(IElementWithProperties elem)
            : base(elem)
        {

        }
        internal void BeforeShedulle()
        {

        }
        internal void AfterShedulle()
        {

        }
        public Row MainMaterial
        {
            get
            {
                return mainMaterial;
            }
            set
            {
                mainMaterial = value;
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
        public Guid ParentIzdelieGuid
        {
            get
            {
                // Reads the link field "ParentIzdelie" of the underlying row; the setter writes
                // the same field, so both go straight to the row and nothing is cached here.
                return Row.GetLinkValue("ParentIzdelie");

            }
            set
            {
                Row.SetDBValue("ParentIzdelie", value);
            }
        }



        public override string ToString()
        {
            return Caption + " " + PZakaz.ToString();
        }
        /// <summary>
        /// An index of -1 appends to the end; any other value inserts at that position, so it must
        /// lie between 0 and Opers.Count. The back-reference is set even if the insert then throws.
        /// </summary>
        public void AddOper(POper oper, int index)
        {
            oper.PIzdelie = this;
            if (index == -1) Opers.Add(oper);
            else Opers.Insert(index, oper);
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

        public LinkList ParentIzdelia
        {
            get
            {
                if (parentizdelia == null)
                {
                    // Loads on first access the applicability links valid at DateTime.MaxValue,
                    // filtered to the "Izdelie" chapter. The result is cached until it is replaced
                    // through the setter or cleared by Dispose.
                    parentizdelia = this.Row.GetApplicabilities(DateTime.MaxValue).FindChapterLinks("Izdelie");
                }
                return parentizdelia;
            }
            set
            {
                parentizdelia = value;
            }
        }
        public LinkList Izdelia
        {
            get
            {
                if (izdelia == null)
                {
                    // Loaded once from the row's own links in the "Izdelie" chapter; unlike
                    // ParentIzdelia it has no setter, so only Dispose clears it.
                    izdelia = this.Row.OwnLinks.FindChapterLinks("Izdelie");
                }
                return izdelia;
            }
        }

        /// <summary>
        /// Same index rule as AddOper: -1 appends, anything else inserts at that position.
        /// </summary>
        public void AddPartia(PIzdPartia partia, int index)
        {
            partia.PIzdelie = this;
            if (index == -1) Partias.Add(partia);
            else Partias.Insert(index, partia);
        }
        public List<PIzdPartia> Partias
        {
            get
            {
                return partias;
            }
            set
            {
                partias = value;
            }
        }
        public PZakaz PZakaz
        {
            get
            {
                return zakaz;
            }
            set
            {
                zakaz = value;
            }
        }
        public bool MainIzdelie
        {
            get
            {
                return mainIzdelie;
            }
            set
            {
                mainIzdelie = value;
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            FirstOper = null;
            LastOper = null;
            // Each child is disposed before the lists are cleared, so the lists still hold every
            // partia and operation while their Dispose runs.
            foreach(PIzdPartia p in Partias)
            {
                p.Dispose();
            }
            foreach(POper p in Opers)
            {
                p.Dispose();
            }
            Opers.Clear();
            Partias.Clear();
            izdelia = null;
            parentizdelia = null;
        }
    }
}
