/*
 * Fills a DBCache with the data a scheduling run reads from the database: the Zakaz, Product,
 * Izdelie, IzdPartia, Oper, Perehod, Sbor, OperOptions and Сharacteristic tables and links, plus
 * RabMesto downtimes. Most loaders append a caller's condition to a fixed SELECT, bind the
 * caller's parameters to its ? marks and hand the resulting links or rows to AddToCache. The
 * downtime loader instead builds its own condition and stores each link with AddLink. When the
 * task field is set, most loaders report progress through it with fixed percentages between 23 and
 * 79. GetBreak is separate from loading and measures how much of a work period's break falls
 * inside a time span.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Calculation.Database;
using Calculation.Forms;
using Service;

namespace Proizvodstvo.Plugin.Client
{
    public partial class Sheduler
    {
        PRabMesto firstRabMesto;
        private const string NotFoundOpers = "Изделия";
        private const string NotResources = "Ресурсы";
        private const string NotTime = "График работы";     
        Shedule.ShedulerStrategy strategy;
        
        /// <summary>
        /// Every progress report in the loaders checks this for null first, so they can run without
        /// a task and simply report nothing.
        /// </summary>
        internal Calculation.Forms.Task task;
        internal ShedulerData SD;

        /// <summary>
        /// Unlike the other loaders, this one takes no condition from the caller and reports no
        /// progress.
        /// </summary>
        protected void LoadProstoi(DateTime from, DateTime to, DBCache DBCache)
        {
            // Loads downtimes of work stations for the window. A row is taken when it ends at or
            // after from and starts no later than to. The chapter
            // id of the work stations is passed as the first parameter, and the order of the
            // values must match the order of the ? marks.
            Query q = Query.Create("SELECT * FROM RabMesto.OperTime WHERE Parent.ChapterId = ? AND Objects.TimeEnd >= ? AND Objects.TimeStart <= ?",
                ObjectType.None, GuidHelper.RabMesto, from, to);
            LinkList links = q.LoadLinks(IxsafenDateTime.MaxTime);
            foreach (Link link in links)
            {
                // Each downtime link is stored under its own row id and its parent's chapter id
                // rather than passed to AddToCache.
                DBCache.AddLink(link.RowId, link.ParentChapterId, link);
            }
        }
        /// <summary>
        /// All three queries reuse the same whereStr and parameters, so the caller's condition and
        /// its ? values must be valid for ZakazOptions, ZakazCreatorOptions and ZakazNumber alike.
        /// Progress is reported as 23, 23 and then 25.
        /// </summary>
        protected void LoadZakazOptions(string whereStr, object[] parameters, DBCache DBCache)
        {
            bool loadParents = false;
            Query q = Query.Create("SELECT * FROM Zakaz.ZakazOptions WHERE " + whereStr,
                ObjectType.None, parameters);
            q.LoadParents = loadParents;
            LinkList links = q.LoadLinks(IxsafenDateTime.MaxTime);
            AddToCache(DBCache, links);
            if (task != null) task.ReportProgress(23, "Загрузка данных заказов");

            q = Query.Create("SELECT * FROM Zakaz.ZakazCreatorOptions WHERE " + whereStr,
                ObjectType.None, parameters);
            q.LoadParents = loadParents;
            links = q.LoadLinks(IxsafenDateTime.MaxTime);
            // Each ZakazCreatorOptions link is read as a dynamic object, and the rows it holds in
            // Zakaz and Izdelie are cached before the links themselves. The as cast yields null
            // when a value is not a Row, and a missing member fails only at run time.
            foreach (dynamic li in links.ToObjectsList())
            {
                AddToCache(DBCache, li.Zakaz as Row);
                AddToCache(DBCache, li.Izdelie as Row);
            }              
            AddToCache(DBCache, links);
            if (task != null) task.ReportProgress(23, "Загрузка данных заказов");

            q = Query.Create("SELECT * FROM Zakaz.ZakazNumber WHERE " + whereStr,
                ObjectType.None, parameters);
            q.LoadParents = loadParents;
            links = q.LoadLinks(IxsafenDateTime.MaxTime);
            AddToCache(DBCache, links);
            if (task != null) task.ReportProgress(25, "Загрузка данных заказов");
        }
        /// <summary>
        /// Loads plain rows through the shared connector rather than links, and reports no
        /// progress.
        /// </summary>
        protected void LoadСharacteristic(string whereStr, object[] parameters, DBCache DBCache)
        {
            bool loadParents = false;
            Query q = Query.Create("SELECT * FROM Сharacteristic WHERE " + whereStr, ObjectType.None, parameters);
            ObjectBaseList objects = DatabaseHelper.Connector.LoadRows(q);
            AddToCache(DBCache, objects);
        }
        /// <summary>
        /// Same pattern as LoadСharacteristic: OperOptions rows are loaded through the connector
        /// and cached without a progress report.
        /// </summary>
        protected void LoadOperOptions(string whereStr, object[] parameters, DBCache DBCache)
        {
            bool loadParents = false;
            Query q = Query.Create("SELECT * FROM OperOptions WHERE " + whereStr, ObjectType.None, parameters);
            ObjectBaseList objects = DatabaseHelper.Connector.LoadRows(q);
            AddToCache(DBCache, objects);            
        }
        protected void LoadProducts(string whereStr, object[] parameters, DBCache DBCache)
        {
            bool loadParents = false;
            Query q = Query.Create("SELECT * FROM Zakaz.Product WHERE " + whereStr,
                ObjectType.None, parameters);
            q.LoadParents = loadParents;
            LinkList links = q.LoadLinks(IxsafenDateTime.MaxTime);
            AddToCache(DBCache, links);
            if (task != null) task.ReportProgress(28, "Загрузка данных заказов");            
        }
        /// <summary>
        /// The only product loader with no progress report; it queries SubZakaz.Product with the
        /// caller's condition.
        /// </summary>
        protected void LoadSubZakazProducts(string whereStr, object[] parameters, DBCache DBCache)
        {
            bool loadParents = false;
            Query q = Query.Create("SELECT * FROM SubZakaz.Product WHERE " + whereStr,
                ObjectType.None, parameters);
            q.LoadParents = loadParents;
            LinkList links = q.LoadLinks(IxsafenDateTime.MaxTime);
            AddToCache(DBCache, links);            
        }
        protected void LoadProductIzdelie(string whereStr, object[] parameters, DBCache DBCache)
        {
            bool loadParents = false;
            Query q = Query.Create("SELECT * FROM Product.Izdelie WHERE " + whereStr,
                ObjectType.None, parameters);
            q.LoadParents = loadParents; 
            LinkList links = q.LoadLinks(IxsafenDateTime.MaxTime);
            AddToCache(DBCache, links);
            if (task != null) task.ReportProgress(35, "Загрузка данных заказов");
        }
        /// <summary>
        /// Caches the Izdelie rows first and then the Izdelie.Izdelie links, both selected with the
        /// same condition, so it must be valid for both.
        /// </summary>
        protected void LoadIzdelieIzdelie(string whereStr, object[] parameters, DBCache DBCache)
        {
            Query q = Query.Create("SELECT * FROM Izdelie WHERE " + whereStr,
                ObjectType.None, parameters);
            ObjectBaseList links2 = DatabaseHelper.Connector.LoadRows(q);
            AddToCache(DBCache, links2);

            bool loadParents = false;
            q = Query.Create("SELECT * FROM Izdelie.Izdelie WHERE " + whereStr ,
                ObjectType.None, parameters);
            q.LoadParents = loadParents; 
            LinkList links = q.LoadLinks(IxsafenDateTime.MaxTime);
            AddToCache(DBCache, links);
            if (task != null) task.ReportProgress(40, "Загрузка данных заказов");
        }
        protected void LoadIzdelieOper(string whereStr, object[] parameters, DBCache DBCache)
        {
            bool loadParents = false;
            Query q = Query.Create("SELECT * FROM Izdelie.Oper WHERE " + whereStr,
                ObjectType.None, parameters);
            q.LoadParents = loadParents;
            LinkList links = q.LoadLinks(IxsafenDateTime.MaxTime);
            AddToCache(DBCache, links);
            if (task != null) task.ReportProgress(45, "Загрузка данных заказов");
        }
        protected void LoadIzdelieTechProcess(string whereStr, object[] parameters, DBCache DBCache)
        {
            bool loadParents = false;
            Query q = Query.Create("SELECT * FROM Izdelie.TechProcess WHERE " + whereStr,
                ObjectType.None, parameters);
            q.LoadParents = loadParents;
            LinkList links = q.LoadLinks(IxsafenDateTime.MaxTime);
            AddToCache(DBCache, links);
            if (task != null) task.ReportProgress(45, "Загрузка данных заказов");            
        }
        protected void LoadIzdelieSpecification(string whereStr, object[] parameters, DBCache DBCache)
        {
            bool loadParents = false;
            Query q = Query.Create("SELECT * FROM Izdelie.Specification WHERE " + whereStr,
                ObjectType.None, parameters);
            q.LoadParents = loadParents;
            LinkList links = q.LoadLinks(IxsafenDateTime.MaxTime);
            AddToCache(DBCache, links);
            if (task != null) task.ReportProgress(45, "Загрузка данных заказов");
        }
        /// <summary>
        /// Loads IzdelieNumber as rows through the query itself, then the Izdelie.IzdelieNumber
        /// links, with one condition shared by both.
        /// </summary>
        protected void LoadIzdelieIzdelieNumber(string whereStr, object[] parameters, DBCache DBCache)
        {
            bool loadParents = false;
            Query q = Query.Create("SELECT * FROM IzdelieNumber WHERE " + whereStr,
                ObjectType.None, parameters);
            var links2 = q.LoadRows();
            AddToCache(DBCache, links2);

            q = Query.Create("SELECT * FROM Izdelie.IzdelieNumber WHERE " + whereStr,
                ObjectType.None, parameters);
            q.LoadParents = loadParents;
            LinkList links = q.LoadLinks(IxsafenDateTime.MaxTime);
            AddToCache(DBCache, links);
            if (task != null) task.ReportProgress(45, "Загрузка данных заказов");
        }
        protected void LoadIzdelieIzdPartia(string whereStr, object[] parameters, DBCache DBCache)
        {
            bool loadParents = false;
            Query q = Query.Create("SELECT * FROM Izdelie.IzdPartia WHERE " + whereStr,
                ObjectType.None, parameters);
            q.LoadParents = loadParents;
            LinkList links = q.LoadLinks(IxsafenDateTime.MaxTime);
            AddToCache(DBCache, links);
            if (task != null) task.ReportProgress(50, "Загрузка данных заказов");
        }
        /// <summary>
        /// The two time readings around the query are not used further; the result is cached and
        /// progress reported at 55.
        /// </summary>
        protected void LoadIzdPartiaOper(string whereStr, object[] parameters, DBCache DBCache)
        {
            bool loadParents = false;            
            DateTime dt = DateTime.Now;
            Query q = Query.Create("SELECT * FROM IzdPartia.Oper WHERE " + whereStr,
                ObjectType.None, parameters);
            q.LoadParents = loadParents;
            LinkList links = q.LoadLinks(IxsafenDateTime.MaxTime);
            DateTime dt2 = DateTime.Now;
            TimeSpan ts = dt2 - dt;
            AddToCache(DBCache, links);
            if (task != null) task.ReportProgress(55, "Загрузка данных заказов");
        }
        /// <summary>
        /// This loader and the two after it take a condition on the parent side, named
        /// whereStrParent, and load links through the shared connector instead of the query,
        /// without setting LoadParents.
        /// </summary>
        protected void LoadOperTool(string whereStrParent, object[] parameters, DBCache DBCache)
        {
            bool loadParents = false;
            Query q = Query.Create("SELECT * FROM Oper.Tool WHERE " + whereStrParent,
                ObjectType.None, parameters);
            LinkList links = DatabaseHelper.Connector.LoadLinks(q, IxsafenDateTime.MaxTime);
            AddToCache(DBCache, links);
            if (task != null) task.ReportProgress(60, "Загрузка данных заказов");
        }
        protected void LoadOperPerehod(string whereStrParent, object[] parameters, DBCache DBCache)
        {
            bool loadParents = false;
            Query q = Query.Create("SELECT * FROM Oper.Perehod WHERE " + whereStrParent,
                ObjectType.None, parameters);
            LinkList links = DatabaseHelper.Connector.LoadLinks(q, IxsafenDateTime.MaxTime);
            AddToCache(DBCache, links);
            if (task != null) task.ReportProgress(62, "Загрузка данных заказов");
        }
        protected void LoadPerehodOperTime(string whereStrParent, object[] parameters, DBCache DBCache)
        {
            bool loadParents = false;
            Query q = Query.Create("SELECT * FROM Perehod.OperTime WHERE " + whereStrParent,
                ObjectType.None, parameters);
            LinkList links = DatabaseHelper.Connector.LoadLinks(q, IxsafenDateTime.MaxTime);
            AddToCache(DBCache, links);
            if (task != null) task.ReportProgress(63, "Загрузка данных заказов");
        }
        /// <summary>
        /// Loads two link kinds with one condition: Izdelie.AllPocup, reported at 65, and
        /// Izdelie.Waste, reported at 66.
        /// </summary>
        protected void LoadIzdelieAllPocup(string whereStrParent, object[] parameters, DBCache DBCache)
        {
            bool loadParents = false;
            Query q = Query.Create("SELECT * FROM Izdelie.AllPocup WHERE " + whereStrParent,
                ObjectType.None, parameters);
            LinkList links = q.LoadLinks(IxsafenDateTime.MaxTime);
            AddToCache(DBCache, links);
            if (task != null) task.ReportProgress(65, "Загрузка данных заказов");

            q = Query.Create("SELECT * FROM Izdelie.Waste WHERE " + whereStrParent,
                ObjectType.None, parameters);
            links = q.LoadLinks(IxsafenDateTime.MaxTime);
            AddToCache(DBCache, links);
            if (task != null) task.ReportProgress(66, "Загрузка данных заказов");
        }
        /// <summary>
        /// Loads IzdPartia.AllPocup and IzdPartia.Izdelie with one condition, and reports 70 after
        /// each.
        /// </summary>
        protected void LoadIzdPartiaAllPocup(string whereStrParent, object[] parameters, DBCache DBCache)
        {
            bool loadParents = false;
            Query q = Query.Create("SELECT * FROM IzdPartia.AllPocup WHERE " + whereStrParent,
                ObjectType.None, parameters);
            LinkList links = q.LoadLinks(IxsafenDateTime.MaxTime);
            AddToCache(DBCache, links);
            if (task != null) task.ReportProgress(70, "Загрузка данных заказов");

            q = Query.Create("SELECT * FROM IzdPartia.Izdelie WHERE " + whereStrParent,
                ObjectType.None, parameters);
            links = q.LoadLinks(IxsafenDateTime.MaxTime);
            AddToCache(DBCache, links);
            if (task != null) task.ReportProgress(70, "Загрузка данных заказов");
        }
        protected void LoadOperRabMestoNorma(string whereStr, object[] parameters, DBCache DBCache)
        {
            bool loadParents = false;
            Query q = Query.Create("SELECT * FROM Oper.RabMestoNorma WHERE " + whereStr,
                ObjectType.None, parameters);
            q.LoadParents = loadParents;
            LinkList links = q.LoadLinks(IxsafenDateTime.MaxTime);
            AddToCache(DBCache, links);
            if (task != null) task.ReportProgress(75, "Загрузка данных заказов");
        }
        /// <summary>
        /// Sbor.Oper and Sbor.OperTime both report 79, the highest figure the loaders reach.
        /// </summary>
        protected void LoadSborOper(string whereStr, object[] parameters, DBCache DBCache)
        {
            bool loadParents = false;
            Query q = Query.Create("SELECT * FROM Sbor.Oper WHERE " + whereStr,
                ObjectType.None, parameters);
            q.LoadParents = loadParents;
            LinkList links = q.LoadLinks(IxsafenDateTime.MaxTime);
            AddToCache(DBCache, links);
            if (task != null) task.ReportProgress(79, "Загрузка данных заказов");
        }
        protected void LoadSborOperTime(string whereStr, object[] parameters, DBCache DBCache)
        {
            bool loadParents = false;
            Query q = Query.Create("SELECT * FROM Sbor.OperTime WHERE " + whereStr,
                ObjectType.None, parameters);
            q.LoadParents = loadParents;
            LinkList links = q.LoadLinks(IxsafenDateTime.MaxTime);
            AddToCache(DBCache, links);
            if (task != null) task.ReportProgress(79, "Загрузка данных заказов");
        }  
      
        public void Step0(Task task, ShedulerData sd, int level, List<PIzdPartia> izdelia)
        {
        }   

        /// <summary>
        /// Returns how much of the work period's break lies within start..end. The break is
        /// compared with times of day only, so the dates of start and end matter only where the
        /// span length is used as a limit. Example for the first branch: a break from 12:00 to
        /// 13:00 and a span from 11:00 to 14:00 give the full break length.
        /// </summary>
        TimeSpan GetBreak(WorkPeriod wp, DateTime start, DateTime end)
        {
            // Stays zero when the span and the break do not meet, e.g. a span from 08:00 to 10:00
            // against a break from 12:00 to 13:00.
            TimeSpan ts = TimeSpan.Zero;
            if (wp.BreakStart >= start.TimeOfDay && wp.BreakEnd <= end.TimeOfDay)
            {
                ts = wp.BreakLength;
            }
            // The span begins inside the break, so only the tail of the break counts. Example: a
            // break from 12:00 to 13:00 and a span starting at 12:30 give 13:00 − 12:30 = 30 min.
            // When the span also ends inside the break, only the span itself counts.
            else if (wp.BreakStart <= start.TimeOfDay && wp.BreakEnd >= start.TimeOfDay)
            {
                ts = wp.BreakEnd - start.TimeOfDay;
                // Uses the full date-time difference, so a short span inside the break returns its
                // own length. Example: 12:30 to 12:45 gives 15 min rather than 30.
                if (end - start < ts)
                    ts = end - start;
            }
            // The span ends inside the break, so only the head of the break counts. Example: a
            // break from 12:00 to 13:00 and a span ending at 12:20 give 12:20 − 12:00 = 20 min.
            // This check applies only when the earlier ones do not. A span from 12:10 to 12:40
            // therefore returns 30 min.
            else if (wp.BreakStart <= end.TimeOfDay && wp.BreakEnd >= end.TimeOfDay)
            {
                ts = end.TimeOfDay - wp.BreakStart;
            }
            return ts;
        }
     
    }    
}
