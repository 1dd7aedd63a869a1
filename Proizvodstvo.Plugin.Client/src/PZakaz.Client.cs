/*
 * Keeps the in-memory scheduling model of one production order: its products, their batches and
 * operations, sub-orders and per-section option records, all built on the order's database row.
 * UpdateComplitingTime reloads the option records, then walks every product, batch, operation and
 * time slot to set actual and planned start and end dates for each section and subdivision, and
 * closes the order once the work counts as done. LoadOperTimes and SaveOperTimes carry virtual
 * time slots through a compressed binary property on the row; loading needs the opers lookup to be
 * filled first. AfterShedulle clears the temporary start bounds set during scheduling, and Dispose
 * tears the whole model down.
 */
#region

using System.Collections.Generic;
using System.Linq;
using Calculation.Database;
using Calculation.Interfaces;
using Calculation.Service;
using PartNamespace2;
using Proizvodstvo.ObjectTypes;
using Service;

#endregion

namespace Proizvodstvo.Plugin.Client
{
    public class PZakaz : DBW_Zakaz
    {
        /// <summary>
        /// Operations keyed by an integer id; LoadOperTimes finds the parent operation of each
        /// stored time slot here by its ParentLinkId, so it must be filled before that call.
        /// </summary>
        public Dictionary<int, POper> opers = new Dictionary<int, POper>();
        /// <summary>
        /// Built lazily by the SubZakazs getter from the row's "SubZakaz" links; null means not
        /// loaded yet.
        /// </summary>
        private Dictionary<System.Guid, PSubZakaz> subZakazs;
        public ContentObjectRow ContentObjectRow;

        /// <summary>
        /// Option records in two levels of Guid keys, filled and looked up through PrHelper;
        /// LoadZakazOptions replaces the whole dictionary rather than merging into it.
        /// </summary>
        internal Dictionary<System.Guid, Dictionary<System.Guid, ZakazOptions>> ZakazOptions =
            new Dictionary<System.Guid, Dictionary<System.Guid, ZakazOptions>>();

        private ShedulerData sd = null;
        /// <summary>
        /// Time slots restored by LoadOperTimes, keyed by row ObjectId; SaveOperTimes writes back
        /// only those whose row still has the Virtual flag.
        /// </summary>
        public Dictionary<System.Guid, POperTime> virtualOperTimes = new Dictionary<System.Guid, POperTime>();
        private List<PIzdelie> izdelia = new List<PIzdelie>();
        /// <summary>
        /// Mirrors the izdelia list by row ObjectId so FindIzdelie is a single lookup; AddIzdelie
        /// and RemoveIzdelie keep the two in step.
        /// </summary>
        private Dictionary<System.Guid, PIzdelie> izdeliaDict = new Dictionary<System.Guid, PIzdelie>();
        private List<PIzdPartia> partias = new List<PIzdPartia>();
        private List<POper> opers1 = new List<POper>();
        private List<POper> opers2 = new List<POper>();
        /// <summary>
        /// Temporary lower bound used while scheduling; AfterShedulle resets it to null, together
        /// with the same value on every sub-order.
        /// </summary>
        private System.DateTime? tempStartAfter = null;

        public PZakaz(ShedulerData sd, IElementWithProperties elem) : base(elem)
        {
            this.sd = sd;
        }


        internal void BeforeShedulle()
        {
        }


        internal void AfterShedulle()
        {
            TempStartAfter = null;
            // Reading SubZakazs here loads the sub-orders from the row links if they were not
            // loaded yet.
            foreach (var pair in SubZakazs)
            {
                pair.Value.TempStartAfter = null;
            }
        }


        /// <summary>
        /// Latest allowed start for the order, or IxsafenDateTime.MinValue when neither source gives
        /// one.
        /// </summary>
        public System.DateTime StartBeforeZakaz
        {
            get
            {
                // MaxValue marks "no date found yet" and is turned into IxsafenDateTime.MinValue
                // at the end.
                System.DateTime minDate = System.DateTime.MaxValue;

                // A non-empty value from the shared schedule takes precedence; the order's own
                // StartBefore is used only when there is no schedule or the schedule has no date
                // for this ObjectId.
                if (sd.PSchedule != null && sd.PSchedule.GetStartBefore(Row.ObjectId) != IxsafenDateTime.MinValue)
                {
                    System.DateTime date = sd.PSchedule.GetStartBefore(Row.ObjectId);

                    if (date.IsNotNull() && date < minDate)
                    {
                        minDate = date;
                    }
                }
                else
                {
                    if (StartBefore.IsNotNull() && StartBefore < minDate)
                    {
                        minDate = StartBefore;
                    }
                }

                if (minDate == System.DateTime.MaxValue)
                    minDate = IxsafenDateTime.MinValue;
                return minDate;
            }
        }


        public void LoadZakazOptions()
        {
            ZakazOptions = PrHelper.LoadZakazOptions(Row);
        }



        public void UpdateComplitingTime(bool updatePlan)
        {
            // allOk stays true only if every used operation of every counted batch is complete;
            // mainReady stays true only if each batch of a main product has used operations and
            // the last one is complete.
            bool allOk = true;
            bool mainReady = true;
            // The option records are updated in the database and then reloaded, so the loop below
            // works on fresh objects held in ZakazOptions.
            PrHelper.UpdateZakazOptions(Row);
            LoadZakazOptions();

            foreach (var pair in ZakazOptions.Values)
            {
                foreach (var zakOption in pair.Values)
                {
                    // Starts use MaxValue so any real start is smaller, and ends use
                    // IxsafenDateTime.MinValue plus one day, a value that differs from
                    // IxsafenDateTime.MinValue, so the first completed operation can still raise
                    // the end (see the check further down).
                    zakOption.TimeStart = System.DateTime.MaxValue;
                    zakOption.TimeEnd = IxsafenDateTime.MinValue.AddDays(1.0);

                    if (updatePlan)
                    {
                        zakOption.TimeStartPlan = System.DateTime.MaxValue;
                        zakOption.TimeEndPlan = IxsafenDateTime.MinValue.AddDays(1.0);
                    }
                }
            }

            foreach (var izd in Izdelia)
            {
                foreach (var part in izd.Partias)
                {
                    // Batches that are not created, are cooperated or have zero quantity do not
                    // affect either the dates or the closing decision.
                    if (part.DontCreate)
                        continue;
                    if (part.Cooperated)
                        continue;
                    if (part.Kolvo == 0)
                        continue;
                    
                    List<POper> objList = part.Opers;
                    List<POper> opersList = objList.Where(x => x.UseOper).ToList();

                    if (izd.MainIzdelie && opersList.Count == 0)
                    {
                        mainReady = false;
                    }

                    for (int i = 0; i < opersList.Count; i++)
                    {
                        POper oper = opersList[i];
                        // An operation counts as complete when made plus taken from stock minus
                        // put to stock reaches the planned quantity, for example 8 + 3 - 0 = 11 >=
                        // 10; with 8 + 0 - 0 = 8 < 10 it is not complete.
                        if (oper.KolvoCreated + oper.GetFromSklad - oper.SetToSklad < oper.Kolvo)
                        {
                            allOk = false;
                            if (izd.MainIzdelie && i == opersList.Count - 1)
                            {
                                mainReady = false;
                            }
                        }

                        // Operations whose section or subdivision cannot be resolved still count
                        // toward allOk and mainReady but leave every option date untouched.
                        Row uchastok = ((dynamic)oper.Row).GetUchastok();

                        if (uchastok != null)
                        {
                            Row podraz = ((dynamic)uchastok).Podrazd;

                            if (podraz != null)
                            {
                                Row operType = oper.OperType;
                                // Four records take each date update: section, subdivision,
                                // section plus operation type and subdivision plus operation type.
                                ZakazOptions zakOption = PrHelper.GetZakazOptions(Row, ZakazOptions, uchastok, null);
                                ZakazOptions podrazZak = PrHelper.GetZakazOptions(Row, ZakazOptions, podraz, null);
                                ZakazOptions zakOptionOper = PrHelper.GetZakazOptions(Row, ZakazOptions, uchastok, operType);
                                ZakazOptions podrazZakoper = PrHelper.GetZakazOptions(Row, ZakazOptions, podraz, operType);
                                foreach (var operTime in oper.OperTimes)
                                {
                                    // Actual starts are taken only from completed time slots,
                                    // while planned starts, when requested, and planned ends use
                                    // every slot.
                                    if (operTime.Completed)
                                    {
                                        if (operTime.TimeStart < zakOption.TimeStart)
                                            zakOption.TimeStart = operTime.TimeStart;
                                        if (operTime.TimeStart < podrazZak.TimeStart)
                                            podrazZak.TimeStart = operTime.TimeStart;
                                        if (operTime.TimeStart < zakOptionOper.TimeStart)
                                            zakOptionOper.TimeStart = operTime.TimeStart;
                                        if (operTime.TimeStart < podrazZakoper.TimeStart)
                                            podrazZakoper.TimeStart = operTime.TimeStart;
                                    }

                                    if (updatePlan)
                                    {
                                        if (operTime.TimeStart < zakOption.TimeStartPlan)
                                            zakOption.TimeStartPlan = operTime.TimeStart;
                                        if (operTime.TimeStart < podrazZak.TimeStartPlan)
                                            podrazZak.TimeStartPlan = operTime.TimeStart;
                                        if (operTime.TimeStart < zakOptionOper.TimeStartPlan)
                                            zakOptionOper.TimeStartPlan = operTime.TimeStart;
                                        if (operTime.TimeStart < podrazZakoper.TimeStartPlan)
                                            podrazZakoper.TimeStartPlan = operTime.TimeStart;
                                    }
                                    
                                    if (operTime.TimeEnd > zakOption.TimeEndPlan)
                                        zakOption.TimeEndPlan = operTime.TimeEnd;
                                    if (operTime.TimeEnd > podrazZak.TimeEndPlan)
                                        podrazZak.TimeEndPlan = operTime.TimeEnd;
                                    if (operTime.TimeEnd > zakOptionOper.TimeEndPlan)
                                        zakOptionOper.TimeEndPlan = operTime.TimeEnd;
                                    if (operTime.TimeEnd > podrazZakoper.TimeEndPlan)
                                        podrazZakoper.TimeEndPlan = operTime.TimeEnd;
                                }

                                // Once an incomplete operation sets a record's TimeEnd to
                                // IxsafenDateTime.MinValue, the inequality guards stop any later
                                // complete operation from raising it again, so a single unfinished
                                // operation leaves that record without an end date.
                                if (oper.KolvoCreated + oper.GetFromSklad - oper.SetToSklad >= oper.Kolvo)
                                {
                                    if (zakOption.TimeEnd != IxsafenDateTime.MinValue && oper.TimeEnd > zakOption.TimeEnd)
                                        zakOption.TimeEnd = oper.TimeEnd;
                                    if (podrazZak.TimeEnd != IxsafenDateTime.MinValue && oper.TimeEnd > podrazZak.TimeEnd)
                                        podrazZak.TimeEnd = oper.TimeEnd;
                                    if (zakOptionOper.TimeEnd != IxsafenDateTime.MinValue &&
                                        oper.TimeEnd > zakOptionOper.TimeEnd)
                                        zakOptionOper.TimeEnd = oper.TimeEnd;
                                    if (podrazZakoper.TimeEnd != IxsafenDateTime.MinValue &&
                                        oper.TimeEnd > podrazZakoper.TimeEnd)
                                        podrazZakoper.TimeEnd = oper.TimeEnd;
                                }
                                else
                                {
                                    zakOption.TimeEnd = IxsafenDateTime.MinValue;
                                    podrazZak.TimeEnd = IxsafenDateTime.MinValue;
                                    zakOptionOper.TimeEnd = IxsafenDateTime.MinValue;
                                    podrazZakoper.TimeEnd = IxsafenDateTime.MinValue;
                                }
                            }
                        }
                    }
                }
            }

            foreach (var pair in ZakazOptions.Values)
            {
                foreach (var zakOption in pair.Values)
                {
                    // Records that got no start stay at MaxValue from the reset and are turned
                    // into IxsafenDateTime.MinValue, the same "no date" value used elsewhere.
                    if (zakOption.TimeStart == System.DateTime.MaxValue)
                        zakOption.TimeStart = IxsafenDateTime.MinValue;
                    if (zakOption.TimeStartPlan == System.DateTime.MaxValue)
                        zakOption.TimeStartPlan = IxsafenDateTime.MinValue;
                }
            }

            // The order closes when all work is complete, or when only the main product is ready
            // and the active part's "UseSklad" coefficient is false; closing prints, logs and
            // records an event, sets status 3, calls CloseZakaz on the row and saves it.
            if (allOk || (mainReady && !(bool)Part.ActivePart.Coefficients["UseSklad"]))
            {
                API.PrintOutput(string.Format("Заказ {0} убрано активный", Row.Caption), EventResult.Success, "", Row);
                LogManager.Add(string.Format("Заказ {0} убрано активный", Row.Caption), false);
                SystemEvent.CreateEvent(Row, string.Format("Заказ {0} убрано активный", Row.Caption), SystemEventResult.Success);
                ZakazStatus = 3;
                ((dynamic)Row).CloseZakaz();
                Row.Save(false);
            }
        }

        public ShedulerData SD
        {
            get { return sd; }
            set { sd = value; }
        }


        public void Lock()
        {
            // The flag is static, so it is set for DBWrapper as a whole and not only for this
            // order, before the content row is told that its lock changed.
            DBWrapper.LockedChangedStatic = true;
            ((global::Calculation.Interfaces.ILockChanged)ContentObjectRow).LockChanged();
        }


        public void LoadOperTimes()
        {
            try
            {
                // Reads the same "VirtualOperTimes" property that SaveOperTimes writes:
                // decompress, deserialize into a list of rows, then add each unknown row to its
                // operation.
                var prop = DatabaseHelper.Connector.LoadProperty(Row, "VirtualOperTimes", ObjectType.Plugin) as BinaryProperty;

                if (prop != null)
                {
                    var stream = new IxsafenStream(prop.DataValue);
                    stream = new IxsafenStream(Compress.DecompressStream(stream));
                    var reader = SerializationReader.GetReader(stream);

                    ObjectBaseList list = new ObjectBaseList();
                    reader.ReadObject(list);

                    foreach (Calculation.Database.Row opertime in list)
                    {
                        bool create = true;
                        // Stored slots whose parent operation is not in opers, or whose ObjectId
                        // is already among that operation's time slots, are skipped, so loading
                        // twice adds no duplicates.
                        POper oper = opers.ContainsKey(opertime.ParentLinkId) ? opers[opertime.ParentLinkId] : null;
                        if (oper != null)
                        {
                            POperTime po = oper.OperTimes.Find(
                                x => x.Row.ObjectId == opertime.ObjectId);
                            if (po != null)
                            {
                                create = false;
                            }
                        }
                        else
                        {
                            create = false;
                        }

                        if (create)
                        {
                            // The row is marked new before and after being added to the content
                            // row, then wrapped, registered in virtualOperTimes, attached to its
                            // operation and linked to the operation row with a virtual link.
                            opertime.IsNew = true;
                            ContentObjectRow.AddAllRows(opertime, false, true);
                            opertime.IsNew = true;
                            POperTime po = new POperTime(opertime);
                            this.virtualOperTimes[opertime.ObjectId] = po;
                            oper.AddOperTime(po, false, true);
                            Link link = Calculation.Database.Link.CreateVirtualLink(oper.Row, opertime, false);
                            oper.Row.AddLink(link);
                        }
                    }
                }
            }
            catch
            {
            }
        }


        public void SaveOperTimes()
        {
            SerializationWriter writer = SerializationWriter.GetWriter(100);

            ObjectBaseList list = new ObjectBaseList();

            foreach (POperTime otPZak in this.virtualOperTimes.Values)
            {
                // Only rows still flagged Virtual are written; slots that lost the flag drop out
                // of the saved property.
                if (otPZak.Row.FlagExist(ObjectFlags.Virtual))
                    list.Add(otPZak.Row);
            }

            writer.WriteRemotableObject(list);
            BinaryProperty prop = new BinaryProperty();
            prop.Name = "VirtualOperTimes";
            prop.Parent = Row;
            // The list is compressed the same way LoadOperTimes decompresses it, and saved under
            // the same property name on this order's row.
            prop.DataValue = Compress.CompressStream(new IxsafenStream(writer.GetStream()));
            DatabaseHelper.Connector.SaveProperty(prop);
        }


        public void UnLock()
        {
        }


        public override string ToString()
        {
            // Name and Code joined by one space.
            return Name + " " + Code;
        }



        public Dictionary<System.Guid, PSubZakaz> SubZakazs
        {
            get
            {
                if (subZakazs == null)
                {
                    subZakazs = new Dictionary<System.Guid, PSubZakaz>();

                    ObjectBaseList list = Row.Links.FindChapterLinks("SubZakaz").ToObjectsList();
                    foreach (Row row in list)
                    {
                        PSubZakaz sub = new PSubZakaz(row);
                        subZakazs[row.ObjectId] = sub;
                    }
                }

                return subZakazs;
            }
        }


        public PIzdelie FindIzdelie(System.Guid objectId)
        {
            PIzdelie izdelie = null;
            // Returns null when the ObjectId is unknown.
            if (izdeliaDict.TryGetValue(objectId, out izdelie))
            {
                return izdelie;
            }

            return null;
        }


        public POper FindOper(Row oper)
        {
            POper res = null;

            // Finds the product through the operation row's Izdelie and then scans that product's
            // batches; null when the product is not registered here.
            PIzdelie izdelie = this.FindIzdelie(((dynamic)oper).Izdelie.ObjectId);

            if (izdelie != null)
            {
                foreach (PIzdPartia part in izdelie.Partias)
                {
                    foreach (POper o in part.Opers)
                    {
                        if (o.Row.ObjectId == oper.ObjectId)
                        {
                            res = o;
                            // The break leaves only the inner loop, so later batches are still
                            // scanned and a later match would replace an earlier one.
                            break;
                        }
                    }
                }
            }

            return res;
        }



        public void AddIzdelie(PIzdelie izdelie, int index)
        {
            // index -1 appends and any other value inserts at that position; the lookup is keyed
            // by row ObjectId, so adding a second product with the same ObjectId replaces the
            // lookup entry while both stay in the list.
            izdelie.PZakaz = this;
            if (index == -1)
                Izdelia.Add(izdelie);
            else
                Izdelia.Insert(index, izdelie);
            izdeliaDict[izdelie.Row.ObjectId] = izdelie;
        }



        public void RemoveIzdelie(PIzdelie izdelie)
        {
            // List.Remove drops only the first matching entry, while the lookup entry goes away
            // entirely.
            Izdelia.Remove(izdelie);
            izdeliaDict.Remove(izdelie.Row.ObjectId);
        }


        public List<PIzdelie> Izdelia
        {
            get { return izdelia; }
            set { izdelia = value; }
        }


        public List<PIzdPartia> Partias
        {
            get { return partias; }
            set { partias = value; }
        }


        public List<POper> Opers
        {
            get { return opers1; }
            set { opers1 = value; }
        }


        public List<POper> CalculatableOpers
        {
            get { return opers2; }
            set { opers2 = value; }
        }



        public System.DateTime? TempStartAfter
        {
            get { return tempStartAfter; }
            set { tempStartAfter = value; }
        }



        public System.DateTime GetRealEndDateTime(PSubZakaz subzak)
        {
            // Scans every operation of every batch, or only batches whose PSubZakaz is subzak when
            // subzak is not null, and takes each operation's end from its last time slot; returns
            // System.DateTime.MinValue when no operation has a time slot.
            System.DateTime start = System.DateTime.MaxValue;
            System.DateTime end = System.DateTime.MinValue;

            for (int i = 0; i < izdelia.Count; i++)
            {
                PIzdelie izd = izdelia[i];

                foreach (PIzdPartia part in izd.Partias)
                {
                    if (subzak != null && part.PSubZakaz != subzak)
                        continue;

                    for (int j = 0; j < part.Opers.Count; j++)
                    {
                        POper oper = part.Opers[j];
                        System.DateTime operStart =
                            oper.OperTimes.Count > 0 ? oper.OperTimes[0].TimeStart : System.DateTime.MaxValue;
                        System.DateTime operEnd = oper.OperTimes.Count > 0
                            ? oper.OperTimes[oper.OperTimes.Count - 1].TimeEnd
                            : System.DateTime.MinValue;

                        if (operEnd > end)
                        {
                            end = operEnd;
                        }

                        if (operStart < start)
                        {
                            start = operStart;
                        }
                    }
                }
            }

            return end;
        }



        public System.DateTime GetRealStartDateTime(PSubZakaz subzak)
        {
            // Same scan as GetRealEndDateTime, taking each operation's start from its first time
            // slot and returning the earliest; returns System.DateTime.MaxValue when nothing is
            // found.
            System.DateTime start = System.DateTime.MaxValue;
            System.DateTime end = System.DateTime.MinValue;

            for (int i = 0; i < izdelia.Count; i++)
            {
                PIzdelie izd = izdelia[i];

                foreach (PIzdPartia part in izd.Partias)
                {
                    if (subzak != null && part.PSubZakaz != subzak)
                        continue;

                    for (int j = 0; j < part.Opers.Count; j++)
                    {
                        POper oper = part.Opers[j];
                        System.DateTime operStart =
                            oper.OperTimes.Count > 0 ? oper.OperTimes[0].TimeStart : System.DateTime.MaxValue;
                        System.DateTime operEnd = oper.OperTimes.Count > 0
                            ? oper.OperTimes[oper.OperTimes.Count - 1].TimeEnd
                            : System.DateTime.MinValue;

                        if (operEnd > end)
                        {
                            end = operEnd;
                        }

                        if (operStart < start)
                        {
                            start = operStart;
                        }
                    }
                }
            }


            return start;
        }


        public override void Dispose()
        {
            // Each product is disposed before the lists and lookups are cleared; the SubZakazs
            // getter here loads the sub-orders from the row links if they were never loaded, so
            // they can be disposed too.
            foreach (PIzdelie izd in this.Izdelia)
            {
                izd.Dispose();
            }

            this.Izdelia.Clear();
            this.izdeliaDict.Clear();

            this.opers.Clear();
            this.virtualOperTimes.Clear();
            foreach (var pair in this.SubZakazs)
            {
                pair.Value.Dispose();
            }

            this.SubZakazs.Clear();

            base.Dispose();
        }
    }
}
