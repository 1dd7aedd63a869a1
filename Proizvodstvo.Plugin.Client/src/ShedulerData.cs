/*
 * Holds the in-memory state of one production schedule: the orders (PZakaz) with their products,
 * assembly units, workplaces and virtual operation-time rows, plus a cache of material rows keyed
 * by order id and then by product, material or order id. A WrapperWorker created in the
 * constructor builds the wrapper objects and receives the options. LoadMaterials fills the
 * material cache from the database and the orders' link trees, and UpdateMaterialsFromERP overlays
 * external stock figures on it. Save persists material rows, virtual operation times and options
 * through database properties. ReloadObjects and ReloadZakazs rebuild wrappers after database
 * changes, and Dispose tears everything down and forces a garbage collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Calculation.Database;
using Calculation.Database.Service;
using Calculation.Interfaces;
using Calculation.Service;
using Proizvodstvo.ObjectTypes;
using Proizvodstvo.Plugin.Client.Shedule;
using Service;

namespace Proizvodstvo.Plugin.Client
{
    /// <summary>
    /// After Dispose the WW reference is null, so the Disposed property turns true and the
    /// dictionaries here are empty.
    /// </summary>
    public class ShedulerData : IDisposable
    {
        #region Инициализация

        public ShedulerData()
        {
            // The worker gets a back-reference to this object so the wrappers it builds can reach
            // the schedule's dictionaries and options.
            WW = new WrapperWorker();
            WW.ShedulerData = this;
        }

        #endregion

        #region Режим подмены данных

        private Boolean internalData = true;
        /// <summary>
        /// Режим подмены данных
        /// </summary>
        public Boolean InternalData
        {
            get { return internalData; }
            set { internalData = value; }
        }
        #endregion

        #region Опции

        private ShedulerOptions so;
        public ShedulerOptions SO
        {
            get { return so; }
            set 
            { 
                // When there is no current schedule, or the schedule has no Podrazd, the three
                // cross-schedule checks are switched off on the assigned options object itself, so
                // the caller's instance is changed too. Assign PSchedule before SO if those checks
                // should stay on.
                so = value;
                if (PSchedule == null)
                {
                    so.CheckPrevCompleted = false;
                    so.CheckNotThisShedulleCompleted = false;
                    so.RecalculateCalculated = false;
                }
                else
                {
                    if (PSchedule.Podrazd == null)
                    {
                        so.CheckPrevCompleted = false;
                        so.CheckNotThisShedulleCompleted = false;
                        so.RecalculateCalculated = false;
                    }
                }

                // The same options instance is handed on to the worker, so later changes to it are
                // seen by both.
                WW.SO = so;
            }
        }
        #endregion

        #region Кэширование данных

        private DBCache cache = new DBCache(-1);
        public DBCache DBCache
        {
            get { return cache; }
            set { cache = value; }
        }
        #endregion

        #region Материалы

        /// <summary>
        /// The outer key is an order ObjectId, with Guid.Empty reserved for the materials shared by
        /// all orders. The inner key is a product, material or order ObjectId, depending on what
        /// the row describes (see LoadMaterials).
        /// </summary>
        private Dictionary<Guid, Dictionary<Guid, Row>> materials = new Dictionary<Guid, Dictionary<Guid, Row>>();
        /// <summary>
        /// Материалы
        /// </summary>
        public Dictionary<Guid, Dictionary<Guid, Row>> Materials
        {
            get { return materials; }
            set { materials = value; }
        }

        /// <summary>
        /// A null zakaz or material maps to Guid.Empty, so a null zakaz searches the shared
        /// dictionary. The result is null when the order has no dictionary at all, even with
        /// autoLoad set. autoLoad only fills a gap inside an existing order dictionary. The sklad
        /// and mol arguments take no part in the lookup.
        /// </summary>
        public Row GetMaterialRow(Row zakaz, Row material, Row sklad, Row mol, Boolean autoLoad = false)
        {
            Row result = null;

            Guid zakazId = Guid.Empty;
            if (zakaz != null)
                zakazId = zakaz.ObjectId;

            Guid materialId = Guid.Empty;
            if (material != null)
                materialId = material.ObjectId;

            if (Materials.ContainsKey(zakazId))
            {
                if (Materials[zakazId].ContainsKey(materialId))
                    result = Materials[zakazId][materialId];

                if (result == null && autoLoad)
                {
                    // Falls back to the "Reg_MaterialsMove" chapter of the active part through
                    // dynamic dispatch, passing null for the last two arguments. A row found there
                    // is cached under the same keys, so the next call is served from the
                    // dictionary.
                    dynamic o = ((dynamic)Part.ActivePart.FindChapter("Reg_MaterialsMove")).GetMaterialRow(zakaz, material, null, null);
                    if (o != null)
                    {
                        result = (Row)o;
                        Materials[zakazId][materialId] = (Row)o;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Список обработанных операций
        /// </summary>
        private List<POper> notAffectedOpers = new List<POper>();
        /// <summary>
        /// Список обработанных операций
        /// </summary>
        public List<POper> NotAffectedOpers
        {
            get { return notAffectedOpers; }
            set { notAffectedOpers = value; }
        }

        // Обновление списка материалов из ERP системы
        public void UpdateMaterialsFromERP()
        {
            // Needs LoadMaterials to have run first: the dictionary indexers below throw
            // KeyNotFoundException when an order or the Guid.Empty entry is missing. The method
            // only updates rows already in the cache and never creates new ones.
            DObject dmaters = null;
            foreach (PZakaz pz in Zakazs)
            {
                // The external data for each order is fetched once, and a copy is written to
                // dmaters.txt under the data path, replaced on each order.
                dmaters = ProizvodstvoHandler.Instance.ExternalGetMaterialsForZakaz(pz.Row);

                if (dmaters != null)
                    dmaters.Save(ApplicationOptions.DataPath + "dmaters.txt");

                // zmats is this order's dictionary and global is the shared one built by
                // LoadMaterials.
                Dictionary<Guid, Row> zmats = materials[pz.Row.ObjectId]; // Материалы по заказу
                Dictionary<Guid, Row> global = materials[Guid.Empty]; // Общие материалы

                // Пройтись по изделиям в заказе
                foreach (PIzdelie iz in pz.Izdelia)
                {
                    DObject diz = null;
                    // The external product entry is matched by its Izdelie value equal to the
                    // product Code. When none matches, or there is no external data, diz stays
                    // null and the product row is left as it is.
                    if (dmaters != null)
                        diz = dmaters.Childs.Find(x => ((dynamic)x).Izdelie == iz.Code);

                    // Для отметки что изделие есть в ERP
                    Row izmat = null;
                    if (zmats.TryGetValue(iz.Row.ObjectId, out izmat))
                    {
                        // Rows with Setted true are skipped here and below, so values already set
                        // on them are not overwritten by external figures.
                        if (izmat != null && !((dynamic)izmat).Setted && (diz != null))
                            ((dynamic)izmat).Completed = ((dynamic)diz).Completed;
                    }

                    foreach (PIzdPartia izex in iz.Partias)
                    {
                        // Materials are reached through the "AllPocup" links of each product
                        // batch, the same path LoadMaterials uses to create their rows.
                        LinkList linklist = izex.Row.Links.FindChapterLinks("AllPocup");

                        foreach (Link mater in linklist)
                        {
                            // Конечные материалы
                            Row matr = null;
                            Row matr_external = null; // общий материал

                            DObject dmat_external = null; // Материал из ERP
                            if (dmaters != null)
                                dmat_external = dmaters.Childs.Find(x => ((dynamic)x).Code == ((dynamic)mater.ChildRow).Code);


                            // A material with no row in this order's dictionary is skipped,
                            // because matr stays null.
                            if (!zmats.TryGetValue(mater.ChildRowId, out matr))
                            {
                                matr = null;
                            }
                            
                            // Добавление связи с материалом
                            if (matr != null)
                            {
                                if (!global.TryGetValue(mater.ChildRowId, out matr_external))
                                {
                                    matr_external = null;
                                }

                                if (dmat_external != null)
                                {
                                    // Completed is computed from the external Needed, not the
                                    // local row's Needed. Example: Rezerv 3 and Vidano 2 against
                                    // Needed 5 gives true, while against Needed 6 it gives false.
                                    if (matr != null && !((dynamic)matr).Setted)
                                    {
                                        ((dynamic)matr).Rezerv = ((dynamic)dmat_external).Rezerv;
                                        ((dynamic)matr).Svobod = ((dynamic)dmat_external).Svobod;
                                        ((dynamic)matr).Vidano = ((dynamic)dmat_external).Vidano;

                                        ((dynamic)matr).Completed = ((dynamic)dmat_external).Rezerv + ((dynamic)dmat_external).Vidano >= ((dynamic)dmat_external).Needed;
                                    }

                                    // The shared row only receives the free quantity, since
                                    // reserve and issued amounts belong to a specific order.
                                    if (matr_external != null && !((dynamic)matr_external).Setted)
                                    {
                                        ((dynamic)matr_external).Svobod = ((dynamic)dmat_external).Svobod;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Every cached row is saved, in every order dictionary and in the shared one, whatever
            // its Setted or Derrived flags. Save below filters by those flags instead.
            foreach (KeyValuePair<Guid, Dictionary<Guid, Row>> item in materials)
            {
                foreach (KeyValuePair<Guid, Row> item2 in item.Value)
                {
                    item2.Value.Save(false);
                }
            }
        }

        // Загрузка списка материалов (используе только в клиенте, в планировщике загружать не надо)
        public void LoadMaterials(Boolean updateFromERP)
        {
            // With the option off the method returns before clearing, so any previously loaded
            // cache stays in place.
            if (!SO.LoadMaterials) return;

            // Clearing also drops rows added later by GetMaterialRow's autoLoad.
            materials.Clear();

            Dictionary<Guid, Row> global = new Dictionary<Guid, Row>();
            materials[Guid.Empty] = global;

            // extmat gathers each distinct purchased material linked from any batch of any
            // product, deduplicated by ObjectId, for one bulk query.
            ObjectBaseList extmat = new ObjectBaseList();
            extmat.Searchable = true;

            foreach (PZakaz pz in Zakazs)
            {
                foreach (PIzdelie iz in pz.Izdelia)
                {
                    foreach (PIzdPartia izex in iz.Partias)
                    {
                        LinkList linklist = izex.Row.Links.FindChapterLinks("AllPocup");

                        foreach (Link mater in linklist)
                        {
                            if (extmat.FindByObjectId(mater.ChildRow.ObjectId) == null)
                            {
                                extmat.Add(mater.ChildRow);
                            }
                        }
                    }
                }
            }

            if (extmat.Count > 0)
            {
                // Existing shared rows are keyed by their Material link id, which matches the
                // ChildRowId used for lookups further down.
                ObjectBaseList materials_a = Query.CreateNormal("SELECT * FROM MaterialsRow WHERE Zakaz = ? AND Material IN ?", null, extmat).LoadRows();

                foreach (Row r in materials_a)
                {
                    global[r.GetLinkValue("Material")] = r;
                }
            }

            foreach (PZakaz pz in Zakazs)
            {
                // Each order gets its own dictionary, replacing the one dropped by Clear.
                Dictionary<Guid, Row> zmats = new Dictionary<Guid, Row>();
                materials[pz.Row.ObjectId] = zmats;

                ObjectBaseList materials2 = Query.CreateNormal("SELECT * FROM MaterialsRow WHERE Zakaz = ?", pz.Row).LoadRows();

                // The order-level row is the stored row with neither Material nor Izdelie set.
                // When it exists and is Completed, the order's dictionary holds only that row and
                // everything else for the order is skipped, including its stored product and
                // material rows.
                Row zakazmaterial = materials2.Find(x => ((dynamic)x).Material == null && ((dynamic)x).Izdelie == null) as Row;
                if (zakazmaterial != null && ((dynamic)zakazmaterial).Completed)
                {
                    zmats[((dynamic)zakazmaterial).Zakaz.ObjectId] = zakazmaterial;
                    continue;
                }

                // Otherwise a placeholder order row is built in memory and flagged Derrived. Save
                // never writes Derrived rows, so the placeholder only persists if a stored row
                // replaces it.
                Row newzakazmaterial = (Part.GetChapter("MaterialsRow").CreateObject() as Row);
                newzakazmaterial.SetFlag(ObjectFlags.Derrived); // Помечаем, что объект заимствован
                ((dynamic)newzakazmaterial).Zakaz = pz.Row;

                zmats[pz.Row.ObjectId] = newzakazmaterial;

                foreach (PIzdelie izex in pz.Izdelia)
                {
                    Row newmat = null;
                    // The product placeholder is created only once per product id, even if the
                    // dictionary already holds a row for it.
                    if (!zmats.TryGetValue(izex.Row.ObjectId, out newmat))
                    {
                        newmat = (Part.GetChapter("MaterialsRow").CreateObject() as Row);
                        newmat.SetFlag(ObjectFlags.Derrived); // Помечаем, что объект заимствован
                        ((dynamic)newmat).Zakaz = pz.Row;
                        ((dynamic)newmat).Izdelie = izex.Row;
                        zmats[izex.Row.ObjectId] = newmat;
                    }

                    foreach (PIzdPartia izdpart in izex.Partias)
                    {
                        LinkList linklist = izdpart.Row.Links.FindChapterLinks("AllPocup");

                        foreach (Link mater in linklist)
                        {
                            Row matr = null;
                            Row matr_external = null;

                            // One row per material per order collects Needed across all batches.
                            // Example: the same material linked with Kolvo 2 in one batch and
                            // Kolvo 3 in another ends as a single row with Needed 5.
                            if (!zmats.TryGetValue(mater.ChildRowId, out matr))
                            {
                                matr = ((dynamic)mater.ChildRow).CreateMaterialRow(mater);
                                zmats[mater.ChildRowId] = matr;
                            }

                            ((dynamic)matr).Needed += ((dynamic)mater).Kolvo;

                            // The shared row is created from the material row itself rather than
                            // the link, so it carries no quantity from a particular batch.
                            if (!global.TryGetValue(mater.ChildRowId, out matr_external))
                            {
                                matr_external = ((dynamic)mater.ChildRow).CreateMaterialRow(mater.ChildRow);
                                global[mater.ChildRowId] = matr_external;
                            }
                        }
                    }
                }

                // Stored rows then override placeholders under the same key: the Izdelie link
                // wins, then Material, then Zakaz. Example: a stored row for a material replaces
                // the placeholder whose Needed was summed above, and that sum is discarded.
                foreach (Row row in materials2)
                {
                    if (row.GetLinkValue("Izdelie") != Guid.Empty)
                    {
                        zmats[row.GetLinkValue("Izdelie")] = row;
                    }
                    else
                    {
                        if (row.GetLinkValue("Material") != Guid.Empty)
                        {
                            zmats[row.GetLinkValue("Material")] = row;
                        }
                        else
                        {
                            if (row.GetLinkValue("Zakaz") != Guid.Empty)
                            {
                                zmats[row.GetLinkValue("Zakaz")] = row;
                            }
                        }
                    }
                }
            }
            
        }

        #endregion

        #region Внутренние для KeyPlaner3 объекты

        private PShedulle schedule;
        /// <summary>
        /// Тек. расписание
        /// </summary>
        public PShedulle PSchedule
        {
            get { return schedule; }
            set { schedule = value; }
        }

        /// <summary>
        /// Only non-Derrived rows, meaning rows that came from the database, are touched. Setted
        /// rows are saved. The others are deleted and marked IsNew, so a later save inserts them
        /// again rather than updating a removed record.
        /// </summary>
        public void Save()
        {
            foreach (KeyValuePair<Guid, Dictionary<Guid, Row>> dictpair in materials)
            {
                foreach (KeyValuePair<Guid, Row> rowpair in dictpair.Value)
                {
                    if (!rowpair.Value.FlagExist(ObjectFlags.Derrived))
                    {
                        if (((dynamic)rowpair.Value).Setted)
                        {
                            rowpair.Value.Save(false);
                        }
                        else
                        {
                            rowpair.Value.Delete();
                            rowpair.Value.IsNew = true;
                        }
                    }
                }
            }

            // Virtual operation times and options are saved after the material rows, each in its
            // own database property.
            SaveOperTimes();

            SaveOptions(SO);
        }

        public static void SaveOptions(ShedulerOptions so)
        {
            // The options are serialized whole into one binary property named "ShedulerOptions"
            // with no parent, so each save overwrites the previous one.
            SerializationWriter writer = SerializationWriter.GetWriter(100);
            writer.WriteRemotableObject(so);

            BinaryProperty p = new BinaryProperty();
            p.Name = "ShedulerOptions";
            p.Parent = null;
            p.DataValue = writer.GetStream();

            DatabaseHelper.Connector.SaveProperty(p);
        }

        /// <summary>
        /// When the property is absent, default options are returned instead of null, so callers
        /// never receive null from this method.
        /// </summary>
        public static ShedulerOptions LoadOptions()
        {
            ShedulerOptions result = null;
            BinaryProperty p = DatabaseHelper.Connector.LoadProperty(new Row(), "ShedulerOptions", 0) as BinaryProperty;
            if (p != null)
            {
                IxsafenStream stream = new IxsafenStream(p.DataValue);
                SerializationReader reader = SerializationReader.GetReader(stream);
                result = new ShedulerOptions();
                reader.ReadObject(result);
            }
            else
            {
                result = new ShedulerOptions();
            }

            return result;
        }

        /// <summary>
        /// Only Derrived virtual operation times are kept. They go into a compressed
        /// "VirtualOperTimes" property that the parameterless LoadOperTimes decompresses.
        /// </summary>
        public void SaveOperTimes()
        {
            SerializationWriter writer = SerializationWriter.GetWriter(100);
            ObjectBaseList list = new ObjectBaseList();
            foreach (POperTime vot in virtualOperTimes.Values)
            {
                if (vot.Row.FlagExist(ObjectFlags.Derrived))
                    list.Add(vot.Row);
            }
            writer.WriteRemotableObject(list);

            BinaryProperty p = new BinaryProperty();
            p.Name = "VirtualOperTimes";
            p.Parent = null;
            p.DataValue = Compress.CompressStream(new IxsafenStream(writer.GetStream()));

            DatabaseHelper.Connector.SaveProperty(p);

            // Сохранение внутренних для заказа трудоемкостей
            foreach (PZakaz pz in Zakazs)
            {
                // Each order then saves its own internal operation times separately.
                pz.SaveOperTimes();
            }
        }

        /// <summary>
        /// Attaches stored operation-time rows to the matching assembly units. A row is added only
        /// when an assembly whose integer Row.Id equals the row's ParentLinkId exists and has no
        /// operation time with the same ObjectId yet. Rows without a parent assembly are dropped.
        /// </summary>
        public void LoadOperTimes(ObjectBaseList list)
        {
            // The lookup is keyed by integer Row.Id because the stored rows point to their parent
            // by ParentLinkId. If two assemblies share an Id, the later one wins.
            Dictionary<Int32, PSbor> sbors = new Dictionary<Int32, PSbor>();
            foreach (PSbor s in PSbors.Values)
            {
                sbors[s.Row.Id] = s;
            }

            foreach (Row opertime in list)
            {
                Boolean add = true;

                PSbor sbor = sbors.ContainsKey(opertime.ParentLinkId) ? sbors[opertime.ParentLinkId] : null;
                if (sbor != null)
                {
                    POperTime otime = sbor.OperTimes.Find(x => x.Row.ObjectId == opertime.ObjectId);
                    if (otime != null)
                    {
                        add = false;
                    }
                }
                else
                {
                    add = false;
                }

                if (add)
                {
                    // Marking the row IsNew makes later saves treat it as unsaved rather than as
                    // an existing record.
                    opertime.IsNew = true;
                    opertime.IsNew = true;
                    POperTime pot = new POperTime(opertime);
                    pot.PSbor = sbor;
                    // The wrapper is registered in virtualOperTimes, which is where SaveOperTimes
                    // looks. It is also added to the assembly and linked to it through a virtual
                    // link from the assembly row.
                    virtualOperTimes[opertime.ObjectId] = pot; 
                    sbor.AddOperTime(pot, false, true);
                    Link link = Link.CreateVirtualLink(sbor.Row, opertime, false);
                    sbor.Row.AddLink(link);
                }
            }
        }

        public void LoadOperTimes()
        {
            // Needs PSbors to be filled first; otherwise every stored row is dropped. Any
            // exception while reading or attaching is caught and ignored, leaving whatever was
            // added before the failure.
            try
            {
                BinaryProperty p = DatabaseHelper.Connector.LoadProperty(new Row(), "VirtualOperTimes", 0) as BinaryProperty;
                if (p != null)
                {
                    IxsafenStream stream = new IxsafenStream(p.DataValue);
                    // Decompression mirrors the Compress.CompressStream call in SaveOperTimes.
                    stream = new IxsafenStream(Compress.DecompressStream(stream));
                    SerializationReader reader = SerializationReader.GetReader(stream);
                    ObjectBaseList opertimes = new ObjectBaseList();
                    reader.ReadObject(opertimes);
                    LoadOperTimes(opertimes);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Флаг что это рабочий планировщик
        /// </summary>
        private Boolean active;
        /// <summary>
        /// Флаг что это рабочий планировщик
        /// </summary>
        public Boolean Active
        {
            get { return active; }
            set { active = value; }
        }

        /// <summary>
        /// Начало времени расчета
        /// </summary>
        private DateTime from;
        /// <summary>
        /// Начало времени расчета
        /// </summary>
        public DateTime From
        {
            get { return from; }
            set { from = value; }
        }

        /// <summary>
        /// Конец времени расчета
        /// </summary>
        private DateTime to;
        /// <summary>
        /// Конец времени расчета
        /// </summary>
        public DateTime To
        {
            get { return to; }
            set { to = value; }
        }
        #endregion

        #region Список заказов

        /// <summary>
        /// Поиск заказа по идентификатору
        /// </summary>
        /// <param name="objectId"></param>
        /// <returns></returns>
        public PZakaz  FindZakaz(Guid objectId)
        {
            // A linear scan that returns the first order whose row ObjectId matches, or null.
            foreach(PZakaz pz in Zakazs)
            {
                if(pz.Row.ObjectId == objectId)
                {
                    return pz;
                }
            }
            return null;
        }

        /// <summary>
        /// Поиск трудоемкости с заданной строкой
        /// </summary>
        /// <param name="oper"></param>
        /// <returns></returns>
        public POper FindOper(Row oper)
        {
            POper result = null;
            // The order is found through the operation's Zakaz link, read dynamically. Null comes
            // back when that order is not loaded in this schedule.
            PZakaz zakaz = FindZakaz(((dynamic)oper).Zakaz.ObjectId);
            if (zakaz != null)
            {
                result = zakaz.FindOper(oper);
            }
            return result;
        }
        /// <summary>
        /// Заказы
        /// </summary>
        private List<PZakaz> zakazs = new List<PZakaz>();
        /// <summary>
        /// Заказы
        /// </summary>
        public List<PZakaz> Zakazs
        {
            get { return zakazs; }
            set { zakazs = value; }
        }
        /// <summary>
        /// Заказы в виде строк
        /// </summary>
        public ObjectBaseList ZakazsRows
        {
            get
            {
                // A new list is built on every read, so changes to it do not affect Zakazs.
                ObjectBaseList list = new ObjectBaseList();
                foreach(PZakaz pz in Zakazs)
                {
                    list.Add(pz.Row);
                }
                return list;
            }
        }

        #endregion

        #region Оповещение об изменении данных в DB
        public void ReloadDataFromDB()
        {
        }
        /// <summary>
        /// Обновление устаревших опреаций
        /// </summary>
        /// <returns></returns>
        public Boolean ReloadObjects(AfterDBObjectActionEventArgs e)
        {
            // Returns true when any workplace or product wrapper was rebuilt. Products to rebuild
            // are collected first and rebuilt after all changed objects are processed, so each
            // product is rebuilt at most once.
            Boolean result = false;

            List<PIzdelie> previzdelia = new List<PIzdelie>();
            
            foreach(DBObjectActionObject item in e.Objects)
            {
                // Each changed object is wrapped alone in a new argument list and offered to every
                // order's content row, which reports whether it changed.
                DBObjectActionObjectList list = new DBObjectActionObjectList(item);
                AfterDBObjectActionEventArgs arg = new AfterDBObjectActionEventArgs(list);
                foreach (PZakaz pz in Zakazs)
                {
                    Boolean ch = pz.ContentObjectRow.ReloadObjects(arg);
                    Row rZ = item.Object as Row;
                    if (rZ != null)
                    {
                        // Only rows whose parent is this order's base row take part. They also
                        // need to be still present in the content, or deleted while the content
                        // reported a change.
                        if (rZ.ParentObjId == pz.ContentObjectRow.BaseRow.Id)
                        {
                            DBObject finded = pz.ContentObjectRow.FindRowByObjectId(rZ.ObjectId);

                            if (finded != null || (item.Action == DBObjectAction.Delete && ch))
                            {
                                Row operrow = null;
                                Row izdrow = null;

                                if (rZ.ChapterElement.Type == "OperTime")
                                {
                                    // For an operation time the operation comes from its Oper
                                    // property, or failing that from the content by ParentLinkId.
                                    operrow = (rZ as OperTime).Oper;
                                    if(operrow == null)
                                        operrow = pz.ContentObjectRow.FindRowById("Oper", rZ.ParentLinkId) as Row;

                                    if (operrow != null)
                                    {
                                        OperTime opertime = rZ as OperTime;

                                        // When a calculated operation time is linked to the
                                        // operation, the operation's uncalculated Derrived
                                        // operation times are unlinked, so the calculated value
                                        // takes their place.
                                        if (operrow.OwnLinks.FindByChildRowId(opertime.ObjectId) != null && opertime.Calculated)
                                        {
                                            var querylinks = operrow.OwnLinks.FindChapterLinks("OperTime").ToObjectsList().Where(x => !((dynamic)x).Calculated && ((x as ObjectBase).FlagExist(ObjectFlags.Derrived))).ToList();
                                            foreach (DBObject dbobj in querylinks)
                                            {
                                                operrow.RemoveLink(dbobj as Row);
                                            }
                                        }
                                    }
                                }

                                if (rZ.ChapterElement.Type == "RabMestoNorma")
                                {
                                    // For a norm row, the operation is the first applicability
                                    // link whose row belongs to an "Oper" chapter.
                                    LinkList applicability = pz.ContentObjectRow.GetApplicability(rZ);
                                    foreach (Link alink in applicability)
                                    {
                                        if (alink.Row.Chapter.IChapter.Type == "Oper")
                                        {
                                            operrow = alink.Row as Row;
                                            break;
                                        }
                                    }
                                }

                                if (rZ.ChapterElement.Type == "Oper")
                                {
                                    operrow = rZ;
                                }

                                if (rZ.ChapterElement.Type == "IzdPartia")
                                {
                                    izdrow = (rZ as IzdPartia).Izdelie;
                                }

                                if (rZ.ChapterElement.Type == "Izdelie")
                                {
                                    izdrow = rZ;
                                }

                                // Whenever an operation was found, its product overrides any
                                // product set from a batch or product row.
                                if (operrow != null)
                                {
                                    izdrow = (operrow as Oper).Izdelie;
                                }
                                
                                if (izdrow != null)
                                {
                                    PIzdelie pizdelie = null;
                                    if (PIzdelia.TryGetValue(izdrow.ObjectId, out pizdelie))
                                    {
                                        // previzdelia keeps each affected product once, however
                                        // many changed rows point to it.
                                        if (!previzdelia.Contains(pizdelie))
                                            previzdelia.Add(pizdelie);
                                    }
                                }
                            }
                        }

                        // This check runs for any changed row and once per order in the loop, so
                        // with several orders the workplace is rebuilt repeatedly, each time from
                        // the previous replacement.
                        if(RabMesta.ContainsKey(rZ.ObjectId))
                        {
                            PRabMesto srcrabmesto = RabMesta[rZ.ObjectId];

                            PRabMesto newrabmesto = WW.GetRabMesto(rZ);

                            foreach (POperTime pot in srcrabmesto.OperTimes)
                            {
                                // Only operation times that still have an operation move to the
                                // new workplace. The old list is then cleared.
                                if (pot.POper != null)
                                    newrabmesto.AddOperTime(pot);
                            }

                            srcrabmesto.OperTimes.Clear();

                            RabMesta[rZ.ObjectId] = newrabmesto;
                            // Assigning the dictionary to itself runs the RabMesta setter, which
                            // rebuilds the SameRabMesta groups for the new workplace object.
                            RabMesta = RabMesta;

                            result = true;
                        }
                    }
                }
            }

            foreach (PIzdelie pi in previzdelia)
            {
                result = true;

                PIzdelia.Remove(pi.Row.ObjectId);
                // The product is removed from PIzdelia, rebuilt by the worker, and given the old
                // MainIzdelie.
                PIzdelie newizdelie = WW.GetIzdelie(pi.Row, pi.PZakaz);
                newizdelie.MainIzdelie = pi.MainIzdelie;

                PZakaz pzakaz = pi.PZakaz;

                int index = pzakaz.Izdelia.IndexOf(pi);
                // The new product takes the old one's position in its order's list. A product not
                // found in that list is not reinserted.
                if (index != -1)
                {
                    pzakaz.RemoveIzdelie(pi);
                    pzakaz.AddIzdelie(newizdelie, index);
                }
            }

            return result;
        }
       
        /// <summary>
        /// Обновление заказов из базы
        /// </summary>
        public void ReloadZakazs()
        {
            ((global::Calculation.Interfaces.ILockChanged)DBCache.ContentObjectRow).LockChanged();
            // Change notifications on the cache's content row are locked around the rebuild and
            // unlocked in finally, even if the rebuild throws.
            try
            {
                Dictionary<Guid, PRabMesto> rm = new Dictionary<Guid, PRabMesto>();
                foreach (KeyValuePair<Guid, PRabMesto> pair in RabMesta)
                {
                    // Workplaces are rebuilt from their rows. Assigning the new dictionary through
                    // the setter rebuilds SameRabMesta.
                    rm[pair.Key] = WW.GetRabMesto(pair.Value.Row);
                }
                RabMesta = rm;

                // Products and assemblies are cleared before orders are rebuilt, so the new
                // wrappers start from empty dictionaries.
                PIzdelia.Clear();
                PSbors.Clear();

                List<PZakaz> zakazs = new List<PZakaz>();

                foreach (PZakaz pz in Zakazs)
                {
                    PZakaz newzakaz = WW.GetZakaz(pz.ContentObjectRow);
                    // Each rebuilt order takes over the old order's virtualOperTimes dictionary
                    // instance, keeping its internal operation times. The schedule-level
                    // virtualOperTimes is not cleared here.
                    newzakaz.virtualOperTimes = pz.virtualOperTimes;
                    zakazs.Add(newzakaz);
                }

                Zakazs = zakazs;

            }
            finally
            {
                ((global::Calculation.Interfaces.ILockChanged)DBCache.ContentObjectRow).UnlockChanged();
            }
        }
        #endregion

        #region Класс упаковщик

        private WrapperWorker ww;
        internal WrapperWorker WW
        {
            get { return ww; }
            set { ww = value; }
        }

        #endregion

        #region Методы для поиска объектов

        private Dictionary<Guid, PRabMesto> rabMesta = new Dictionary<Guid, PRabMesto>();

        /// <summary>
        /// Throws KeyNotFoundException when the workplace is not in RabMesta.
        /// </summary>
        public PRabMesto GetRabMesto(Row rabMesto)
        {
            return RabMesta[rabMesto.ObjectId];
        }

        /// <summary>
        /// Names and group codes share one dictionary, so a workplace name equal to some group code
        /// lands in the same list.
        /// </summary>
        public Dictionary<String, List<PRabMesto>> SameRabMesta = new Dictionary<String, List<PRabMesto>>();

        /// <summary>
        /// The result starts with the given workplace, then adds workplaces with the same name and,
        /// if requested, the same group, skipping duplicates. The indexers throw when the name or
        /// group is not a key, which happens for a workplace not held in RabMesta.
        /// </summary>
        public List<PRabMesto> GetSameRabMesta(PRabMesto rabMesto, Boolean useRabMestaGroups)
        {
            List<PRabMesto> result = new List<PRabMesto>();

            result.Add(rabMesto);

            // Одинаковые рабочие места по названию
            List<PRabMesto> list = SameRabMesta[rabMesto.Name];
            foreach(PRabMesto item in list)
            {
                if (!result.Contains(item)) result.Add(item);
            }

            // Одинаковые рабочие места по группе
            if (useRabMestaGroups && !String.IsNullOrWhiteSpace(rabMesto.RabMestoGroupCode))
            {
                list = SameRabMesta[rabMesto.RabMestoGroupCode];
                foreach (PRabMesto item in list)
                {
                    if (!result.Contains(item)) result.Add(item);
                }
            }

            return result;
        }

        /// <summary>
        /// Рабочие места
        /// </summary>
        public Dictionary<Guid, PRabMesto> RabMesta
        {
            get { return rabMesta; }
            set 
            { 
                // Replacing the dictionary rebuilds the index. Example: A named "Lathe" in group G
                // and B named "Lathe" with no group give SameRabMesta["Lathe"] = [A, B] and
                // SameRabMesta["G"] = [A]. Adding to the dictionary directly does not update the
                // index, so assign it again afterwards.
                rabMesta = value;
                SameRabMesta.Clear();
                foreach (KeyValuePair<Guid, PRabMesto> pair in rabMesta)
                {
                    String name = pair.Value.Name;
                    if (!SameRabMesta.ContainsKey(name))
                    {
                        SameRabMesta[name] = new List<PRabMesto>();
                    }
                    if (!SameRabMesta[name].Contains(pair.Value)) SameRabMesta[name].Add(pair.Value);

                    String name2 = pair.Value.RabMestoGroupCode;
                    if (!String.IsNullOrWhiteSpace(name2))
                    {
                        if (!SameRabMesta.ContainsKey(name2))
                        {
                            SameRabMesta[name2] = new List<PRabMesto>();
                        }
                        if (!SameRabMesta[name2].Contains(pair.Value)) SameRabMesta[name2].Add(pair.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Изделия
        /// </summary>
        public Dictionary<Guid, PIzdelie> PIzdelia = new Dictionary<Guid, PIzdelie>();
        /// <summary>
        /// Добавить изделие
        /// </summary>
        /// <param name="izdelie"></param>
        public void AddIzdelie(PIzdelie izdelie)
        {
            // Keyed by the product row's ObjectId, so a second product with the same id replaces
            // the first.
            PIzdelia[izdelie.Row.ObjectId] = izdelie;
        }
        /// <summary>
        /// Удалить изделие
        /// </summary>
        /// <param name="izdelie"></param>
        public void RemoveIzdelie(PIzdelie izdelie)
        {
            PIzdelia.Remove(izdelie.Row.ObjectId);
        }
        /// <summary>
        /// Удалить
        /// </summary>
        public void ClearIzdelia()
        {
            PIzdelia.Clear();
        }
        /// <summary>
        /// Получить изделие по идентификатору
        /// </summary>
        /// <param name="objectId"></param>
        /// <returns></returns>
        public PIzdelie GetIzdelie(Guid objectId)
        {
            PIzdelie result = null;
            // Returns null when the id is absent, rather than throwing like GetRabMesto.
            if (PIzdelia.TryGetValue(objectId, out result))
            {
                return result;
            }
            return null;
        }
        /// <summary>
        /// Сборочные единицы
        /// </summary>
        public Dictionary<Guid, PSbor> PSbors = new Dictionary<Guid, PSbor>();

        /// <summary>
        /// Трудоемкости
        /// </summary>
        public Dictionary<Guid, POperTime> virtualOperTimes = new Dictionary<Guid, POperTime>();
        #endregion

        #region Диспоузинг объекта
        /// <summary>
        /// Уничтожено ли расписание
        /// </summary>
        public Boolean Disposed
        {
            // Becomes true only after Dispose sets WW to null.
            get { return WW == null; }
        }
        /// <summary>
        /// Уничтожить объект
        /// </summary>
        public void Dispose()
        {
            // Teardown order is schedule, cache, product and assembly dictionaries, workplaces,
            // orders, name index, and finally the worker. Once the worker is gone, Disposed turns
            // true.
            LogManager.Add("SH Dispose", false);
            if (PSchedule != null)
            {
                PSchedule.Dispose();
                PSchedule = null;
            }

            DBCache.Dispose();

            PIzdelia.Clear();
            PSbors.Clear();

            foreach(KeyValuePair<Guid, PRabMesto> pair in RabMesta)
            {
                pair.Value.Dispose();
            }
            RabMesta.Clear();

            foreach(PZakaz pz in Zakazs)
            {
                pz.Dispose();
            }
            Zakazs.Clear();

            SameRabMesta.Clear();

            WW = null;

            // A forced collection followed by waiting for finalizers reclaims the released object
            // graphs at once instead of at the next collection.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            if (Type.GetType("Mono.Runtime") == null) // not implemented under Mono
                GC.WaitForFullGCComplete();
        }

        #endregion
    }
}
