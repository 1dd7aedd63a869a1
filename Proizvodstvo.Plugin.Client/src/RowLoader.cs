/*
 * Builds a DBCache for a ContentObjectRow by running a fixed series of database queries and
 * storing every returned object and link in it, then hands the finished cache to the row.
 * LoadRowOld runs all of its queries one after another on the calling thread. LoadRow1 puts the
 * new cache and the base row into instance fields and lets Load1 to Load4 fill that shared cache
 * at the same time through Parallel.Invoke. Both return early when the row already holds a
 * non-empty cache. Every result passes through one of the AddToCache overloads, which index
 * objects by ProductId and ObjectId, register links, and set the Loaded and ChildsLoaded flags on
 * most objects.
 */
using System;
using Calculation.Database;
using Service;

namespace Proizvodstvo.Plugin.Client
{
    /// <summary>
    /// Instance state is used only by LoadRow1 and the Load methods; LoadRowOld works with locals
    /// and its row argument alone.
    /// </summary>
    internal class RowLoader
    {
        /// <summary>
        /// Fills a brand-new DBCache from the row's base row and a long list of reference and child
        /// queries, then assigns it to row.DBCache as the last step.
        /// </summary>
        public void LoadRowOld(ContentObjectRow row)
        {
            // LockLoad is set before the cache check, so it is true after every call, including
            // calls that return early.
            row.LockLoad = true;

            // The chapters are added on the first call only, even when the cache check below
            // returns at once.
            if (!row.Applicabilitychapters.Contains(Part.GetChapter("Izdelie")))
                row.Applicabilitychapters.Add(Part.GetChapter("Izdelie"));
            // Each chapter is added only when Contains finds it absent, so repeated calls never
            // add the same chapter twice; this runs whether or not the cache check below returns.
            if (!row.Applicabilitychapters.Contains(Part.GetChapter("RabMestoNorma")))
                row.Applicabilitychapters.Add(Part.GetChapter("RabMestoNorma"));

            // A cache that exists but holds no objects counts as not loaded: the method goes on
            // and replaces it with the fresh DBCache built below.
            if (row.DBCache != null && row.DBCache.Objects.Count != 0)
            {
                return;
            }

            // The new cache is filled completely before it is assigned to row.DBCache at the end,
            // so an exception in any query leaves the row's previous DBCache in place.
            DBCache cache = new DBCache(row.Id);
            Calculation.Database.Row obj = row.BaseRow;

            {
                // Access through dynamic resolves these property names at run time, so they are
                // not checked against the row's type when compiling.
                dynamic temp = obj;

                if (temp.Project != null)
                {
                    cache.AddObject(temp.Project);
                }

                if (temp.ZakazPocup != null)
                {
                    cache.AddObject(temp.ZakazPocup);
                }

                if (temp.Customer1 != null)
                {
                    cache.AddObject(temp.Customer1);
                }

                if (temp.Technologist != null)
                {
                    cache.AddObject(temp.Technologist);
                }

                if (temp.Constructor != null)
                {
                    cache.AddObject(temp.Constructor);
                }

                if (temp.Manager1 != null)
                {
                    cache.AddObject(temp.Manager1);
                }

                if (temp.Izdelie != null)
                {
                    cache.AddObject(temp.Izdelie);
                }

                // ZakazCreator is cast to ObjectBaseList and goes through the list overload,
                // unlike the single related objects above, which go straight to cache.AddObject.
                if (temp.ZakazCreator != null)
                {
                    ObjectBaseList zakazCreator = (ObjectBaseList)temp.ZakazCreator;
                    AddToCache(cache, zakazCreator);
                }
            }

            // From here the queries fall into two groups: whole tables loaded with no filter, and
            // child data filtered by the base row's Id passed as the ? parameter.
            Query query = Query.Create("SELECT * FROM OperType");
            ObjectBaseList list = query.LoadRows();
            AddToCache(cache, list);

            query = Query.Create("SELECT * FROM OperType.Сharacteristic");
            // LoadParents is switched off here and on most of the ParentObjId link queries below;
            // the Oper.Tool, AllPocup, Waste and IzdPartia.Izdelie queries leave it as
            // Query.Create set it.
            query.LoadParents = false;
            LinkList links = query.LoadLinks();
            AddToCache(cache, links);

            query = Query.Create("SELECT * FROM CharacteristicType");
            list = query.LoadRows();
            AddToCache(cache, list);

            // Characteristic and OperOptions rows are limited to those whose ParentObjId equals
            // the base row's Id.
            query = Query.Create("SELECT * FROM Сharacteristic WHERE ParentObjId = ?", obj.Id);
            list = query.LoadRows();
            AddToCache(cache, list);

            query = Query.Create("SELECT * FROM OperOptions WHERE ParentObjId = ?", obj.Id);
            list = query.LoadRows();
            AddToCache(cache, list);

            query = Query.Create("SELECT * FROM RabMesto");
            ObjectBaseList rabMesto = query.LoadRows();
            AddToCache(cache, rabMesto);

            // Each workbench gets an empty LinkList with itself as Parent; because the list has no
            // links, AddToCache takes its empty-list branch and registers an empty link set for
            // that workbench.
            foreach (ObjectBase workbench in rabMesto)
            {
                LinkList links2 = new LinkList();
                links2.Parent = workbench;
                AddToCache(cache, links2);
            }

            query = Query.Create("SELECT * FROM MaterialGroup");
            ObjectBaseList list4 = query.LoadRows();
            AddToCache(cache, list4);

            query = Query.Create("SELECT * FROM RabStation");
            ObjectBaseList list5 = query.LoadRows();
            AddToCache(cache, list5);

            query = Query.Create("SELECT * FROM Sklad");
            ObjectBaseList list6 = query.LoadRows();
            AddToCache(cache, list6);

            query = Query.Create("SELECT * FROM Worker");
            ObjectBaseList list7 = query.LoadRows();
            AddToCache(cache, list7);

            query = Query.Create("SELECT * FROM Profession");
            ObjectBaseList list8 = query.LoadRows();
            AddToCache(cache, list8);

            query = Query.Create("SELECT * FROM Brigada");
            ObjectBaseList list9 = query.LoadRows();
            AddToCache(cache, list9);

            query = Query.Create("SELECT * FROM Master");
            ObjectBaseList list10 = query.LoadRows();
            AddToCache(cache, list10);

            query = Query.Create("SELECT * FROM Podrazd");
            ObjectBaseList list11 = query.LoadRows();
            AddToCache(cache, list11);

            query = Query.Create("SELECT * FROM Uchastok");
            ObjectBaseList list12 = query.LoadRows();

            // The Characteristic row of each Uchastok is wrapped in an ObjectBaseList and cached
            // before the Uchastok rows themselves; a null Characteristic is skipped.
            foreach (ObjectBase item in list12)
            {
                Calculation.Database.Row row2 = ((item as ObjectTypes.Uchastok).Characteristic);

                if (row2 != null)
                    AddToCache(cache, new ObjectBaseList(row2));
            }

            AddToCache(cache, list12);

            query = Query.Create("SELECT * FROM RabMestoGroup");
            ObjectBaseList list13 = query.LoadRows();
            AddToCache(cache, list13);
            
            // These link queries go through DatabaseHelper.Connector.LoadLinks with
            // IxsafenDateTime.MaxTime instead of Query.LoadLinks, and all are filtered by the base
            // row's Id.
            Query query2 = Query.Create("SELECT * FROM Zakaz.SubZakaz WHERE Objects.ParentObjId = ?", obj.Id);
            query2.LoadParents = false;
            links = DatabaseHelper.Connector.LoadLinks(query2, IxsafenDateTime.MaxTime);
            AddToCache(cache, links);
            query2 = Query.Create("SELECT * FROM Zakaz.ZakazOptions WHERE Objects.ParentObjId = ?", obj.Id);
            query2.LoadParents = false;
            links = DatabaseHelper.Connector.LoadLinks(query2, IxsafenDateTime.MaxTime);
            AddToCache(cache, links);
            query2 = Query.Create("SELECT * FROM Zakaz.ZakazCreatorOptions WHERE Objects.ParentObjId = ?", obj.Id);
            query2.LoadParents = false;
            links = DatabaseHelper.Connector.LoadLinks(query2, IxsafenDateTime.MaxTime);

            // Each ZakazCreatorOptions object exposes Zakaz and Izdelie through dynamic; each is
            // cast to Row and sent to the single-object overload, which ignores nulls, so a
            // missing Zakaz or Izdelie is skipped.
            foreach (dynamic item in links.ToObjectsList())
            {
                AddToCache(cache, (ObjectBase)(item.Zakaz as Calculation.Database.Row));
                AddToCache(cache, (ObjectBase)(item.Izdelie as Calculation.Database.Row));
            }
            
            // The ZakazCreatorOptions links themselves are cached after their referenced Zakaz and
            // Izdelie rows.
            AddToCache(cache, links);
            query2 = Query.Create("SELECT * FROM SubZakaz.Product WHERE Objects.ParentObjId = ?", obj.Id);
            query2.LoadParents = false;
            links = DatabaseHelper.Connector.LoadLinks(query2, IxsafenDateTime.MaxTime);
            AddToCache(cache, links);
            query2 = Query.Create("SELECT * FROM Zakaz.Product WHERE Objects.ParentObjId = ?", obj.Id);
            query2.LoadParents = false;
            links = DatabaseHelper.Connector.LoadLinks(query2, IxsafenDateTime.MaxTime);
            AddToCache(cache, links);
            query2 = Query.Create("SELECT * FROM Zakaz.ZakazNumber WHERE Objects.ParentObjId = ?", obj.Id);
            query2.LoadParents = false;
            links = DatabaseHelper.Connector.LoadLinks(query2, IxsafenDateTime.MaxTime);
            AddToCache(cache, links);
            query2 = Query.Create("SELECT * FROM Product.Izdelie WHERE Objects.ParentObjId = ?", obj.Id);
            query2.LoadParents = false;
            links = DatabaseHelper.Connector.LoadLinks(query2, IxsafenDateTime.MaxTime);
            AddToCache(cache, links);
            // Izdelie and IzdelieNumber are loaded as rows with Connector.LoadRows rather than as
            // links, and LoadParents is not touched for them.
            query2 = Query.Create("SELECT * FROM Izdelie WHERE Objects.ParentObjId = ?", obj.Id);
            ObjectBaseList izdelie = DatabaseHelper.Connector.LoadRows(query2);
            AddToCache(cache, izdelie);
            query2 = Query.Create("SELECT * FROM Izdelie.Izdelie WHERE Objects.ParentObjId = ?", obj.Id);
            query2.LoadParents = false;
            links = DatabaseHelper.Connector.LoadLinks(query2, IxsafenDateTime.MaxTime);
            AddToCache(cache, links);
            query2 = Query.Create("SELECT * FROM Izdelie.TechProcess WHERE Objects.ParentObjId = ?", obj.Id);
            query2.LoadParents = false;
            links = DatabaseHelper.Connector.LoadLinks(query2, IxsafenDateTime.MaxTime);
            AddToCache(cache, links);
            query2 = Query.Create("SELECT * FROM Izdelie.Specification WHERE Objects.ParentObjId = ?", obj.Id);
            query2.LoadParents = false;
            links = DatabaseHelper.Connector.LoadLinks(query2, IxsafenDateTime.MaxTime);
            AddToCache(cache, links);
            query2 = Query.Create("SELECT * FROM IzdelieNumber WHERE Objects.ParentObjId = ?", obj.Id);
            ObjectBaseList list2 = DatabaseHelper.Connector.LoadRows(query2);
            AddToCache(cache, list2);
            query2 = Query.Create("SELECT * FROM Izdelie.IzdelieNumber WHERE Objects.ParentObjId = ?", obj.Id);
            query2.LoadParents = false;
            links = DatabaseHelper.Connector.LoadLinks(query2, IxsafenDateTime.MaxTime);
            AddToCache(cache, links);
            query2 = Query.Create("SELECT * FROM Izdelie.Oper WHERE Objects.ParentObjId = ?", obj.Id);
            query2.LoadParents = false;
            links = DatabaseHelper.Connector.LoadLinks(query2, IxsafenDateTime.MaxTime);
            AddToCache(cache, links);
            query2 = Query.Create("SELECT * FROM Izdelie.IzdPartia WHERE Objects.ParentObjId = ?", obj.Id);
            query2.LoadParents = false;
            links = DatabaseHelper.Connector.LoadLinks(query2, IxsafenDateTime.MaxTime);
            AddToCache(cache, links);
            query2 = Query.Create("SELECT * FROM IzdPartia.Oper WHERE Objects.ParentObjId = ?", obj.Id);
            query2.LoadParents = false;
            links = DatabaseHelper.Connector.LoadLinks(query2, IxsafenDateTime.MaxTime);
            AddToCache(cache, links);

            // links still holds the IzdPartia.Oper result; every child that is a Row gets an empty
            // LinkList registered as its link set, the same way the workbenches are handled above.
            foreach (Link item in links)
            {
                Calculation.Database.Row row2 = item.ChildRow as Calculation.Database.Row;

                if (row2 != null)
                {
                    LinkList l = new LinkList();
                    l.Parent = row2;
                    AddToCache(cache, l);
                }
            }

            query2 = Query.Create("SELECT * FROM Oper.OperTime WHERE Objects.ParentObjId = ?", obj.Id);
            query2.LoadParents = false;
            links = DatabaseHelper.Connector.LoadLinks(query2, IxsafenDateTime.MaxTime);
            AddToCache(cache, links);
            query2 = Query.Create("SELECT * FROM Oper.Perehod WHERE Objects.ParentObjId = ?", obj.Id);
            query2.LoadParents = false;
            links = DatabaseHelper.Connector.LoadLinks(query2, IxsafenDateTime.MaxTime);
            AddToCache(cache, links);
            query2 = Query.Create("SELECT * FROM Perehod.OperTime WHERE Objects.ParentObjId = ?", obj.Id);
            query2.LoadParents = false;
            links = DatabaseHelper.Connector.LoadLinks(query2, IxsafenDateTime.MaxTime);
            AddToCache(cache, links);
            // These queries filter on Parent.ParentObjId instead of Objects.ParentObjId.
            query2 = Query.Create("SELECT * FROM Oper.Tool WHERE Parent.ParentObjId = ?", obj.Id);
            links = DatabaseHelper.Connector.LoadLinks(query2, IxsafenDateTime.MaxTime);
            AddToCache(cache, links);
            query2 = Query.Create("SELECT * FROM Izdelie.AllPocup WHERE Parent.ParentObjId = ?", obj.Id);
            links = DatabaseHelper.Connector.LoadLinks(query2, IxsafenDateTime.MaxTime);
            AddToCache(cache, links);
            query2 = Query.Create("SELECT * FROM Izdelie.Waste WHERE Parent.ParentObjId = ?", obj.Id);
            links = DatabaseHelper.Connector.LoadLinks(query2, IxsafenDateTime.MaxTime);
            AddToCache(cache, links);
            query2 = Query.Create("SELECT * FROM IzdPartia.AllPocup WHERE Parent.ParentObjId = ?", obj.Id);
            links = DatabaseHelper.Connector.LoadLinks(query2, IxsafenDateTime.MaxTime);
            AddToCache(cache, links);
            query2 = Query.Create("SELECT * FROM IzdPartia.Izdelie WHERE Parent.ParentObjId = ?", obj.Id);
            links = DatabaseHelper.Connector.LoadLinks(query2, IxsafenDateTime.MaxTime);
            AddToCache(cache, links);
            query2 = Query.Create("SELECT * FROM Oper.RabMestoNorma WHERE Objects.ParentObjId = ?", obj.Id);
            query2.LoadParents = false;
            links = DatabaseHelper.Connector.LoadLinks(query2, IxsafenDateTime.MaxTime);
            AddToCache(cache, links);

            // Assigning the cache here, after every query has succeeded, is what makes the
            // early-return check at the top true on the next call.
            row.DBCache = cache;
        }

        /// <summary>
        /// Shared between LoadRow1 and Load1 to Load4: LoadRow1 overwrites both on each call that
        /// gets past its cache check, and the Load methods only read them while writing into the
        /// cache.
        /// </summary>
        Calculation.Database.DBCache DBCache;
        Calculation.Database.Row obj;

        /// <summary>
        /// Loads five whole tables into the shared cache; it runs alongside the other Load methods,
        /// and its writes go through the list overload, which locks the cache.
        /// </summary>
        void Load1()
        {
            Query query = Query.Create("SELECT * FROM OperType");
            ObjectBaseList list = query.LoadRows();
            AddToCache(DBCache, list);

            query = Query.Create("SELECT * FROM Sklad");
            ObjectBaseList list6 = query.LoadRows();
            AddToCache(DBCache, list6);

            query = Query.Create("SELECT * FROM RabMesto");
            ObjectBaseList rabMesto = query.LoadRows();
            AddToCache(DBCache, rabMesto);

            query = Query.Create("SELECT * FROM Profession");
            ObjectBaseList list8 = query.LoadRows();
            AddToCache(DBCache, list8);

            query = Query.Create("SELECT * FROM RabStation");
            ObjectBaseList list5 = query.LoadRows();
            AddToCache(DBCache, list5);

        }
        /// <summary>
        /// Loads order, product and Izdelie link chains filtered by the base row's Id; none of
        /// these queries sets LoadParents.
        /// </summary>
        void Load2()
        {
            var queryrr = Query.Create("SELECT * FROM Zakaz.SubZakaz WHERE Objects.ParentObjId = ?", obj.Id);
            var links = DatabaseHelper.Connector.LoadLinks(queryrr, IxsafenDateTime.MaxTime);
            AddToCache(DBCache, links);

            queryrr = Query.Create("SELECT * FROM SubZakaz.Product WHERE Objects.ParentObjId = ?", obj.Id);
            links = DatabaseHelper.Connector.LoadLinks(queryrr, IxsafenDateTime.MaxTime);
            AddToCache(DBCache, links);

            queryrr = Query.Create("SELECT * FROM Zakaz.Product WHERE Objects.ParentObjId = ?", obj.Id);
            links = DatabaseHelper.Connector.LoadLinks(queryrr, IxsafenDateTime.MaxTime);
            AddToCache(DBCache, links);

            queryrr = Query.Create("SELECT * FROM Product.Izdelie WHERE Parent.ParentObjId = ?", obj.Id);
            links = DatabaseHelper.Connector.LoadLinks(queryrr, IxsafenDateTime.MaxTime);
            AddToCache(DBCache, links);

            queryrr = Query.Create("SELECT * FROM Izdelie.Izdelie WHERE Parent.ParentObjId = ?", obj.Id);
            links = DatabaseHelper.Connector.LoadLinks(queryrr, IxsafenDateTime.MaxTime);
            AddToCache(DBCache, links);

            queryrr = Query.Create("SELECT * FROM Izdelie.Oper WHERE Parent.ParentObjId = ?", obj.Id);
            links = DatabaseHelper.Connector.LoadLinks(queryrr, IxsafenDateTime.MaxTime);
            AddToCache(DBCache, links);

            queryrr = Query.Create("SELECT * FROM Izdelie.TechProcess WHERE Parent.ParentObjId = ?", obj.Id);
            links = DatabaseHelper.Connector.LoadLinks(queryrr, IxsafenDateTime.MaxTime);
            AddToCache(DBCache, links);

            queryrr = Query.Create("SELECT * FROM Izdelie.Specification WHERE Parent.ParentObjId = ?", obj.Id);
            links = DatabaseHelper.Connector.LoadLinks(queryrr, IxsafenDateTime.MaxTime);
            AddToCache(DBCache, links);

            queryrr = Query.Create("SELECT * FROM Izdelie.IzdPartia WHERE Parent.ParentObjId = ?", obj.Id);
            links = DatabaseHelper.Connector.LoadLinks(queryrr, IxsafenDateTime.MaxTime);
            AddToCache(DBCache, links);

        }
        /// <summary>
        /// Loads operation, transition, time and tool links; only the two Perehod queries switch
        /// LoadParents off.
        /// </summary>
        void Load3()
        {
            var queryrr = Query.Create("SELECT * FROM IzdPartia.Oper WHERE Parent.ParentObjId = ?", obj.Id);
            var links = DatabaseHelper.Connector.LoadLinks(queryrr, IxsafenDateTime.MaxTime);
            AddToCache(DBCache, links);

            queryrr = Query.Create("SELECT * FROM Oper.OperTime WHERE Objects.ParentObjId = ?", obj.Id);
            links = DatabaseHelper.Connector.LoadLinks(queryrr, IxsafenDateTime.MaxTime);
            AddToCache(DBCache, links);

            queryrr = Query.Create("SELECT * FROM Oper.Perehod WHERE Objects.ParentObjId = ?", obj.Id);
            queryrr.LoadParents = false;
            links = DatabaseHelper.Connector.LoadLinks(queryrr, IxsafenDateTime.MaxTime);
            AddToCache(DBCache, links);

            queryrr = Query.Create("SELECT * FROM Perehod.OperTime WHERE Objects.ParentObjId = ?", obj.Id);
            queryrr.LoadParents = false;
            links = DatabaseHelper.Connector.LoadLinks(queryrr, IxsafenDateTime.MaxTime);
            AddToCache(DBCache, links);

            queryrr = Query.Create("SELECT * FROM Oper.Tool WHERE Parent.ParentObjId = ?", obj.Id);
            links = DatabaseHelper.Connector.LoadLinks(queryrr, IxsafenDateTime.MaxTime);
            AddToCache(DBCache, links);

        }
        /// <summary>
        /// Loads purchased-part, waste, nested Izdelie and RabMestoNorma links, all filtered on
        /// Parent.ParentObjId.
        /// </summary>
        void Load4()
        {
            var queryrr = Query.Create("SELECT * FROM Izdelie.AllPocup WHERE Parent.ParentObjId = ?", obj.Id);
            var links = DatabaseHelper.Connector.LoadLinks(queryrr, IxsafenDateTime.MaxTime);
            AddToCache(DBCache, links);

            queryrr = Query.Create("SELECT * FROM Izdelie.Waste WHERE Parent.ParentObjId = ?", obj.Id);
            links = DatabaseHelper.Connector.LoadLinks(queryrr, IxsafenDateTime.MaxTime);
            AddToCache(DBCache, links);

            queryrr = Query.Create("SELECT * FROM IzdPartia.AllPocup WHERE Parent.ParentObjId = ?", obj.Id);
            links = DatabaseHelper.Connector.LoadLinks(queryrr, IxsafenDateTime.MaxTime);
            AddToCache(DBCache, links);

            queryrr = Query.Create("SELECT * FROM IzdPartia.Izdelie WHERE Parent.ParentObjId = ?", obj.Id);
            links = DatabaseHelper.Connector.LoadLinks(queryrr, IxsafenDateTime.MaxTime);
            AddToCache(DBCache, links);

            queryrr = Query.Create("SELECT * FROM Oper.RabMestoNorma WHERE Parent.ParentObjId = ?", obj.Id);
            links = DatabaseHelper.Connector.LoadLinks(queryrr, IxsafenDateTime.MaxTime);
            AddToCache(DBCache, links);

        }
        /// <summary>
        /// Same early-return rule as LoadRowOld, but this method adds no chapters and fills the
        /// cache from four loaders running at the same time.
        /// </summary>
        public void LoadRow1(ContentObjectRow row)
        {
            row.LockLoad = true;

            // On this early return the DBCache and obj fields keep whatever an earlier call left
            // in them.
            if (row.DBCache != null && row.DBCache.Objects.Count != 0)
            {
                return;
            }

            // Both fields must be set before Parallel.Invoke, because Load1 to Load4 read them
            // rather than taking parameters.
            DBCache = new DBCache(row.Id);

            {
                obj = row.BaseRow;


                // Parallel.Invoke returns only after all four loaders finish; if any of them
                // throws, it rethrows as an AggregateException and row.DBCache is not assigned.
                System.Threading.Tasks.Parallel.Invoke(Load1,Load2,Load3,Load4);


                row.DBCache = DBCache;
            }
        }


        /// <summary>
        /// Stores each object of the list under its ProductId and ObjectId; the whole loop holds
        /// the cache lock, so writes from the concurrent Load methods never interleave within one
        /// list.
        /// </summary>
        private static void AddToCache(DBCache cache, ObjectBaseList objs)
            {
                lock (cache)
                foreach (ObjectBase item in objs)
                {
                    // Entries are written by indexer assignment into the Products and Objects
                    // collections rather than through cache.AddObject.
                    cache.Products[item.ProductId] = item;
                    cache.Objects[item.ObjectId] = item;

                    Calculation.Database.Row row = item as Calculation.Database.Row;

                    // Objects that are not Row are always flagged; a Row whose ChapterElement.Type
                    // is "AllPocup" is stored but its flags are left as they were.
                    if (row == null || row.ChapterElement.Type != "AllPocup")
                    {
                        item.SetFlag(ObjectFlagsTemp.Loaded);
                        item.SetFlag(ObjectFlagsTemp.ChildsLoaded);
                    }
                } 
            }


        /// <summary>
        /// Single-object overload: null is ignored, the object is stored through cache.AddObject,
        /// and it takes no lock; it is called only from LoadRowOld.
        /// </summary>
        private static void AddToCache(DBCache cache, ObjectBase obj)
        {
            if (obj != null)
            {
                cache.AddObject(obj);

                Calculation.Database.Row row = obj as Calculation.Database.Row;

                if (row == null || row.ChapterElement.Type != "AllPocup")
                {
                    obj.SetFlag(ObjectFlagsTemp.Loaded);
                    obj.SetFlag(ObjectFlagsTemp.ChildsLoaded);
                }
            }
        }

        /// <summary>
        /// Registers each link under its RowId and ParentChapterId, caches the link's child object,
        /// and records an empty link set when the list is empty but has a Parent.
        /// </summary>
        private static void AddToCache(DBCache cache, LinkList links)
        {
            lock (cache)
            foreach (Link link in links)
            {
                cache.AddLink(link.RowId, link.ParentChapterId, link);
                // The link's AutoLoad setting is saved and turned off while ChildRow is read, then
                // restored, so the link leaves with the same AutoLoad value it came in with.
                bool autoLoad = link.AutoLoad;
                link.AutoLoad = false;
                ObjectBase obj = link.ChildRow;

                // A link without a child row stays registered through AddLink, but nothing else is
                // cached for it.
                if (obj != null)
                {
                    cache.Products[obj.ProductId] = obj;
                    cache.Objects[obj.ObjectId] = obj;

                    Calculation.Database.Row row = obj as Calculation.Database.Row;

                    if (row == null || row.ChapterElement.Type != "AllPocup")
                    {
                        obj.SetFlag(ObjectFlagsTemp.Loaded);
                        obj.SetFlag(ObjectFlagsTemp.ChildsLoaded);
                    }
                }

                link.AutoLoad = autoLoad;
            }

            // The second lock covers only the empty-list case: a list with links never reaches
            // AddLinks here. For example, an empty list whose Parent has Id 42 is stored under
            // LinksStruct(42, the ProductId of that parent's chapter).
            lock (cache)
            if (links.Count == 0 && links.Parent != null)
            {
                cache.AddLinks(new LinksStruct(links.Parent.Id, links.Parent.Chapter.IChapter.ProductId), links);
            }
        }
    }
}
