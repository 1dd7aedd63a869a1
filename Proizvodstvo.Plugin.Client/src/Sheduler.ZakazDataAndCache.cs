/*
 * Loads every kind of data the production schedule needs for a set of orders into a shared
 * DBCache, runs the loaders either in concurrent groups or one after another, and then logs and
 * prints how long the loading took. The AddToCache overloads put loaded objects and links into the
 * cache. Except for rows of the "AllPocup" chapter type, they also set the DURATION and STARTEND
 * temporary flags on each object. GetStartEnd passes each order row to a per-row overload that
 * updates a from/to pair by reference.
 */
using System;
using Calculation;
using Calculation.Database;
using Calculation.Service;
using System.Collections.Generic;
using NumberRowObj = Calculation.Database.ContentObjectRow;

using Proizvodstvo.Plugin.Server;
using System.Linq;
using System.Threading.Tasks;

namespace Proizvodstvo.Plugin.Client
{
    /// <summary>
    /// Логика раскраски по норме, формирование сборки нерабочих смен и расчет базового графика производства
    /// </summary>
    public partial class Sheduler
    {
        #region Загрузка объектов для формирования графика
        /// <summary>
        /// whereStr filters most loaders, while whereStrParent is passed only to the tool,
        /// transition, transition-time and the two AllPocup loaders. Every loader gets the same
        /// parameters array and writes into the same DBCache.
        /// </summary>
        private void LoadZakazData(string whereStr, string whereStrParent, object[] parameters, DBCache DBCache, bool paralel)
        {
            var now = DateTime.Now;
            // Parallel.Invoke returns only after all groups have finished, and it wraps any
            // exception from a group in an AggregateException. Inside each lambda the calls still
            // run in the order written, so loads that are grouped together keep their order. The
            // separate groups have no fixed order among themselves.
            if (paralel)
            {
                Parallel.Invoke(new Action[] {
                    () => { 
                        this.LoadZakazOptions(whereStr, parameters, DBCache); 
                        this.LoadСharacteristic(whereStr, parameters, DBCache); 
                        this.LoadOperOptions(whereStr, parameters, DBCache); 
                        this.LoadProducts(whereStr, parameters, DBCache); 
                        this.LoadSubZakazProducts(whereStr, parameters, DBCache);
                        this.LoadProductIzdelie(whereStr, parameters, DBCache);
                    },
                    () => { this.LoadIzdelieIzdelie(whereStr, parameters, DBCache);},
                    () => { this.LoadIzdelieOper(whereStr, parameters, DBCache);},
                    () => { 
                        this.LoadIzdelieTechProcess(whereStr, parameters, DBCache); 
                        this.LoadIzdelieSpecification(whereStr, parameters, DBCache); 
                        this.LoadIzdelieIzdelieNumber(whereStr, parameters, DBCache); 
                        this.LoadIzdelieIzdPartia(whereStr, parameters, DBCache);
                    },
                    () => {
                        this.LoadIzdPartiaOper(whereStr, parameters, DBCache);
                        this.LoadOperTool(whereStrParent, parameters, DBCache);
                        this.LoadOperPerehod(whereStrParent, parameters, DBCache);
                        this.LoadPerehodOperTime(whereStrParent, parameters, DBCache);
                    },
                    () => { this.LoadIzdelieAllPocup(whereStrParent, parameters, DBCache); },
                    () => { this.LoadIzdPartiaAllPocup(whereStrParent, parameters, DBCache); },
                    () => { 
                        this.LoadOperRabMestoNorma(whereStr, parameters, DBCache);
                        this.LoadSborOper(whereStr, parameters, DBCache);
                        this.LoadSborOperTime(whereStr, parameters, DBCache);
                    },
                });
                
            }
            else
            {
                // The sequential branch makes the same calls with the same arguments, in the order
                // the parallel groups list them.
                this.LoadZakazOptions(whereStr, parameters, DBCache); 
                this.LoadСharacteristic(whereStr, parameters, DBCache); 
                this.LoadOperOptions(whereStr, parameters, DBCache); 
                this.LoadProducts(whereStr, parameters, DBCache); 
                this.LoadSubZakazProducts(whereStr, parameters, DBCache);
                this.LoadProductIzdelie(whereStr, parameters, DBCache);
                this.LoadIzdelieIzdelie(whereStr, parameters, DBCache);
                this.LoadIzdelieOper(whereStr, parameters, DBCache);
                this.LoadIzdelieTechProcess(whereStr, parameters, DBCache); 
                this.LoadIzdelieSpecification(whereStr, parameters, DBCache); 
                this.LoadIzdelieIzdelieNumber(whereStr, parameters, DBCache); 
                this.LoadIzdelieIzdPartia(whereStr, parameters, DBCache);
                this.LoadIzdPartiaOper(whereStr, parameters, DBCache);
                this.LoadOperTool(whereStrParent, parameters, DBCache);
                this.LoadOperPerehod(whereStrParent, parameters, DBCache);
                this.LoadPerehodOperTime(whereStrParent, parameters, DBCache);
                this.LoadIzdelieAllPocup(whereStrParent, parameters, DBCache); 
                this.LoadIzdPartiaAllPocup(whereStrParent, parameters, DBCache); 
                this.LoadOperRabMestoNorma(whereStr, parameters, DBCache);
                this.LoadSborOper(whereStr, parameters, DBCache);
                this.LoadSborOperTime(whereStr, parameters, DBCache);
            }
            // The elapsed time covers only the loaders above. It is written to the log and also
            // printed with the paralel flag, so that parallel and sequential runs can be compared.
            var time01 = DateTime.Now - now;
            LogManager.Add(time01.ToString(), false);
            API.PrintOutput(time01.ToString() + " " + paralel.ToString());
        }
        #endregion

        #region Рассчет графика
        private void RecalculateZakaz(DBObject dbObj)
        {
        }
        #endregion

        #region ДопФункции
        /// <summary>
        /// A null object is ignored, and no flags are set here, unlike the list and link overloads.
        /// </summary>
        private static void AddToCache(DBCache cache, ObjectBase obj)
        {
            if (obj != null)
                cache.AddObject(obj);
        }

        /// <summary>
        /// Elements of the list are not checked for null before AddObject and SetFlag are called on
        /// them.
        /// </summary>
        private void AddToCache(DBCache cache, ObjectBaseList objs)
        {
            foreach (ObjectBase obj in objs)
            {
                cache.AddObject(obj);
                // Вычисление норма неактуально для загружаемых объектов
                // вычисляется при каждом изменении операции
                Row row = obj as Row;
                // Objects that are not Row instances also get both flags. Only Row objects whose
                // chapter element type is "AllPocup" are left unflagged.
                if (row == null || row.ChapterElement.Type != "AllPocup")
                {
                    obj.SetFlag(ObjectFlagsTemp.DURATION);
                    obj.SetFlag(ObjectFlagsTemp.STARTEND);
                }
            }
        }
        /// <summary>
        /// AutoLoad is switched off for each link while its ChildRow is read and cached. The saved
        /// value is put back at the end of each iteration, so a link leaves this method with the
        /// AutoLoad value it came in with.
        /// </summary>
        private void AddToCache(DBCache cache, LinkList links)
        {
            foreach (Link l in links)
            {
                bool autoLoad = l.AutoLoad;
                l.AutoLoad = false;

                // Кэширование ссылки
                ObjectBase obj = l.ChildRow;
                // With a null cache, nothing is cached or flagged. ChildRow is still read, with
                // AutoLoad off.
                if (cache != null)
                {
                    // The link is stored by its row id and parent chapter id before its child
                    // object is added.
                    cache.AddLink(l.RowId, l.ParentChapterId, l);

                    if (obj != null)
                    {
                        cache.AddObject(obj);
                        // Вычисление норма неактуально для загружаемых объектов
                        // вычисляется при каждом изменении операции
                        Row row = obj as Row;
                        if (row == null || row.ChapterElement.Type != "AllPocup")
                        {
                            obj.SetFlag(ObjectFlagsTemp.DURATION);
                            obj.SetFlag(ObjectFlagsTemp.STARTEND);
                        }
                    }
                }

                l.AutoLoad = autoLoad;
            }
        }
         
        /// <summary>
        /// Every element of zakazs must be a Row, because the foreach casts each ContentObjectRow
        /// to Row. With an empty list, from and to are returned unchanged.
        /// </summary>
        private  void GetStartEnd(List<ContentObjectRow> zakazs,  ref DateTime from,  ref DateTime to)
        {
            foreach (Row obj in zakazs)
            {
                GetStartEnd(obj, ref from, ref to);
            }
        }
        #endregion
    }
}
