/*
 * Client-side singleton helper for production scheduling: it wraps order rows in ContentObjectRow
 * objects with most sub-loading turned off, finds a writable scheduler form, and builds
 * ShedulerData through Sheduler. It passes visual and real priority conversions to
 * ProizvodstvoServerHandler and adds up resource quantities from batch links whose child chapter
 * is under "AllPocup". It exchanges order, material and stock data with 1C through C1Connector and
 * filters workplace operation times by shift and date window. Priorities are packed as decimal
 * fields: a batch is order*1000+batch and an operation is order*1000000+batch*1000+oper. The
 * operation version reads values that the batch version stores on the batch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Calculation.Database;
using Calculation.Service;
using C1.Plugin;
using Calculation.Controls;
using Calculation;
using Proizvodstvo.Plugin.Client.Shedule;
using Proizvodstvo.Plugin.Server;
using System.Linq;
using Calculation.Interfaces;
using DevExpress.XtraTreeList.Data;



namespace Proizvodstvo.Plugin.Client
{
    /// <summary>
    /// Holds no per-instance state, so the shared Instance and any separately created object behave
    /// the same.
    /// </summary>
    public class ProizvodstvoHandler
    {
        /// <summary>
        /// Created lazily on first read and returned unchanged on every later read.
        /// </summary>
        public static ProizvodstvoHandler Instance
        {
            get
            {
                if (instance == null) instance = new ProizvodstvoHandler();
                return instance;
            }
        }
        private static ProizvodstvoHandler instance;

        /// <summary>
        /// Public static and not readonly, so any code can reassign these names at run time.
        /// </summary>
        public static string EventName = "Редактор объектов";
        public static string EventSetAnalog = "Установка аналогов";
        public static string EventNotAnalog = "Аналог не найден";
        public static string EventNotFound = "1С Предупреждения";


        /// <summary>
        /// Wraps obj at the given time with LockLoad on and key chapters, children, child rows,
        /// documents, koefs and substitutes switched off, so Load brings in only the object's own
        /// data. All flags are assigned before Load is called.
        /// </summary>
        public ContentObjectRow LoadObject(Row obj, DateTime time, bool edit)
        {
            ContentObjectRow row = new ContentObjectRow(obj, time);
            row.LockLoad = true;
            row.LoadKeyChapters = false;
            row.LoadChilds = false;
            row.LoadChildRows = false;
            row.LoadDocs = false;
            row.LoadKoefs = false;
            row.LoadSubstitutes = false;
            row.Edit = edit;
            row.Load();
            return row;
        }

        /// <summary>
        /// A row that is already a ContentObjectRow is returned as is: the parent, cache, time and
        /// flags are ignored and no child is registered. Any other row is replaced by the parent's
        /// own instance with the same ObjectId when there is one. It is cloned when load is true,
        /// wrapped, attached to the parent, given the shared cache and loaded with the same reduced
        /// flags as the other overload.
        /// </summary>
        public ContentObjectRow LoadObject(ContentObjectRow parentRow, Row row, DBCache cache, DateTime time, bool edit, bool load)
        {
            if (row is ContentObjectRow) return row as ContentObjectRow;
            else
            {
                if (parentRow != null)
                {
                    // The `as Row` cast yields null both when nothing is found and when the match
                    // is not a Row, and in both cases the original row is kept.
                    Row r = parentRow.FindRowByObjectId(row.ObjectId) as Row;
                    if (r != null) row = r;
                }

                Row newrow = row;
                if (load)
                {
                    // With load set, the wrapper gets the copy from Clone(false, false) rather
                    // than the row passed in or found in the parent.
                    newrow = row.Clone(false, false) as Row;

                }

                ContentObjectRow crow = new ContentObjectRow(newrow, time);
                crow.ParentContentRow = parentRow;

                if (parentRow != null)
                {
                    // The parent link is set twice: once through ParentContentRow and once by
                    // adding the new row to the parent's child list.
                    crow.ParentContentRow.AddChildContentRow(crow);
                }

                crow.LockLoad = true;
                crow.LoadKeyChapters = false;
                crow.LoadChilds = false;
                crow.LoadChildRows = false;
                crow.LoadKoefs = false;
                crow.LoadDocs = false;
                crow.LoadSubstitutes = false;
                // The caller's cache is shared, and HandlesCache is set to true for this wrapper.
                crow.DBCache = cache;
                crow.HandlesCache = true;

                crow.AllowEditing = true;
                crow.Edit = edit;

                crow.Load();
                return crow;
            }
        }

       



        /// <summary>
        /// With onlyActive, or when the active document window is a scheduler, only that window is
        /// considered, so the result is null if the active window is something else. Otherwise
        /// every open scheduler form that is not read-only is collected. With two or more the user
        /// picks one through SelectSheduleForm, with exactly one it is taken directly, and with
        /// none the result is null. The final check makes sure the result is always null or a
        /// writable form.
        /// </summary>
        public ShedullerGraphicForm GetActiveSheduler(bool onlyActive = false)
        {
            ShedulerData sd = null;
            ShedullerGraphicForm sh = null;

            ShedullerGraphicForm res = null;
            if (onlyActive || ServiceManager.Instance.ActiveDocumentWindow is ShedullerGraphicForm)
            {
                sh = ServiceManager.Instance.ActiveDocumentWindow as ShedullerGraphicForm;

            }
            else
            {
                List<ShedullerGraphicForm> sl = new List<ShedullerGraphicForm>();
                foreach (IxsafenToolWindow win in ServiceManager.Instance.AllDocumentWindows)
                {
                    ShedullerGraphicForm s = win as ShedullerGraphicForm;
                    if (s != null && !s.ReadOnly)
                    {
                        sl.Add(s);
                    }
                }
                if (sl.Count > 1)
                {
                    sh = Shedule.SelectSheduleForm.Execute(sl);
                }
                else if (sl.Count == 1)
                {
                    sh = sl[0];
                }
            }

            if (sh != null && !sh.ReadOnly)
            {
                res = sh;
            }
            return res;
        }

        /// <summary>
        /// These three overloads only forward to ProizvodstvoServerHandler with the same arguments.
        /// </summary>
        public static string GetVisualPrioretet(Row row, bool onlyReal = false)
        {
            return ProizvodstvoServerHandler.GetVisualPrioretet(row, onlyReal);
        }

        public static int[] GetVisualPrioretet(int val)
        {
            return ProizvodstvoServerHandler.GetVisualPrioretet(val);
        }

        public static string GetVisualPrioretet(int val, bool onlyReal)
        {
            return ProizvodstvoServerHandler.GetVisualPrioretet(val, onlyReal);
        }

        /// <summary>
        /// Returns null for a row marked Cached. The time defaults to IxsafenDateTime.CurrentTime,
        /// and the order is always loaded for editing. When calculate is set, Recalculate runs on
        /// the new wrapper before it is returned.
        /// </summary>
        public ContentObjectRow GetZakaz(Row zakaz, DateTime? time = null, bool calculate = false)
        {
            if (zakaz.Cached) return null;
            if (!time.HasValue) time = Service.IxsafenDateTime.CurrentTime;
            ContentObjectRow crow = LoadObject(zakaz, time.Value, true);
            if (calculate) Recalculate(crow);
            return crow;
        }

        /// <summary>
        /// Builds a fresh ShedulerData and options on every call, so the result is not tied to any
        /// open scheduler form. loadMaterials becomes CheckMaterialsExist.
        /// </summary>
        public ShedulerData GetSelectedZakazs(ObjectBaseList zakazs, bool recalc, bool loadMaterials = true)
        {
            ShedulerData sd = new ShedulerData();
            ShedulerOptions so = new ShedulerOptions();
            so.CheckMaterialsExist = loadMaterials;
            Sheduler shed = new Sheduler(sd, so);
            return shed.GetSelectedZakazs(zakazs, recalc);
        }

        /// <summary>
        /// Same setup as GetSelectedZakazs, but the orders are taken by date range, activity, an
        /// optional object list and an optional schedule row.
        /// </summary>
        public ShedulerData GetZakazs(bool active, bool recalc, DateTime from, DateTime to, ObjectBaseList objects = null, Row shedule = null, bool loadMaterials = true)
        {
            ShedulerData sd = new ShedulerData();
            ShedulerOptions so = new ShedulerOptions();
            so.CheckMaterialsExist = loadMaterials;
            Sheduler shed = new Sheduler(sd, so);
            return shed.GetZakazs(active, recalc, from, to, objects, shedule);
        }

        /// <summary>
        /// Forwards to the server handler. In the overload below, the int.MinValue defaults for
        /// partia and oper are passed through unchanged.
        /// </summary>
        public static int GetRealPrioretet(string visualPrioritet)
        {
            return ProizvodstvoServerHandler.GetRealPrioretet(visualPrioritet);
        }

        public static int GetRealPrioretet(int zak, int partia = int.MinValue, int oper = int.MinValue)
        {
            return ProizvodstvoServerHandler.GetRealPrioretet(zak, partia, oper);
        }

        /// <summary>
        /// Returns the data of the form that GetActiveSheduler chooses, so it is null when no
        /// writable scheduler exists or the selection dialog returns none.
        /// </summary>
        public ShedulerData GetActiveData(bool onlyActive = false)
        {
            ShedullerGraphicForm sh = GetActiveSheduler(onlyActive);
            if(sh != null)
                return sh.sd;
            return null;
        }

        /// <summary>
        /// Walks every batch of every product in sd.PIzdelia and collects the child rows of links
        /// whose chapter is a subchapter of "AllPocup". Duplicates are dropped by ObjectId, and
        /// rows keep the order in which they were first met. Each duplicate check is a linear
        /// FindByObjectId, so the cost grows with the square of the list size.
        /// </summary>
        public ObjectBaseList GetResources(ShedulerData sd)
        {
            ObjectBaseList list = new ObjectBaseList();
            foreach (KeyValuePair<Guid, PIzdelie> pair in sd.PIzdelia)
            {
                foreach (PIzdPartia pp in pair.Value.Partias)
                {
                    foreach (Link link in pp.Row.Links)
                    {
                        if (link.ChildRow.Chapter.IsSubchapterOf("AllPocup")
                            && list.FindByObjectId(link.ChildRow.ObjectId) == null)
                        {
                            list.Add(link.ChildRow);
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Sends the order's Code, the sub-order's Name and the date to the 1C method "LZC". For
        /// each returned item it finds or creates the matching link on lzcRow and copies
        /// KolvoCommited into it. subZakaz must not be null, because its Name is read through
        /// dynamic binding.
        /// </summary>
        public void ExternalGetAdded(Row zakaz, Row subZakaz, Row lzcRow, DateTime date)
        {
            DObject obj = new DObject();
            Dictionary<string, ObjectBase> res = new Dictionary<string, ObjectBase>();

            dynamic d = obj;

            d.Zakaz = ((dynamic)zakaz).Code;

            d.SubZakaz = ((dynamic)subZakaz).Name;

            d.Date = date;

            C1.Plugin.C1Connector c1con = new C1.Plugin.C1Connector();
            DObject zakazs = c1con.ExecuteMethod("LZC", obj, true, false);

            foreach (dynamic dd in zakazs.Childs)
            {
                string com = dd.Code;


                // Links are matched by their Code property against the code returned from 1C.
                LinkList ll = lzcRow.Links.FindByProperty("Code", com);

                Link l = null;
                // When several links share a code, only the first one is updated.
                if (ll.Count > 0) l = ll[0] as Link;
                if (l == null)
                {
                    // With no existing link, the row is looked up by Code in the "AllPocup"
                    // chapter and a new link is added. Returned codes with no such row are
                    // skipped.
                    Row prow = (Part.ActivePart.FindChapter("AllPocup") as Chapter).GetBaseRow("Code",com) as Row;
                    if (prow != null)
                        l = lzcRow.AddLink(prow);
                }

                if (l != null)
                {
                    ((dynamic)l).KolvoCommited = dd.KolvoCommited;
                }

            }
        }

        /// <summary>
        /// Sends the order's 1C code and date from Get1CCodeDate together with the current time to
        /// "GetZakazMaterials". The reply is returned unchanged for the caller to read.
        /// </summary>
        public DObject ExternalGetMaterialsForZakaz(Row zakaz)
        {
            System.Collections.ArrayList ar = new System.Collections.ArrayList();

            dynamic code = ((dynamic)zakaz).Get1CCodeDate();
            DObject obj = new DObject();

            dynamic d = obj;
            d.ZakazCode = code.ZakazCode;
            d.ZakazDate = code.ZakazDate;
            d.Date = Service.IxsafenDateTime.CurrentTime;

            C1.Plugin.C1Connector c1con = new C1.Plugin.C1Connector();

            DObject zakazs = c1con.ExecuteMethod("GetZakazMaterials", obj, true, false);

            return zakazs;
        }

        /// <summary>
        /// Each item in resources must expose Resource.Code through dynamic binding. One request
        /// child with Code and Date is sent per item to the 1C method "Cena". Each returned Ostatok
        /// is written back onto the item whose code matches, and codes in the reply that were not
        /// sent are ignored.
        /// </summary>
        public void ExternalGetOstatok(ObjectBaseList resources, DateTime date)
        {
            DObject obj = new DObject();
            Dictionary<string, ObjectBase> res = new Dictionary<string, ObjectBase>();
            foreach (dynamic row in resources)
            {

                // Converting to string makes numeric and text codes comparable with the Code
                // strings in the reply.
                string st = Convert.ToString(row.Resource.Code);
                // If two items share a code, both are sent, but only the later one stays in the
                // map and receives Ostatok.
                res[st] = row;

                dynamic d = obj.AddChild();
                d.Code = st;
                d.Date = date;
            }

            C1.Plugin.C1Connector c1con = new C1.Plugin.C1Connector();

            DObject zakazs = c1con.ExecuteMethod("Cena", obj, true, false);

            foreach (dynamic d in zakazs.Childs)
            {
                string code = d.Code;

                if (res.ContainsKey(code))
                {
                    ((dynamic)res[code]).Ostatok = d.Ostatok;
                }
            }
        }

        /// <summary>
        /// For each product row it takes the last "IzdPartia" object among its own links and asks
        /// the IzdPartia chapter to create a "SoprovodList" document from them. When zakaz is null
        /// the list stays empty, but CreateDocument is still called.
        /// </summary>
        public void CreateSoprovodList(Row zakaz, ObjectBaseList izdelia, bool plan, bool writeOpers)
        {
            Document doc = null;
            ObjectBaseList list = new ObjectBaseList();
            if (zakaz != null)
            {
                foreach (Row prow in izdelia)
                {
                    ObjectBaseList listAll = prow.OwnLinks.FindChapterLinks("IzdPartia").ToObjectsList();
                    // Only the last batch of each product is used, not all of them.
                    list.Add(listAll.Last);
                }
            }

            ChapterElement chel = Part.ActivePart.FindChapter("IzdPartia") as ChapterElement;
            chel.CreateDocument(Part.ActivePart.FindChapter("SoprovodList") as ChapterElement, list);
        }

        /// <summary>
        /// Recalculates the order's content row first, so the batch rows hold current values. It
        /// then collects every batch row of those order products that are also in izdelia and
        /// creates a complect named after the order, with document type "Doc.SoprovodList" and plan
        /// and writeOpers as its parameters.
        /// </summary>
        public Document CreateSoprovodList(PZakaz zakaz, List<PIzdelie> izdelia, bool plan, bool writeOpers)
        {
            Document doc = null;
            ObjectBaseList list = new ObjectBaseList();

            zakaz.ContentObjectRow.Calculate();

            if (zakaz != null)
            {
                foreach (PIzdelie prow in zakaz.Izdelia)
                {
                    // Membership uses List.Contains, so the PIzdelie objects must be the ones the
                    // order holds, or be equal by Equals.
                    if (izdelia.Contains(prow))
                    {
                        foreach (PIzdPartia pp in prow.Partias)
                        {
                            list.Add(pp.Row);
                        }
                    }
                }
            }

            doc = API.CreateComplect("Сопроводительный лист на заказ " + zakaz.Name, null, list, new string[] { "Doc.SoprovodList" }, new object[] { plan, writeOpers });
            return doc;
        }

        /// <summary>
        /// Sorts the caller's list in place by Prioretet, then by row creation time, so each
        /// resource's entries appear in priority order. It then groups "AllPocup" links by the
        /// child's ProductId, not by ObjectId as GetResources does. For example, two batches
        /// linking the same product with Kolvo 2 and 3 give one ResourceClass with two entries
        /// whose Kolvo is raised by 5.
        /// </summary>
        public Dictionary<Guid, ResourceClass> GetZakazsResources(List<PZakaz> zakazs)
        {
            Dictionary<Guid, ResourceClass> res = new Dictionary<Guid, ResourceClass>();
            zakazs.Sort((PZakaz x, PZakaz y) =>
            {
                int result = x.Prioretet.CompareTo(y.Prioretet);
                if (result == 0)
                    result = x.Row.CreationTime.CompareTo(y.Row.CreationTime);
                return result;
            });

            foreach (PZakaz zakaz in zakazs)
            {
                foreach (PIzdelie izad in zakaz.Izdelia)
                {
                    foreach (PIzdPartia pp in izad.Partias)
                    {
                        foreach (Link link in pp.Row.Links)
                        {
                            if (link.ChildRow.Chapter.IsSubchapterOf("AllPocup"))
                            {
                                if (!res.ContainsKey(link.ChildRow.ProductId))
                                {
                                    res[link.ChildRow.ProductId] = new ResourceClass { Resource = link.ChildRow as Row };
                                }



                                // Kolvo is read through dynamic binding and converted to double,
                                // so a link without that property throws at run time.
                                double kolvo = ((dynamic)link).Kolvo;
                                res[link.ChildRow.ProductId].Izdelia.Add(new ResourceSubClass { Zakaz = zakaz, Izdelie = izad, Partia = pp, Kolvo = kolvo });
                                res[link.ChildRow.ProductId].Kolvo += kolvo;
                            }
                        }
                    }
                }
            }
            return res;




        }

        /// <summary>
        /// Like GetZakazsResources, but for one order and only the batches of one sub-order.
        /// Entries record the sub-order but not the batch.
        /// </summary>
        public Dictionary<Guid, ResourceClass> GetZakazResources(PZakaz zakaz, Row subZakaz)
        {
            Dictionary<Guid, ResourceClass> res = new Dictionary<Guid, ResourceClass>();
            {
                foreach (PIzdelie izad in zakaz.Izdelia)
                {
                    foreach (PIzdPartia pp in izad.Partias)
                    {
                        // Taken together, these three checks keep a batch only when both
                        // sub-orders are null, or when both are non-null with the same ObjectId.
                        if (pp.SubZakaz == null && pp.SubZakaz != subZakaz)
                            continue;
                        if (pp.SubZakaz != null && subZakaz == null)
                            continue;
                        if (pp.SubZakaz != null && pp.SubZakaz.ObjectId != subZakaz.ObjectId)
                            continue;
                        foreach (Link link in pp.Row.Links)
                        {
                            if (link.ChildRow.Chapter.IsSubchapterOf("AllPocup"))
                            {
                                if (!res.ContainsKey(link.ChildRow.ProductId))
                                {
                                    res[link.ChildRow.ProductId] = new ResourceClass { Resource = link.ChildRow as Row };
                                }



                                double kolvo = ((dynamic)link).Kolvo;
                                res[link.ChildRow.ProductId].Izdelia.Add(new ResourceSubClass { Zakaz = zakaz, SubZakaz = subZakaz, Izdelie = izad, Kolvo = kolvo });
                                res[link.ChildRow.ProductId].Kolvo += kolvo;
                            }
                        }
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Wraps one workplace in a list. The list overload treats a list whose first element is
        /// null as "all workplaces".
        /// </summary>
        public List<POperTime> GetOperTimes(ShedulerData sd, Row rabMesto, DateTime from, DateTime to, bool? calculated, bool? completed, int type, int smena, ObjectBaseList zakazs = null)
        {
            return GetOperTimes(sd, new ObjectBaseList(rabMesto), from, to, calculated, completed, type, smena, zakazs);
        }

        /// <summary>
        /// A FullPrioretet other than -1 is treated as already computed and returned at once.
        /// Otherwise Prioretet is split into an order part and a batch part, and a zero order part
        /// falls back to the sub-order's or order's Prioretet. Non-zero parts from a schedule entry
        /// override them. For example, Prioretet 5 with order Prioretet 7 gives 7005.
        /// </summary>
        public int GetFullPrioritet(PIzdPartia partia, ShedulerData SD, ShedulerOptions SO)
        {
            if (partia.FullPrioretet != -1) return partia.FullPrioretet;
            int prior = partia.Prioretet;
            int zakazPrioretet = prior / 1000;
            int partiaPrioretet = prior % 1000;

            // When UseIzdPrioretet is off, the batch's own priority is ignored completely and the
            // order part comes from the order or sub-order.
            if (SO != null && !SO.UseIzdPrioretet)
            {
                zakazPrioretet = 0;
                partiaPrioretet = 0;
            }

            if (zakazPrioretet == 0)
            {
                if (partia.PSubZakaz == null)
                {
                    zakazPrioretet = partia.PZakaz.Prioretet;
                }
                else
                {
                    zakazPrioretet = partia.PSubZakaz.Prioretet;
                }
            }

            //влияет изменение приоретета в графике
            if (SD.PSchedule != null)
            {
                //если есть таблица с приорететами - то влияет она
                int p = SD.PSchedule.GetPrioritet(partia.Row.ObjectId);
                if (p != -1)
                {
                    int z = p / 1000;
                    if (z > 0)
                        zakazPrioretet = z;
                    int pa = p % 1000;
                    if (pa > 0)
                        partiaPrioretet = pa;
                }
            }

            // These stored parts are what GetFullPrioritet(POper) reads as its fallback.
            partia.ZakazPrioretet = zakazPrioretet;
            partia.PartiaPrioretet = partiaPrioretet;

            partia.FullPrioretet = zakazPrioretet * 1000 + partiaPrioretet;


            // A schedule entry replaces the whole value. For example, parts 3 and 5 with entry
            // 2000 store ZakazPrioretet 2 and PartiaPrioretet 5 but FullPrioretet 2000.
            if (SD.PSchedule != null)
            {
                //если есть таблица с приорететами - то влияет она
                int p = SD.PSchedule.GetPrioritet(partia.Row.ObjectId);
                if (p != -1)
                {
                    partia.FullPrioretet = p;
                }
            }
            return partia.FullPrioretet;
        }

        /// <summary>
        /// Unlike the batch version, this is recomputed on every call. The six-digit Prioretet is
        /// split into order, batch and operation parts; for example, 2003004 gives 2, 3 and 4.
        /// Non-zero schedule parts override them. Zero parts are then filled from the batch and
        /// finally from the sub-order or order.
        /// </summary>
        public int GetFullPrioritet(POper oper)
        {
            ShedulerData SD = oper.ShedulerData;
            ShedulerOptions SO = SD.SO;

            int prior = oper.Prioretet;

            int zakazPrioretet = prior / 1000000;
            int partiaPrioretet = (prior % 1000000) / 1000;
            int operPrioretet = prior % 1000;


            // When UseOperPrioretet is off, all three parts start at zero and can come only from
            // the schedule or the fallbacks.
            if (SO != null && !SO.UseOperPrioretet)
            {
                zakazPrioretet = 0;
                partiaPrioretet = 0;
                operPrioretet = 0;
            }

            //влияет изменение приоретета в графике
            if (SD.PSchedule != null)
            {
                //если есть таблица с приорететами - то влияет она
                int p = SD.PSchedule.GetPrioritet(oper.Row.ObjectId);
                if (p != -1)
                {
                    int z = p / 1000000;
                    if (z > 0)
                        zakazPrioretet = z;
                    int pa = (p % 1000000) / 1000;
                    if (pa > 0)
                        partiaPrioretet = pa;
                    int op = p % 1000;
                    if (op > 0)
                        operPrioretet = op;
                }
            }


            // The schedule override runs before this step, so table parts win over the batch's
            // stored values.
            if (SO == null || SO.UseIzdPrioretet)
            {
                if (oper.Partia.FullPrioretet == -1)
                {
                    // PartiaPrioretet and ZakazPrioretet are assigned in the batch method, so it
                    // must run before they are read.
                    GetFullPrioritet(oper.Partia, SD, SO);
                }

                // The batch's order part is used only when the batch part was also zero.
                if (partiaPrioretet == 0)
                {
                    partiaPrioretet = oper.Partia.PartiaPrioretet;
                    if (zakazPrioretet == 0)
                        zakazPrioretet = oper.Partia.ZakazPrioretet;
                }
            }

            if (zakazPrioretet == 0)
            {
                //если субзаказа нет - то зависит от заказа
                if (oper.Partia.PSubZakaz == null)
                {
                    if (zakazPrioretet == 0)
                        zakazPrioretet = oper.Partia.PZakaz.Prioretet;
                }
                else
                {
                    zakazPrioretet = oper.Partia.PSubZakaz.Prioretet;
                }
            }
            // For example, order 7, batch 3 and operation 0 give 7003000 with MaxPrioretet 7.
            oper.FullPrioretet = zakazPrioretet * 1000000 + partiaPrioretet * 1000 + operPrioretet;
            oper.MaxPrioretet = Math.Max(Math.Max(zakazPrioretet, partiaPrioretet), operPrioretet);
            return oper.FullPrioretet;
        }

        /// <summary>
        /// For each selected workplace, the date window is stretched to calendar day or shift
        /// bounds. The workplace's operation times are then filtered by order, type, overlap with
        /// that window and its shift bounds, and the calculated and completed flags. Results from
        /// all workplaces are put into one list.
        /// </summary>
        public List<POperTime> GetOperTimes(ShedulerData sd, ObjectBaseList rabMestaList, DateTime from, DateTime to, bool? calculated, bool? completed, int type, int smena, ObjectBaseList zakazs = null)
        {
            List<PRabMesto> prmList = new List<PRabMesto>(sd.RabMesta.Values);
            if (rabMestaList != null && rabMestaList.Count > 0)
            {
                // Only the first element is checked. A non-null first element limits the search to
                // the listed workplaces, looked up by ObjectId.
                if (rabMestaList[0] != null)
                {
                    prmList.Clear();
                    foreach (Row prow in rabMestaList)
                    {
                        prmList.Add(sd.RabMesta[prow.ObjectId]);
                    }
                }
            }

            List<POperTime> list = new List<POperTime>();
            DateTime baseFrom = from;
            DateTime baseTo = to;

            foreach (PRabMesto prm in prmList)
            {
                // from and to are overwritten below, so they are reset here; otherwise the next
                // workplace would start from the previous one's stretched window.
                from = baseFrom;
                to = baseTo;
                API.PrintOutputDebug("mesto " + prm.ToString());
                // Items are loaded for the range before GetItemByDate looks up the first and last
                // days.
                prm.RabCalendar.LoadItems(from, to);
                WorkCalendarItem first = prm.RabCalendar.GetItemByDate(from.Date);
                WorkCalendarItem last = prm.RabCalendar.GetItemByDate(to.Date);

                // A shift value outside 1 to 3 means whole calendar days, from the first day's
                // start to the last day's end.
                if (smena <= 0 || smena > 3)
                {
                    from = first.Start;
                    to = last.End;
                }
                if (smena == 1)
                {
                    from = first.GetPeriodStart(WorkPeriodType.Smena1);
                    to = last.GetPeriodEnd(WorkPeriodType.Smena1);
                }
                if (smena == 2)
                {
                    from = first.GetPeriodStart(WorkPeriodType.Smena2);
                    to = last.GetPeriodEnd(WorkPeriodType.Smena2);
                }
                if (smena == 3)
                {
                    from = first.GetPeriodStart(WorkPeriodType.Smena3);
                    to = last.GetPeriodEnd(WorkPeriodType.Smena3);
                }

                API.PrintOutputDebug("from " + from.ToString());
                API.PrintOutputDebug("to " + to.ToString());


                API.PrintOutputDebug("mesto.OperTimes " + prm.OperTimes.Count.ToString());

                foreach (POperTime ot in prm.OperTimes)
                {

                    // Operation times without POper or PIzdelie pass this order filter.
                    if (zakazs != null && ot.POper != null && ot.POper.PIzdelie != null &&
                        zakazs.FindById(ot.POper.PIzdelie.PZakaz.Row.Id) == null)
                        continue;
                    // A type of -1 accepts every OperTimeType.
                    if (type == -1 || ot.OperTimeType == type)
                    {
                        // Intervals that only touch do not count. For example, an operation from
                        // 08:00 to 10:00 is excluded from a window starting at 10:00. The second
                        // and third clauses add zero-length intervals inside the window or a
                        // zero-length window.
                        if ((ot.TimeStart < to && from < ot.TimeEnd) || (from <= ot.TimeStart && ot.TimeEnd <= to) || (ot.TimeStart <= from && to <= ot.TimeEnd))
                        {
                            // The second test uses shift bounds taken from the operation's own
                            // start and end days. With no valid shift, k1 and k2 stay equal to the
                            // window, so the first test is repeated.
                            WorkCalendarItem firstD = prm.RabCalendar.GetItemByDate(ot.TimeStart.Date);
                            WorkCalendarItem lastD = prm.RabCalendar.GetItemByDate(ot.TimeEnd.Date);

                            DateTime k1 = from;
                            DateTime k2 = to;

                            if (smena == 1)
                            {
                                k1 = firstD.GetPeriodStart(WorkPeriodType.Smena1);
                                k2 = lastD.GetPeriodEnd(WorkPeriodType.Smena1);
                            }
                            if (smena == 2)
                            {
                                k1 = firstD.GetPeriodStart(WorkPeriodType.Smena2);
                                k2 = lastD.GetPeriodEnd(WorkPeriodType.Smena2);
                            }
                            if (smena == 3)
                            {
                                k1 = firstD.GetPeriodStart(WorkPeriodType.Smena3);
                                k2 = lastD.GetPeriodEnd(WorkPeriodType.Smena3);
                            }

                            if ((ot.TimeStart < k2 && k1 < ot.TimeEnd) || (k1 <= ot.TimeStart && ot.TimeEnd <= k2) || (ot.TimeStart <= k1 && k2 <= ot.TimeEnd))
                            {

                                // A null flag means no filtering on that property.
                                if (calculated != null && ot.Calculated != calculated) continue;
                                if (completed != null && ot.Completed != completed) continue;

                                list.Add(ot);

                                API.PrintOutputDebug("res add " + ot.ToString());
                            }
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Forwards to the Orders singleton.
        /// </summary>
        public ContentObjectRow CreateOrder(ContentObjectRow obj)
        {
            return Orders.Instance.CreateOrder(obj);
        }

        /// <summary>
        /// Recalculates the wrapper against its BaseRow through CalculateHelper.
        /// </summary>
        public void Recalculate(ContentObjectRow row)
        {
            CalculateHelper.Instance.Recalculate(row,row.BaseRow);
        }
    }



}
