/*
 * Keeps an in-memory cache of database objects and their links, indexed several ways at once: by
 * object id, by product id (the current object and a list of versions), by row id plus chapter
 * type, and by parent row id plus chapter product id for link lists. The Add and Delete methods
 * update these dictionaries together under a lock on the cache instance. The Find methods read
 * them without that lock, wrapping each lookup in the overridable BeforeFindObject and
 * AfterFindObject hooks. IdStruct and LinksStruct are the composite keys and compare by value;
 * Clear and Dispose empty every index.
 */
using Service;
using Calculation.Interfaces;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;


namespace Calculation.Database
{
    public class DBCache : IDisposable
    {
        #region Конструкторы

        public DBCache(int rowId)
        {
            RowId = rowId;
        }
        #endregion //Конструкторы
        #region Переменные
        /// <summary>
        /// Only stored and returned through ServerCache; nothing else in this class reads it.
        /// </summary>
        bool serverCache = false;
        /// <summary>
        /// Always overwritten by the constructor; none of the cache's indexes are keyed or filtered
        /// by it.
        /// </summary>
        int rowId = -1;

        /// <summary>
        /// Owned by the cache: Dispose disposes it and resets the reference to null.
        /// </summary>
        ContentObjectRow contentObjectRow = null;
        #endregion //Переменные

        #region Свойства
        public bool ServerCache
        {
            get { return serverCache; }
            set { serverCache = value; }
        }

        public int RowId
        {
            get { return rowId; }
            set { rowId = value; }
        }

        public ContentObjectRow ContentObjectRow
        {
            get { return contentObjectRow; }
            set { contentObjectRow = value; }
        }
        #endregion //Свойства

        #region Методы

        /// <summary>
        /// Internal, so other types in the assembly can reach it; within this class it is only
        /// emptied by Clear.
        /// </summary>
        internal ConcurrentDictionary<Guid, LinkList> applicabilityLinks = new ConcurrentDictionary<Guid, LinkList>();

        /// <summary>
        /// Link lists keyed by parent row id and the parent chapter's ProductId. GetLinks hands out
        /// these same list instances, so changes made through a returned list show up in the cache.
        /// </summary>
        ConcurrentDictionary<LinksStruct, LinkList> links = new ConcurrentDictionary<LinksStruct, LinkList>();
        /// <summary>
        /// Row lookup by (row id, chapter type); AddAllRowsId also gives rows of non-custom
        /// chapters an extra key with an empty type.
        /// </summary>
        internal ConcurrentDictionary<IdStruct, ObjectBase> allRowsId = new ConcurrentDictionary<IdStruct, ObjectBase>();
        /// <summary>
        /// Every indexed object by its ObjectId; the value may be null (see
        /// AddNullObjectToObjects).
        /// </summary>
        internal ConcurrentDictionary<Guid, DBObject> objects = new ConcurrentDictionary<Guid, DBObject>();
        /// <summary>
        /// The current object for each ProductId, replaced by each AddObject(obj) with the same
        /// ProductId.
        /// </summary>
        internal ConcurrentDictionary<Guid, DBObject> products = new ConcurrentDictionary<Guid, DBObject>();
        /// <summary>
        /// Version lists per ProductId, exposed as ProductsList and filled only by AddObject(obj,
        /// versions).
        /// </summary>
        internal ConcurrentDictionary<Guid, ObjectBaseList> objectsList = new ConcurrentDictionary<Guid, ObjectBaseList>();

        /// <summary>
        /// Merges another cache into this one. Objects overwrite entries with the same id, and each
        /// of the source's link lists is appended to this cache's list for the same key, with a new
        /// list made if none exists. Products, ProductsList, allRowsId and applicabilityLinks are
        /// not copied.
        /// </summary>
        public void CopyFrom(DBCache cache)
        {
            foreach (var i in cache.Objects)
            {
                Objects[i.Key] = i.Value;
            }
            foreach (KeyValuePair<LinksStruct, LinkList> li in cache.links)
            {
                AddLinks(li.Key, li.Value);
            }
        }

        /// <summary>
        /// Removes the link from the list under its own RowId and ParentChapterId. If no list
        /// exists for that key, nothing happens; a list left empty stays in the dictionary.
        /// </summary>
        public void DeleteLink(Link lnk)
        {
            lock (this)
            {
                if (links.ContainsKey(new LinksStruct(lnk.RowId, lnk.ParentChapterId)))
                {
                    links[new LinksStruct(lnk.RowId, lnk.ParentChapterId)].Remove(lnk);

                }
            }
        }

        /// <summary>
        /// Keys by the row's id and its ChapterElement's ProductId, the same pair that
        /// AddLinks(Row, ...) and SetLinks use.
        /// </summary>
        public LinkList GetLinks(Row parentRow)
        {
            return GetLinks(parentRow.Id, parentRow.ChapterElement.ProductId);
        }

        /// <summary>
        /// Returns the stored list itself, or null when the key is absent, so callers must handle
        /// null rather than an empty list.
        /// </summary>
        public LinkList GetLinks(int id, Guid chapterId)
        {
            LinkList ll = null;
            if (!links.TryGetValue(new LinksStruct(id, chapterId), out ll))
            {
                ll = null;
            }
            return ll;
        }

        /// <summary>
        /// The first link for an (id, chapterId) pair both creates the list and adds to it. The
        /// lock keeps two writers from each creating a list and one replacing the other's.
        /// </summary>
        public void AddLink(int id, Guid chapterId, Link lnk)
        {
            lock (this)
            {
                LinkList ll = null;
                if (!links.TryGetValue(new LinksStruct(id, chapterId), out ll))
                {
                    ll = new LinkList();
                    links[new LinksStruct(id, chapterId)] = ll;
                }
                ll.Add(lnk);
            }
        }

        /// <summary>
        /// Replaces the row's whole list. Passing null removes the row's entry rather than storing
        /// null, so GetLinks then returns null for it.
        /// </summary>
        public void SetLinks(Row row, LinkList lnks)
        {
            lock (this)
            {
                int id = row.Id;
                Guid chapterId = row.ChapterElement.ProductId;
                LinkList ll = lnks;
                if (ll != null)
                    links[new LinksStruct(id, chapterId)] = ll;
                else
                {
                    LinkList l = null;
                    links.TryRemove(new LinksStruct(id, chapterId), out l);
                }
            }
        }
        /// <summary>
        /// Appends to the row's existing list instead of replacing it, creating the list on first
        /// use.
        /// </summary>
        public void AddLinks(Row row, LinkList lnks)
        {
            lock (this)
            {
                int id = row.Id;
                Guid chapterId = row.ChapterElement.ProductId;
                LinkList ll = null;
                if (!links.TryGetValue(new LinksStruct(id, chapterId), out ll))
                {
                    ll = new LinkList();
                    links[new LinksStruct(id, chapterId)] = ll;
                }
                ll.AddRange(lnks);
            }
        }

        /// <summary>
        /// The same append as the Row overload, but with a ready-made key; CopyFrom uses it to
        /// merge lists.
        /// </summary>
        public void AddLinks(LinksStruct id, LinkList lnks)
        {
            lock (this)
            {
                if (!links.ContainsKey(id))
                {
                    links[id] = new LinkList();
                }
                links[id].AddRange(lnks);
            }
        }

        public ConcurrentDictionary<Guid, DBObject> Objects
        {
            get
            {
                return objects;
            }
        }

        /// <summary>
        /// Only records the version list under obj.ProductId, replacing any earlier list; Objects,
        /// Products and allRowsId are left untouched. FindRowByProductId(productId, date) reads
        /// this list.
        /// </summary>
        public virtual void AddObject(ObjectBase obj, ObjectBaseList versions)
        {
            lock (this)
            {
                ProductsList[obj.ProductId] = versions;
            }
        }

        private void BeforeAddObject(ObjectBase obj)
        {
        }

        /// <summary>
        /// Indexes by ObjectId only, and ignores objects whose ObjectId is empty.
        /// </summary>
        public virtual void AddObjectToObjects(ObjectBase obj)
        {
            lock (this)
            {
                BeforeAddObject(obj);
                if (obj.ObjectId != Guid.Empty)
                    Objects[obj.ObjectId] = obj;
            }
        }

        /// <summary>
        /// Stores obj, which defaults to null, under objectId. A null entry makes
        /// FindRowByObjectId(Guid, out) return true with row null, and FindRowByObjectId(Guid)
        /// return null.
        /// </summary>
        public virtual void AddNullObjectToObjects(Guid objectId, DBObject obj = null)
        {
            lock (this)
            {
                BeforeAddObject(obj as ObjectBase);
                if (objectId != Guid.Empty)
                    Objects[objectId] = obj;
            }
        }

        /// <summary>
        /// Full registration: makes obj the current object for its ProductId, and indexes it by
        /// ObjectId and by row id. An empty ObjectId skips all three, Products included.
        /// </summary>
        public virtual void AddObject(ObjectBase obj)
        {
            lock (this)
            {
                BeforeAddObject(obj);
                if (obj.ObjectId != Guid.Empty)
                {
                    Products[obj.ProductId] = obj;
                    Objects[obj.ObjectId] = obj;
                    AddAllRowsId(obj);
                }
            }
        }

        /// <summary>
        /// Like AddObject(obj), but leaves Products alone, so an object can be found by id and row
        /// id without becoming its product's current object.
        /// </summary>
        public virtual void AddObjectId(ObjectBase obj)
        {
            lock (this)
            {
                BeforeAddObject(obj);
                if (obj.ObjectId != Guid.Empty)
                {
                    Objects[obj.ObjectId] = obj;
                    AddAllRowsId(obj);
                }
            }
        }

        /// <summary>
        /// Rows of chapters that are not custom tables are registered twice, under an empty type
        /// and under the chapter's Type, so FindRowById("", id) finds them without knowing the
        /// chapter. Custom-table rows get only the typed key. Example: row 5 in a non-custom
        /// chapter of type "Mat" gets keys (5, "") and (5, "Mat"), and a later non-custom row 5
        /// from another chapter takes over (5, ""). Rows without a Chapter are not indexed.
        /// </summary>
        private void AddAllRowsId(ObjectBase obj)
        {
            if (obj.Chapter != null)
            {
                string type = obj.Chapter.IChapter.Type;
                if (!(obj.Chapter.IChapter is ICustomTableChapter) || !((obj.Chapter.IChapter as ICustomTableChapter).IsCustom))
                {
                    type = string.Empty;
                    allRowsId[new IdStruct(obj.Id, type)] = obj;
                }
                allRowsId[new IdStruct(obj.Id, obj.Chapter.IChapter.Type)] = obj;
            }
        }

        /// <summary>
        /// Mirrors AddAllRowsId. It always drops the typed key, and drops the shared empty-type key
        /// only while that key still holds a row of the same chapter type. This way, deleting a row
        /// does not unregister another chapter's row that has since taken the shared key.
        /// </summary>
        private void RemoveAllRowsId(ObjectBase obj)
        {
            if (obj.Chapter != null)
            {
                string type = obj.Chapter.IChapter.Type;
                ObjectBase o;
                if (!(obj.Chapter.IChapter is ICustomTableChapter) || !((obj.Chapter.IChapter as ICustomTableChapter).IsCustom))
                {
                    type = string.Empty;
                    if (allRowsId.TryGetValue(new IdStruct(obj.Id, type), out o) && o.Chapter != null && o.Chapter.IChapter.Type == obj.Chapter.IChapter.Type)
                        allRowsId.TryRemove(new IdStruct(obj.Id, type), out o);
                }
                allRowsId.TryRemove(new IdStruct(obj.Id, obj.Chapter.IChapter.Type), out o);
            }
        }

        public ConcurrentDictionary<LinksStruct, LinkList> Links
        {
            get
            {
                return links;
            }
            set
            {
                links = value;
            }
        }

        /// <summary>
        /// Переопределяется в серврекше для отбработки ошибок связи
        /// </summary>
        protected virtual void BeforeFindObject()
        {
        }

        /// <summary>
        /// Called from a finally block in each lookup below, so it runs even when the lookup throws
        /// and pairs with every BeforeFindObject call.
        /// </summary>
        protected virtual void AfterFindObject()
        {

        }

        /// <summary>
        /// Looks up by the chapter's Type, which matches the typed key that AddAllRowsId writes;
        /// pass an empty string to the string overload to use the shared key.
        /// </summary>
        public ObjectBase FindRowById(BaseChapter chapter, int id)
        {
            string type = chapter.IChapter.Type;
            return FindRowById(type, id);
        }

        public ObjectBase FindRowById(string chapter, int id)
        {
            BeforeFindObject();
            try
            {
                ObjectBase o = null;
                if (allRowsId.TryGetValue(new IdStruct(id, chapter), out o))
                {
                    return o;
                }
                return null;
            }
            finally
            {
                AfterFindObject();
            }
        }

        /// <summary>
        /// Returns true whenever the id is present in Objects, even if the stored value is null or
        /// not an ObjectBase; in those cases row is null.
        /// </summary>
        public bool FindRowByObjectId(Guid objectId, out ObjectBase row)
        {
            BeforeFindObject();
            row = null;
            try
            {
                DBObject p = null;
                if (Objects.TryGetValue(objectId, out p))
                {
                    row = p as ObjectBase;
                    return true;
                }
                return false;
            }
            finally
            {
                AfterFindObject();
            }
        }

        public ObjectBase FindRowByObjectId(Guid objectId)
        {
            BeforeFindObject();
            try
            {
                DBObject p = null;
                if (Objects.TryGetValue(objectId, out p))
                {
                    return p as ObjectBase;
                }
                return null;
            }
            finally
            {
                AfterFindObject();
            }
        }

        /// <summary>
        /// Scans the version list from AddObject(obj, versions) in its stored order and returns the
        /// first entry created at or before date. The result is therefore the newest such version
        /// only if the list is ordered newest first. Returns null when the product is unknown or
        /// every version is later than date.
        /// </summary>
        public ObjectBase FindRowByProductId(Guid productId, DateTime date)
        {
            BeforeFindObject();
            try
            {
                ObjectBaseList p = null;
                if (ProductsList.TryGetValue(productId, out p))
                {
                    foreach (ObjectBase c in p)
                    {
                        if (c.CreationTime <= date) return c;
                    }
                }
                return null;
            }
            finally
            {
                AfterFindObject();
            }
        }

        /// <summary>
        /// Reads only the current-object index filled by AddObject(obj), not the version lists.
        /// </summary>
        public ObjectBase FindRowByProductId(Guid productId)
        {
            BeforeFindObject();
            try
            {
                DBObject p = null;
                if (Products.TryGetValue(productId, out p))
                {
                    return p as ObjectBase;
                }
                return null;
            }
            finally
            {
                AfterFindObject();
            }
        }

        /// <summary>
        /// Searches only the parent row's own list, keyed as in GetLinks(Row).
        /// </summary>
        public BaseLink FindLinkByObjectId(Row parentRow, Guid objectId)
        {
            BeforeFindObject();
            try
            {
                LinkList ll = null;
                if (links.TryGetValue(new LinksStruct(parentRow.Id, parentRow.ChapterElement.ProductId), out ll))
                {
                    return ll.FindByObjectId(objectId);
                }
                return null;
            }
            finally
            {
                AfterFindObject();
            }
        }

        /// <summary>
        /// Scans every link list and returns the first match. The dictionary's enumeration order is
        /// unspecified, so if several lists hold the object id, which link comes back is not fixed.
        /// </summary>
        public BaseLink FindLinkByObjectId(Guid objectId)
        {
            BeforeFindObject();
            try
            {
                foreach (LinkList ll in links.Values)
                {
                    BaseLink bl = ll.FindByObjectId(objectId);
                    if (bl != null)
                    {
                        return bl;
                    }
                }
                return null;
            }
            finally
            {
                AfterFindObject();
            }
        }
        #endregion //Методы

        public ConcurrentDictionary<Guid, DBObject> Products
        {
            get
            {
                return products;
            }
        }

        public ConcurrentDictionary<Guid, ObjectBaseList> ProductsList
        {
            get
            {
                return objectsList;
            }
        }

        /// <summary>
        /// Removes the object from every index keyed by its ProductId and ObjectId, including the
        /// product's whole version list, and then removes its row-id keys. Entries are removed by
        /// key, even if they currently hold a different version of the product. Arguments that are
        /// not ObjectBase are ignored.
        /// </summary>
        public void DeleteObject(DBObject obj)
        {
            lock (this)
            {
                ObjectBase o = (obj as ObjectBase);
                if (o != null)
                {
                    if (Products.ContainsKey(o.ProductId))
                    {
                        DBObject p;
                        Products.TryRemove(o.ProductId, out p);
                    }
                    if (ProductsList.ContainsKey(o.ProductId))
                    {
                        ObjectBaseList p;
                        ProductsList.TryRemove(o.ProductId, out p);
                    }
                    if (Objects.ContainsKey(o.ObjectId))
                    {
                        DBObject sr;
                        Objects.TryRemove(o.ObjectId, out sr);
                    }
                    RemoveAllRowsId(o);
                }
            }
        }

        /// <summary>
        /// Empties all six indexes but keeps the dictionary instances, so references already taken
        /// to Objects, Products, ProductsList or Links see the empty state.
        /// </summary>
        public virtual void Clear()
        {
            Products.Clear();

            Objects.Clear();

            Links.Clear();
            ProductsList.Clear();

            allRowsId.Clear();
            applicabilityLinks.Clear();
        }

        /// <summary>
        /// Disposes the owned ContentObjectRow first, then clears the indexes. A second call only
        /// clears again, because the row reference has been reset to null.
        /// </summary>
        public void Dispose()
        {
            if (ContentObjectRow != null)
            {
                ContentObjectRow.Dispose();
                ContentObjectRow = null;
            }
            Clear();
        }
    }

    /// <summary>
    /// Key for allRowsId. Two keys are equal when both Id and Type match, with Type compared as an
    /// ordinal string, so the empty type and a chapter's type make distinct keys.
    /// </summary>
    internal struct IdStruct
    {
        int id;
        string type;

        public IdStruct(int id, string type)
        {
            this.id = id;
            this.type = type;
        }

        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        public string Type
        {
            get { return type; }
            set { type = value; }
        }

        public override int GetHashCode()
        {
            // Combines Id times 17 with Type's hash, wrapping on overflow in the default unchecked
            // context; equal keys hash alike because Equals compares the same two fields.
            return Id.GetHashCode() * 17 + Type.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (!(obj is IdStruct))
                return false;
            else
            {
                IdStruct other = (IdStruct)obj;
                return other.Id == Id && other.Type == Type;
            }
        }
    }

    /// <summary>
    /// Key for the link index: a parent row id paired with its chapter's ProductId, compared by
    /// value.
    /// </summary>
    public struct LinksStruct
    {
        int id;
        Guid chapterId;

        public LinksStruct(int id, Guid chapterId)
        {
            this.id = id;
            this.chapterId = chapterId;
        }

        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        public Guid ChapterId
        {
            get { return chapterId; }
            set { chapterId = value; }
        }

        public override string ToString()
        {
            // Produces the id, a hyphen, then the guid in its default hyphenated form, for example
            // "12-" followed by the chapter guid.
            return Id.ToString() + "-" + ChapterId.ToString();
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode() * 17 + ChapterId.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (!(obj is LinksStruct))
                return false;
            else
            {
                LinksStruct other = (LinksStruct)obj;
                return other.Id == Id && other.ChapterId == ChapterId;
            }
        }
    }
}
