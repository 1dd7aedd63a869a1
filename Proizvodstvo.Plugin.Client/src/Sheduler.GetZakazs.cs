/*
 * Builds the schedule data for the calendar from a set of order rows. These are the passed objects
 * with nulls dropped, or else the active orders or the orders in the date range. It fills the new
 * data's DBCache with whole reference tables, then loads each part of the orders with its
 * sub-orders, order data and operation times. Next it recalculates every non-Izdelie order under a
 * root Schedule row, wraps work places and orders into PRabMesto and PZakaz objects, and finally
 * loads materials. SD points at the new instance before any loading, so code reading SD during the
 * load sees it partly filled.
 */
using Calculation.Database;
using Calculation.Service;
using Controls;
using Proizvodstvo;
using Service;
using System;
using System.Data.Common;
using System.IO;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Timers;
using Proizvodstvo.Plugin.Client;
using Proizvodstvo.ObjectTypes;
using Proizvodstvo.Plugin;

namespace Proizvodstvo.Plugin.Client
{
    public partial class Sheduler
    {
        /// <summary>
        /// Загрузить заказы для календаря
        /// </summary>
        public ShedulerData GetZakazs(bool active, bool recalc, DateTime from, DateTime to, ObjectBaseList objects = null, Row shedule = null)
        {
            // Nothing here changes this flag, so sub-order queries run with LoadParents off.
            bool zakazIndex = false; //нужна ли индексация заказов
            if (task != null) task.ReportProgress(10, "Загрузка заказов");
            ShedulerData sd = new ShedulerData();
            SD = sd;
            DBCache x = sd.DBCache;
            // Clamps the range to the IxsafenDateTime bounds before it is used in queries and
            // stored in sd.From and sd.To.
            if (from < IxsafenDateTime.MinDataBaseValue) from = IxsafenDateTime.MinDataBaseValue; //очень большая отрицательная дата
            if (to > IxsafenDateTime.MaxTime) to = IxsafenDateTime.MaxTime; //очень большая дата
            Query q = null;
            //проверяем панель отбора
            ObjectBaseList olist = objects;
            // A supplied list is copied without its null entries. An empty supplied list stays
            // non-null, so no orders are fetched and the method returns data with an empty order
            // list.
            if (objects != null) olist = new ObjectBaseList(objects.Where(o => o != null));
            if (olist == null)
            {
                if (active) olist = GetActiveZakazs();
                else olist = GetZakazs(from, to);
            }
            List<PZakaz> zakazs = new List<PZakaz>();
            foreach (Row row in olist)
            {
                // For active loads, from moves back to the earliest ZakazStarted value earlier
                // than it, ignoring MinValue. If an order started before the requested start, its
                // start becomes the new from.
                if (active && row["ZakazStarted"] != null)
                {
                    DateTime started = (DateTime)row["ZakazStarted"];
                    if (started != IxsafenDateTime.MinValue && started < from) from = started;
                }
            }
            //Загружаем заказы:
            Dictionary<Guid, PRabMesto> rabMests = new Dictionary<Guid, PRabMesto>();
            //справочники до рабочих мест
            q = Query.Create("SELECT * FROM CharacteristicType");
            var indicators = q.LoadRows();
            AddToCache(x, indicators);
            q = Query.Create("SELECT * FROM Podrazd");
            var podr = q.LoadRows();
            AddToCache(x, podr);
            q = Query.Create("SELECT * FROM MaterialGroup");
            var mgr = q.LoadRows();
            AddToCache(x, mgr);
            q = Query.Create("SELECT * FROM Uchastok");
            var uch = q.LoadRows();
            AddToCache(x, uch);
            // Also caches the Characteristic row of each Uchastok, skipping those where it is
            // null.
            foreach (ObjectBase sr in uch)
            {
                Row r = (sr as Uchastok).Characteristic;
                if (r != null) AddToCache(x, new ObjectBaseList(r));
            }
            q = Query.Create("SELECT * FROM RabMestoGroup");
            var rmg = q.LoadRows();
            AddToCache(x, rmg);

            q = Query.Create("SELECT * FROM Sklad");
            var skl = q.LoadRows();
            AddToCache(x, skl);

            q = Query.Create("SELECT * FROM RabMesto");
            var rmestos = q.LoadRows();
            AddToCache(x, rmestos);
            q = Query.Create("SELECT * FROM RabStation");
            var rstation = q.LoadRows();
            AddToCache(x, rstation);
            q = Query.Create("SELECT * FROM Worker");
            var worker = q.LoadRows();
            AddToCache(x, worker);
            q = Query.Create("SELECT * FROM Profession");
            var prof = q.LoadRows();
            AddToCache(x, prof);
            q = Query.Create("SELECT * FROM Brigada");
            var bris = q.LoadRows();
            AddToCache(x, bris);
            q = Query.Create("SELECT * FROM Master");
            var masters = q.LoadRows();
            AddToCache(x, masters);
            sd.PIzdelia.Clear();
            sd.PSbors.Clear();
            
            if (task != null) task.ReportProgress(10, "Загрузка раб. мест");
            //Загружаем заказы
            if (olist.Count > 0)
            {
                //1. Загрузка простоев
                LoadProstoi(from, to, x);
                //2. Типы операций
                q = Query.Create("SELECT * FROM OperType");
                var opertypes = q.LoadRows();
                AddToCache(x, opertypes);

                q = Query.Create("SELECT * FROM OperType.Сharacteristic");
                q.LoadParents = false;
                var opercarts = q.LoadLinks();
                AddToCache(x, opercarts);

                q = Query.Create("SELECT * FROM Sbor");
                var sbs = q.LoadRows();
                AddToCache(x, sbs);
                // The empty dictionary is assigned now and filled only after all orders are
                // loaded, so sd.RabMesta stays empty during the part loop.
                sd.RabMesta = rabMests;
                if (task != null) task.ReportProgress(20, "Загрузка заказов");
                // Orders are handled in the parts returned by PartsBy(50). Each part's Ids go as
                // one array argument into the IN ? placeholder.
                var list = olist.PartsBy(50);
                //олист = заказ и сз
                foreach (var part in list)
                {
                    //Загружаем все подзаказы (включая заказы), которые относится к данному заказу
                    object[] os = new object[] { new object() };
                    // where1 matches sub-order links whose parent is in the part, and where2
                    // matches by the parent's parent. LoadZakazData binds both to the same os
                    // array.
                    string where1 = "", where2 = "";
                    var ids = new List<int>();
                    for (var i = 0; i < part.Count; i++)
                    {
                        ids.Add(part[i].Id);
                    }
                    os[0] = ids.ToArray();
                    where1 = "Objects.ParentObjId IN ?";
                    where2 = "Parent.ParentObjId IN ?";
                    Query SQzakz = Query.Create("SELECT * FROM Zakaz.SubZakaz WHERE " + where1, default(ObjectType), os);
                    SQzakz.LoadParents = zakazIndex;
                    var zakzList = SQzakz.LoadLinks(IxsafenDateTime.MaxTime);
                    AddToCache(x, zakzList);
                    if (task != null) task.ReportProgress(25, "Загрузка данных заказов");
                    // The option is read again for each part, so a change during loading affects
                    // the parts still to come.
                    bool paral = ProizvodstvoPlugin.Instance.Options.ParallelZakazLoad;

                    LoadZakazData(where1, where2, os, x, paral);

                    // For active loads, from is reset to MinDataBaseValue before operation times
                    // are loaded, so times for every part have no lower bound. GetStartEnd sets
                    // from again later.
                    if (active) from = IxsafenDateTime.MinDataBaseValue;
                    zakzList = LoadOperTimes(new ObjectBaseList(part), from, to, shedule);
                    AddToCache(x, zakzList);
                    if (task != null) task.ReportProgress(60, "Загрузка данных заказов");
                }
                // The root Schedule row is flagged DontSave and loaded as a content row. It is
                // passed as the parent to every order loaded below, and its ChildContentRows later
                // become the PZakaz list.
                Row Project = PartNamespace2.Chapters.Schedule.CreateObject() as Row;
                Project.SetFlag(ObjectFlags.DontSave);
                sd.DBCache.ContentObjectRow = ProizvodstvoHandler.Instance.LoadObject(null, Project, x, IxsafenDateTime.MaxTime, true, false);
                sd.DBCache.ContentObjectRow.Applicabilitychapters.Add(Part.GetChapter("Izdelie"));
                sd.DBCache.ContentObjectRow.Applicabilitychapters.Add(Part.GetChapter("RabMestoNorma"));
                foreach (Row row in olist)
                {
                    // Related rows of each order are added to the cache through dynamic member
                    // access, resolved at run time. ZakazCreator is cast to a list, while the
                    // others are added one object at a time. Each row is then marked Processed.
                    dynamic zakazRow = row;
                    if (zakazRow.ZakazPocup != null)
                    {
                        x.AddObject(zakazRow.ZakazPocup);
                    }
                    if (zakazRow.Project != null)
                    {
                        x.AddObject(zakazRow.Project);
                    }
                    if (zakazRow.Customer1 != null)
                    {
                        x.AddObject(zakazRow.Customer1);
                    }
                    if (zakazRow.Technologist != null)
                    {
                        x.AddObject(zakazRow.Technologist);
                    }
                    if (zakazRow.Constructor != null)
                    {
                        x.AddObject(zakazRow.Constructor);
                    }
                    if (zakazRow.Manager1 != null)
                    {
                        x.AddObject(zakazRow.Manager1);
                    }
                    if (zakazRow.Izdelie != null)
                    {
                        x.AddObject(zakazRow.Izdelie);
                    }
                    if (zakazRow.ZakazCreator != null)
                    {
                        AddToCache(x, (ObjectBaseList)zakazRow.ZakazCreator);
                    }
                    row.SetFlag(ObjectFlagsTemp.Processed);
                }
                if (task != null) task.ReportProgress(85, "Пересчет заказов");
                //Пересчитываем все заказы
                foreach (Row ch in olist)
                {
                    // Izdelie rows are only logged. Every other row is loaded under the root with
                    // LockLoad on and LoadChilds off, then recalculated.
                    if (ch.Chapter.IChapter.Type == "Izdelie")
                    {
                        LogManager.Add("GetZakazs1 Id = " + ch.Id.ToString() + "   " + ch.Caption);
                    }
                    else
                    {
                        ContentObjectRow cr = ProizvodstvoHandler.Instance.LoadObject(sd.DBCache.ContentObjectRow, ch as Row, x, IxsafenDateTime.MaxTime, true, true);
                        cr.Applicabilitychapters.Add(Part.GetChapter("Izdelie"));
                        cr.Applicabilitychapters.Add(Part.GetChapter("RabMestoNorma"));
                        cr.LockLoad = true;
                        cr.LoadChilds = false;
                        ProizvodstvoHandler.Instance.Recalculate(cr);
                    }
                }
                if (task != null) task.ReportProgress(95, "Формирование заказов");

                if (active)
                {
                    // For active loads, from and to are replaced by the span that GetStartEnd
                    // finds over the loaded order rows, and that span ends up in sd.From and
                    // sd.To.
                    GetStartEnd(sd.DBCache.ContentObjectRow.ChildContentRows, ref from, ref to);
                }
                // Each work place has AutoLoad turned off, gets its links from the cache and is
                // registered in the cache's product and object maps. It is then wrapped in a
                // PRabMesto whose Update stays off until every order has been built.
                foreach (ObjectBase t in rmestos)
                {
                    t.AutoLoad = false;
                    (t as Row).OwnLinks = x.GetLinks(t.Id, t.Chapter.IChapter.ProductId);
                    x.Products[t.ProductId] = t;
                    x.Objects[t.ObjectId] = t;
                    var rabm = sd.WW.GetRabMesto(t as Row);
                    rabMests[t.ObjectId] = rabm;
                    rabm.Update = false;
                }

                // The shedule's Tag is used as PSchedule only when it is a PShedulle.
                if ((shedule != null) && (shedule.Tag is PShedulle)) sd.PSchedule = shedule.Tag as PShedulle;
                foreach (ContentObjectRow t in sd.DBCache.ContentObjectRow.ChildContentRows)
                {
                    // Only Zakaz child rows become PZakaz objects, and any other row under the
                    // root is only logged.
                    if (t.Chapter.IChapter.Type != "Zakaz")
                    {
                        LogManager.Add("GetZakazs1 Id = " + t.BaseRow.Id.ToString() + "   " + t.BaseRow.Caption);
                    }
                    else
                    {
                        PZakaz zakaz = sd.WW.GetZakaz(t);
                        // Operation times are loaded per order, and again for the whole data, only
                        // when no shedule row was given.
                        if (shedule == null) zakaz.LoadOperTimes();
                        zakazs.Add(zakaz);
                    }
                }
                // Resets the root row's changed state after loading and recalculation.
                SD.DBCache.ContentObjectRow.ResetChanged();
                if (shedule == null) sd.LoadOperTimes();
                sd.RabMesta = rabMests;
                // Updates are switched back on for every work place only after all orders exist,
                // so none is updated while half built.
                foreach (KeyValuePair<Guid, PRabMesto> rm in rabMests) rm.Value.Update = true;
            }
            // These assignments also run when there are no orders, giving an empty order list and
            // the clamped range.
            sd.Zakazs = zakazs;
            sd.Active = active;
            sd.From = from;
            sd.To = to;
            sd.SO = SO;
            if (task != null) task.ReportProgress(98, "Обновление списка материалов");
            // Materials are loaded with the SO's CheckMaterialsExist setting and are pulled from
            // ERP only when NeedUpdateMaterials is set.
            sd.LoadMaterials(SO.CheckMaterialsExist);
            if (NeedUpdateMaterials) sd.UpdateMaterialsFromERP();
            return sd;
        }
    }
}
