/*
 * Server-side database connector that hands every object, row list and link list loaded by the
 * base RemoteConnector to a shared ContentObjectRow cache, and returns what the cache gives back
 * instead of the raw result. It also keeps its own clones of parts and chapters taken from the
 * global DataSchema, keyed by part id and by chapter guid or type string, each clone pointing back
 * to this connector. Init wires the cache to this connector and to the cloned current part.
 * Dispose clears the clone tables and drops the cache, so no load call may follow it.
 */
using System;
using System.Collections.Generic;
using Calculation.Database;
using Calculation.Service;
using CalculationServer.Services;

namespace CalculationServer
{
    class RemoteServerConnector : RemoteConnector, IDatabaseScriptConnector
    {
        /// <summary>
        /// Rows, child rows and links from every load override go through this instance; Init sets
        /// its Connector and Part, and Dispose nulls it.
        /// </summary>
        private ContentObjectRow cache = new ContentObjectRow();

        public RemoteServerConnector(IDatabaseConnector localConnector)
            : base(localConnector)
        {
            ServerMode = true;
        }

        /// <summary>
        /// Only ObjectBase results go to the cache; other DBObject results, and null, are returned
        /// as loaded. The caller may get the instance AddAllRows returns rather than the one just
        /// read.
        /// </summary>
        public override DBObject LoadObject(Guid objectId, Type type, bool loadData, BaseChapter chapter)
        {
            DBObject result = base.LoadObject(objectId, type, loadData, chapter);
            if (result is ObjectBase)
                result = cache.AddAllRows(result as ObjectBase, false, true);
            return result;
        }

        /// <summary>
        /// A null result skips the cache and is returned as null.
        /// </summary>
        public override ObjectBase LoadObject(Guid productId, int partId, DateTime date, bool loadData, BaseChapter chapter)
        {
            ObjectBase result = base.LoadObject(productId, partId, date, loadData, chapter);
            if (result != null)
                result = cache.AddAllRows(result, false, true);
            return result;
        }

        public override DBObject LoadObject(Guid objectId, Type type, bool loadData, ObjectType objectType, BaseChapter chapter)
        {
            DBObject result = base.LoadObject(objectId, type, loadData, objectType, chapter);
            if (result is ObjectBase)
                result = cache.AddAllRows(result as ObjectBase, false, true);
            return result;
        }

        public override ObjectBase LoadObject(Guid productId, int partId, DateTime date, bool loadData, ObjectType objectType, BaseChapter chapter)
        {
            ObjectBase result = base.LoadObject(productId, partId, date, loadData, objectType, chapter);
            if (result != null)
                result = cache.AddAllRows(result, false, true);
            return result;
        }

        public override DBObject LoadObject(int id, Type type, bool loadData, BaseChapter chapter)
        {
            DBObject result = base.LoadObject(id, type, loadData, chapter);
            if (result is ObjectBase)
                result = cache.AddAllRows(result as ObjectBase, false, true);
            return result;
        }

        public override DBObject LoadObject(int id, Type type, bool loadData, ObjectType objectType, BaseChapter chapter)
        {
            DBObject result = base.LoadObject(id, type, loadData, objectType, chapter);
            if (result is ObjectBase)
                result = cache.AddAllRows(result as ObjectBase, false, true);
            return result;
        }

        /// <summary>
        /// The cache's AddAllChildRows gets a null parent and the whole list, and its return value
        /// replaces the loaded list. The other LoadRows overloads follow the same pattern.
        /// </summary>
        public override ObjectBaseList LoadRows(Guid objectId, int typeId, ObjectType objectType, BaseChapter chapter)
        {
            ObjectBaseList result = base.LoadRows(objectId, typeId, objectType, chapter);
            result = cache.AddAllChildRows(null, result, false);
            return result;
        }

        public override ObjectBaseList LoadRows(Guid parentId, int partId, int typeId, ObjectType objectType, BaseChapter chapter)
        {
            ObjectBaseList result = base.LoadRows(parentId, partId, typeId, objectType, chapter);
            result = cache.AddAllChildRows(null, result, false);
            return result;
        }

        public override ObjectBaseList LoadRows(Guid productId, Guid versionId, int partId, int typeId, ObjectType objectType, BaseChapter chapter)
        {
            ObjectBaseList result = base.LoadRows(productId, versionId, partId, typeId, objectType, chapter);
            result = cache.AddAllChildRows(null, result, false);
            return result;
        }

        public override ObjectBaseList LoadRows(int parentObjId, int typeId, ObjectType objectType, BaseChapter chapter)
        {
            ObjectBaseList result = base.LoadRows(parentObjId, typeId, objectType, chapter);
            result = cache.AddAllChildRows(null, result, false);
            return result;
        }

        public override ObjectBaseList LoadRows(Query query)
        {
            ObjectBaseList result = base.LoadRows(query);
            result = cache.AddAllChildRows(null, result, false);
            return result;
        }

        /// <summary>
        /// The loaded links go to the cache with null for both the first and third arguments, and
        /// the list it returns replaces the loaded one. The other LoadLinks overloads do the same.
        /// </summary>
        public override LinkList LoadLinks(int parentId, BaseChapter chapter, Guid[] childChapters, int typeId, ObjectType objectType, DateTime date)
        {
            LinkList result = base.LoadLinks(parentId, chapter, childChapters, typeId, objectType, date);
            result = cache.AddAllLinks(null, result, null, false);
            return result;
        }

        public override LinkList LoadLinks(int parentId, Guid childId, BaseChapter chapter, int typeId, ObjectType objectType)
        {
            LinkList result = base.LoadLinks(parentId, childId, chapter, typeId, objectType);
            result = cache.AddAllLinks(null, result, null, false);
            return result;
        }

        public override LinkList LoadLinks(int parentId, Guid childId, BaseChapter chapter, int typeId, ObjectType objectType, DateTime date)
        {
            LinkList result = base.LoadLinks(parentId, childId, chapter, typeId, objectType, date);
            result = cache.AddAllLinks(null, result, null, false);
            return result;
        }

        public override LinkList LoadLinks(Query q, DateTime date)
        {
            LinkList result = base.LoadLinks(q, date);
            result = cache.AddAllLinks(null, result, null, false);
            return result;
        }

        /// <summary>
        /// The cache's Connector is set before any chapter or part lookup, and its Part is set only
        /// after GetPart has produced the cloned current part. With a user caption of "calc", the
        /// log file is named "velratro.calc.log".
        /// </summary>
        protected override void Init()
        {
            ServerMode = true;
            cache.Connector = this;
            connectorData = new DatabaseConnectorData();
            connectorData.ScriptManager = new CalculationServer.Services.ServerScriptManager(this);
            // The current part is replaced by this connector's clone, which GetPart also stores in
            // the parts table.
            connectorData.CurrentPart = GetPart(CurrentPart.Id);
            connectorData.CurrentUser = CurrentUser;
            connectorData.QueryBuilder = new QueryBuilder(this);
            connectorData.Log = new LogManager("velratro." + CurrentUser.UserCaption + ".log");
            cache.Part = connectorData.CurrentPart;
        }

        /// <summary>
        /// Maps part id to a table of chapter clones. Each clone is listed under both its ProductId
        /// and its ObjectId, so a lookup by either guid finds the same instance.
        /// </summary>
        private Dictionary<Int32, Dictionary<Guid, BaseChapter>> chapters = new Dictionary<int, Dictionary<Guid, BaseChapter>>();
        /// <summary>
        /// Maps part id to chapter clones keyed by chapter Type. Chapters whose Type is null are
        /// never entered here.
        /// </summary>
        private Dictionary<int, Dictionary<String, BaseChapter>> chaptersstr = new Dictionary<int, Dictionary<string, BaseChapter>>();
        /// <summary>
        /// Cloned parts by id, filled lazily by GetPart.
        /// </summary>
        private Dictionary<Int32, Part> parts = new Dictionary<int, Part>();

        /// <summary>
        /// A cache hit returns the stored clone. On a miss, the chapter is looked up in the schema
        /// part with the same id and cloned, and a chapter the schema cannot find gives null and is
        /// not cached.
        /// </summary>
        public BaseChapter GetChapter(Part part, Guid chapterId)
        {
            int partId = part.Id;
            if (chapters.ContainsKey(partId) && chapters[partId].ContainsKey(chapterId))
                return chapters[partId][chapterId];
            else
            {
                Part realPart = Calculation.Database.DataSchema.Instance.Parts.FindById(partId, true) as Part;
                BaseChapter ch = realPart.FindChapter(chapterId);
                if (ch != null)
                {
                    ch = GetCloneChapter(part, ch);
                }
                return ch;
            }
        }

        /// <summary>
        /// Clones without the two flagged options, attaches the clone to this connector and the
        /// given part, and registers it before resolving its parent. Because of that order, a
        /// parent lookup that leads back to this chapter finds the cached clone instead of cloning
        /// again.
        /// </summary>
        private BaseChapter GetCloneChapter(Part part, BaseChapter ch)
        {
            // The tables are keyed by the chapter's own PartId, read before cloning.
            int partId = ch.PartId;
            ch = ch.Clone(false, false) as BaseChapter;
            ch.Connector = this;
            ch.Part = part;
            if (!chapters.ContainsKey(partId))
                chapters[partId] = new Dictionary<Guid, BaseChapter>();
            if (!chaptersstr.ContainsKey(partId))
                chaptersstr[partId] = new Dictionary<string, BaseChapter>();
            Guid productId = ch.ProductId;
            Guid objectId = ch.ObjectId;
            String type = ch.Type;
            chapters[partId][productId] = ch;
            chapters[partId][objectId] = ch;
            if (type != null)
                chaptersstr[partId][type] = ch;
            // The parent chain is cloned recursively through GetChapter, so ParentChapter points
            // at a connector-owned clone as well.
            BaseChapter ch2 = GetChapter(part, ch.ParentId);
            ch.ParentChapter = ch2;
            return ch;
        }


        /// <summary>
        /// Works like the guid overload but is keyed by chapter Type. On a miss, GetCloneChapter
        /// also registers the clone under both of its guids.
        /// </summary>
        public BaseChapter GetChapter(Part part, string chapterType)
        {
            int partId = part.Id;
            if (chaptersstr.ContainsKey(partId) && chaptersstr[partId].ContainsKey(chapterType))
                return chaptersstr[partId][chapterType];
            else
            {
                Part realPart = Calculation.Database.DataSchema.Instance.Parts.FindById(partId, true) as Part;
                BaseChapter ch = realPart.FindChapter(chapterType);
                if (ch != null)
                {
                    ch = GetCloneChapter(part, ch);
                }
                return ch;
            }
        }



        /// <summary>
        /// The script manager is disposed before the base connector. After the tables are cleared,
        /// the cache is disposed and set to null.
        /// </summary>
        public override void Dispose()
        {
            connectorData.ScriptManager.Dispose();
            base.Dispose();
            parts.Clear();
            chapters.Clear();
            chaptersstr.Clear();
            cache.Dispose();
            cache = null;
        }


        /// <summary>
        /// Each part id is cloned once from the schema. Later calls return the same clone, whose
        /// Connector is this instance.
        /// </summary>
        public Part GetPart(int partId)
        {
            if (parts.ContainsKey(partId))
                return parts[partId];
            else
            {
                Part realPart = Calculation.Database.DataSchema.Instance.Parts.FindById(partId, true) as Part;
                Part part = realPart.Clone(false, false) as Part;
                part.Connector = this;
                parts[partId] = part;
                return part;
            }
        }

        /// <summary>
        /// Reads the child list from the schema's original chapter, then swaps each entry for this
        /// connector's clone by ProductId, so the list holds clones rather than schema objects.
        /// </summary>
        public BaseChapterList GetChildChapters(Part part, Guid chapterId)
        {
            int partId = part.Id;
            Part realPart = Calculation.Database.DataSchema.Instance.Parts.FindById(partId, true) as Part;
            BaseChapter ch = realPart.FindChapter(chapterId);
            BaseChapterList l1 = ch.Chapters;
            BaseChapterList l2 = new BaseChapterList();
            foreach (BaseChapter c in l1)
            {
                BaseChapter c2 = GetChapter(part, c.ProductId);
                l2.Add(c2);
            }
            return l2;
        }

        /// <summary>
        /// For each applicability template, finds the clone of its parent chapter, then takes from
        /// that clone's ConsistedChapters the template with the same ChildChapterId. The returned
        /// templates therefore belong to cloned chapters.
        /// </summary>
        public LinkTemplateList GetApplicabilityChapters(Part part, Guid chapterId)
        {
            int partId = part.Id;
            Part realPart = Calculation.Database.DataSchema.Instance.Parts.FindById(partId, true) as Part;
            BaseChapter ch = realPart.FindChapter(chapterId);
            LinkTemplateList l1 = (ch as ChapterElement).ApplicabilityChapters;
            LinkTemplateList l2 = new LinkTemplateList();
            foreach (LinkTemplate c in l1)
            {
                ChapterElement c2 = GetChapter(part, c.ParentChapter.ProductId) as ChapterElement;
                l2.Add(c2.ConsistedChapters.FindByChildChapterId(c.ChildChapterId, false));
            }
            return l2;
        }

        /// <summary>
        /// Maps the schema chapter's ParentLinksChapters to this connector's clones by ProductId.
        /// </summary>
        public BaseChapterList GetParentLinksChapters(Part part, Guid chapterId)
        {
            int partId = part.Id;
            Part realPart = Calculation.Database.DataSchema.Instance.Parts.FindById(partId, true) as Part;
            BaseChapter ch = realPart.FindChapter(chapterId);
            BaseChapterList l1 = (ch as ChapterElement).ParentLinksChapters;
            BaseChapterList l2 = new BaseChapterList();
            foreach (BaseChapter c in l1)
            {
                BaseChapter c2 = GetChapter(part, c.ProductId);
                l2.Add(c2);
            }
            return l2;
        }

        /// <summary>
        /// Maps the schema chapter's ParentObjectChapters to this connector's clones by ProductId.
        /// </summary>
        public BaseChapterList GetParentObjectChapters(Part part, Guid chapterId)
        {
            int partId = part.Id;
            Part realPart = Calculation.Database.DataSchema.Instance.Parts.FindById(partId, true) as Part;
            BaseChapter ch = realPart.FindChapter(chapterId);
            BaseChapterList l1 = (ch as ChapterElement).ParentObjectChapters;
            BaseChapterList l2 = new BaseChapterList();
            foreach (BaseChapter c in l1)
            {
                BaseChapter c2 = GetChapter(part, c.ProductId);
                l2.Add(c2);
            }
            return l2;
        }

        /// <summary>
        /// Reads and writes the flag on Local instead of keeping its own value.
        /// </summary>
        public override bool DebugMode
        {
            get { return Local.DebugMode; }
            set { Local.DebugMode = value; }
        }

        /// <summary>
        /// Exposes the shared cache; after Dispose this returns null.
        /// </summary>
        public ContentObjectRow Cache
        {
            get { return cache; }
        }
    }



}
