/*
 * Static helpers that build Query objects for chapter and document rows, and then either return
 * them or load them through a database connector. Most methods fill a FieldCondition list in which
 * the first condition has LogicalOperators.NONE and each later one joins with AND or OR. The
 * arrays go into a Query, and rows come back as an ObjectBaseList; single-row lookups return the
 * first row or null. Chapter filters form a bracketed OR group of ChapterId conditions, followed
 * by ANDed part, type, version and parent filters. The delete helpers call the matching load
 * method and then delete each loaded row.
 */
using System.Collections.Generic;
using System.Linq;
using Service;

namespace Calculation.Database
{
    public class QueryCommands
    {
        public static ObjectBaseList GetDocumentRows(System.Guid docId, BaseChapter ch)
        {
            // The table name comes from ch.Type through string.Format, while docId is a separate
            // argument for the ? placeholder; rows come back newest first.
            Query q = Query.Create(string.Format("SELECT * FROM {0} WHERE DocumentId = ? ORDER BY CreationTime DESC",ch.Type), ObjectType.Normal, docId);
            return DatabaseHelper.Connector.LoadRows(q);
        }

        public static void DeleteDocumentRows(System.Guid docId, BaseChapter ch)
        {
            // Rows are loaded first and then deleted one at a time through ObjectBase.Delete; an
            // empty result deletes nothing.
            ObjectBaseList list = GetDocumentRows(docId, ch);
            foreach (ObjectBase el in list)
            {
                el.Delete();
            }
        }

        public static ObjectBaseList GetDocumentRows(System.Guid docId)
        {
            List<FieldCondition> fields = new List<FieldCondition>();
            // The first condition carries LogicalOperators.NONE because no condition comes before
            // it.
            fields.Add(new FieldCondition(Fields.DocumentID, LogicalOperators.NONE, RelationalOperators.Equal, docId));

            List<PropertyCondition> properties = new List<PropertyCondition>();

            List<SortCondition> sort = new List<SortCondition>();
            sort.Add(new SortCondition(Fields.CreationTime, SortOrders.DESC));

            Query q = new Query(fields.ToArray(), properties.ToArray(), sort.ToArray(), ObjectType.Normal);

            return DatabaseHelper.Connector.LoadRows(q);
        }

        public static void DeleteDocumentRows(System.Guid docId)
        {
            ObjectBaseList list = GetDocumentRows(docId);
            foreach (ObjectBase el in list)
            {
                el.Delete();
            }
        }

        public static ObjectBase GetLastRow(System.Guid productId, BaseChapter chap, System.DateTime time)
        {
            List<FieldCondition> fields = new List<FieldCondition>();
            fields.Add(new FieldCondition(Fields.ProductId, LogicalOperators.NONE, RelationalOperators.Equal, productId));
            fields.Add(new FieldCondition(Fields.PartId, LogicalOperators.AND, RelationalOperators.Equal, chap.PartId));
            // LessOrEqual on CreationTime, together with the descending sort, makes list[0] the
            // newest row created at or before time; for example, rows at 10:00, 11:00 and 12:00
            // with time 11:30 give the 11:00 row.
            fields.Add(new FieldCondition(Fields.CreationTime, LogicalOperators.AND, RelationalOperators.LessOrEqual, time));

            List<PropertyCondition> properties = new List<PropertyCondition>();

            List<SortCondition> sort = new List<SortCondition>();
            sort.Add(new SortCondition(Fields.CreationTime, SortOrders.DESC));

            Query q = new Query(fields.ToArray(), properties.ToArray(), sort.ToArray(), ObjectType.Normal);

            // ChapterGuid, PartId and ChildChapter point the query at the chapter being searched;
            // ChapterGuid is taken from the chapter's IChapter.
            q.ChapterGuid = chap.IChapter.ProductId;
            q.PartId = chap.PartId;
            q.ChildChapter = chap;

            ObjectBaseList list = DatabaseHelper.Connector.LoadRows(q);
            if (list.Count > 0) return list[0];
            return null;
        }

        public static ObjectBase GetBaseRow(BaseChapter chap, string propertyName, object propertyValue)
        {
            ChapterElement ch = chap.IChapter as ChapterElement;

            List<FieldCondition> fields = new List<FieldCondition>();
            // Version equal to 1 limits the search to base versions within the chapter's part.
            fields.Add(new FieldCondition(Fields.Version, LogicalOperators.NONE, RelationalOperators.Equal, 1));
            fields.Add(new FieldCondition(Fields.PartId, LogicalOperators.AND, RelationalOperators.Equal, chap.PartId));

            List<PropertyCondition> properties = new List<PropertyCondition>();
            // The property type is read from the chapter element's property definition, so
            // propertyName must exist in ch.Properties; the chapter type array holds only this
            // chapter's type.
            properties.Add(new PropertyCondition(propertyName, chap.PartId, new string[] { ch.Type }, LogicalOperators.NONE, RelationalOperators.Equal, ch.Properties[propertyName].Type, propertyValue));

            List<SortCondition> sort = new List<SortCondition>();
            sort.Add(new SortCondition(Fields.CreationTime, SortOrders.ASC));

            Query q = new Query(fields.ToArray(), properties.ToArray(), null, ObjectType.Normal);
            q.ChapterGuid = chap.IChapter.ProductId;
            q.ChildChapter = chap;
            q.PartId = chap.PartId;

            ObjectBaseList list = DatabaseHelper.Connector.LoadRows(q);
            if (list.Count > 0) return list[0];
            return null;
        }

        [System.Obsolete]
        public static ObjectBase GetBaseRow(string propertyName, string chapterType, PropertyType type, object propertyValue, int partId)
        {
            // Resolves the chapter from the part id and the chapter type, then delegates to the
            // chapter-based overload.
            return GetBaseRow(Part.FindPart(partId).FindChapter(chapterType), propertyName, propertyValue);
        }

        public static ObjectBase GetObjectByCustomProperty(string propertyName, object propertyValue, PropertyType type, int partId, IDatabaseConnector connector = null)
        {
            List<FieldCondition> fields = new List<FieldCondition>();
            fields.Add(new FieldCondition(Fields.Version, LogicalOperators.NONE, RelationalOperators.Equal, 1));

            // The part filter is added only when partId is not SystemConsts.EmptyPart; with
            // EmptyPart, base versions are searched across all parts.
            if(partId != SystemConsts.EmptyPart)
                fields.Add(new FieldCondition(Fields.PartId, LogicalOperators.AND, RelationalOperators.Equal, partId));

            List<CustomPropertyCondition> properties = new List<CustomPropertyCondition>();

            // The CustomPropertyCondition constructor maps PropertyType to a query value kind; for
            // example, Integer, Double, Boolean and Long all compare as DoubleValue.
            properties.Add(new CustomPropertyCondition(propertyName, LogicalOperators.NONE,
                                                               RelationalOperators.Equal, type, propertyValue));


            List<SortCondition> sort = new List<SortCondition>();
            sort.Add(new SortCondition(Fields.CreationTime, SortOrders.ASC));

            // This Query overload takes the object type first and takes custom property conditions
            // in the second array.
            Query q = new Query(ObjectType.Normal, fields.ToArray(), properties.ToArray(), null);
            // Without a connector argument, this overload falls back to
            // DataSchema.Instance.Connector, while the chapter-id overload below uses
            // DatabaseHelper.Connector.
            if (connector == null)
                connector = DataSchema.Instance.Connector;

            // The same connector is stored on the query and used to load it.
            q.Connector = connector;
            ObjectBaseList list = connector.LoadRows(q);
            if (list.Count > 0) return list[0];
            return null;

        }

        public static ObjectBase GetObjectByCustomProperty(string propertyName, object propertyValue, PropertyType type, System.Guid chapterId, int partId, IDatabaseConnector connector = null)
        {
            List<FieldCondition> fields = new List<FieldCondition>();
            fields.Add(new FieldCondition(Fields.Version, LogicalOperators.NONE, RelationalOperators.Equal, 1));
            // Unlike the previous overload, this one always adds the part filter, together with an
            // exact ChapterId match.
            fields.Add(new FieldCondition(Fields.PartId, LogicalOperators.AND, RelationalOperators.Equal, partId));
            fields.Add(new FieldCondition(Fields.ChapterId, LogicalOperators.AND, RelationalOperators.Equal, chapterId));
            
            List<CustomPropertyCondition> properties = new List<CustomPropertyCondition>();

            properties.Add(new CustomPropertyCondition(propertyName, LogicalOperators.NONE,
                                                               RelationalOperators.Equal, type, propertyValue));


            List<SortCondition> sort = new List<SortCondition>();
            sort.Add(new SortCondition(Fields.CreationTime, SortOrders.ASC));

            Query q = new Query(ObjectType.Normal, fields.ToArray(), properties.ToArray(), null);
            if (connector == null)
                connector = DatabaseHelper.Connector;

            q.Connector = connector;
            ObjectBaseList list = connector.LoadRows(q);
            if (list.Count > 0) return list[0];
            return null;

        }

        public static ObjectBaseList GetChapterRows(BaseChapter chapter, bool includeChilds, bool baseVersions, bool showWithParent, IDatabaseConnector connector = null)
        {
            BaseChapterList chapters = new BaseChapterList();
            // With includeChilds, the child chapters come first and the chapter itself is appended
            // last, so its condition closes the OR group.
            if (includeChilds)
                chapters = chapter.GetChildChapters();
            chapters.Add(chapter);

            List<FieldCondition> fields = new List<FieldCondition>();

            // Each chapter adds one ChapterId condition: the first has NONE and sets BeginGroup,
            // later ones are ORed, and the last sets EndGroup. For chapters A, B and C this groups
            // A OR B OR C in brackets through GetStartBracket and GetEndBracket. With a single
            // chapter, one condition both opens and closes the group.
            for (int i = 0; i < chapters.Count; i++)
            {
                BaseChapter ch = chapters[i];
                LogicalOperators lo = LogicalOperators.OR;
                bool beginGroup = false;
                bool endGroup = false;
                if (i == 0)
                {
                    lo = LogicalOperators.NONE;
                    beginGroup = true;
                }
                if (i == chapters.Count - 1)
                {
                    endGroup = true;
                }
                fields.Add(new FieldCondition(Fields.ChapterId, lo, RelationalOperators.Equal, ch.ProductId, null, beginGroup, endGroup, i));
            }
            
            // These ANDed filters come after the closed group, so they apply to every chapter in
            // it and not only to the last one.
            fields.Add(new FieldCondition(Fields.PartId, LogicalOperators.AND, RelationalOperators.Equal, chapter.Config.Part.Id));
            fields.Add(new FieldCondition(Fields.TypeId, LogicalOperators.AND, RelationalOperators.Equal, DataTypes.GetTypeId(chapter.GetDataType())));

            if (baseVersions)
                fields.Add(new FieldCondition(Fields.Version, LogicalOperators.AND, RelationalOperators.Equal, 1));

            // When showWithParent is false, only rows whose ParentObjId is 0 are kept.
            if (!showWithParent)
                fields.Add(new FieldCondition(Fields.ParentObjId, LogicalOperators.AND, RelationalOperators.Equal, 0));


            Query q = new Query(fields.ToArray(), null, null, ObjectType.Normal);
            // the chapter the rows are read from (a chapter with a table of its own), as GetChapterQuery names it
            q.PartId = chapter.Part.Id;
            // ChapterGuid is set only for a Chapter, from its ChapterElement; other BaseChapter
            // kinds leave it unset.
            if (chapter is Chapter)
                q.ChapterGuid = (chapter as Chapter).ChapterElement.ProductId;

            if (connector == null) connector = DatabaseHelper.Connector;
            
            q.Connector = connector;

            return connector.LoadRows(q);
        }

        public static List<FieldCondition> GetChapterFieldConditions(BaseChapter chapter, bool includeChilds)
        {
            List<FieldCondition> fields = new List<FieldCondition>();

            BaseChapterList chapters = new BaseChapterList();
            if (includeChilds)
                chapters = chapter.GetChildChapters();

            // The chapter is inserted at index 0 so that it becomes the first, bracket-opening
            // condition.
            chapters.Insert(0, chapter);
            BaseChapterList selChapters = new BaseChapterList();

            // The main chapter is always kept, other chapters that implement IChapter but not
            // ISubChapter are skipped, and all others are kept. For example, chapter M with
            // children S (ISubChapter), C (IChapter only) and X (neither) yields M, S, X.
            for (int i = 0; i < chapters.Count; i++)
            {
                BaseChapter ch = chapters[i];

                if (ch == chapter)//Jesli dodajemy obiekt dla głownego rozdziału load item
                {
                    selChapters.Add(ch);
                }
                else if (ch is IChapter && !(ch is ISubChapter))
                {
                    continue;
                }
                else
                    selChapters.Add(ch);
            }

            // The grouping is the same as in GetChapterRows, but it runs over the filtered list,
            // with the main chapter first.
            for (int i = 0; i < selChapters.Count; i++)
            {
                BaseChapter ch = selChapters[i];
                LogicalOperators lo = LogicalOperators.OR;
                bool beginGroup = false;
                bool endGroup = false;
                if (i == 0)
                {
                    lo = LogicalOperators.NONE;
                    beginGroup = true;
                }
                if (i == selChapters.Count - 1)
                {
                    endGroup = true;
                }
                fields.Add(new FieldCondition(Fields.ChapterId, lo, RelationalOperators.Equal, ch.ProductId, null, beginGroup, endGroup, i));
            }

            // Callers append their ANDed filters after the returned group, as GetChapterQuery
            // does.
            return fields;
        }

        public static Query GetChapterQuery(BaseChapter chapter, bool includeChilds, bool baseVersions, bool showWithParent)
        {
            // Returns null before any conditions are built when the chapter has no data type,
            // because the TypeId filter below is derived from it.
            if (chapter.GetDataType() == null)
                return null;

            List<FieldCondition> fields = GetChapterFieldConditions(chapter, includeChilds);
            
            fields.Add(new FieldCondition(Fields.PartId, LogicalOperators.AND, RelationalOperators.Equal, chapter.Config.Part.Id));
            fields.Add(new FieldCondition(Fields.TypeId, LogicalOperators.AND, RelationalOperators.Equal, DataTypes.GetTypeId(chapter.GetDataType())));

            if (baseVersions)
                fields.Add(new FieldCondition(Fields.Version, LogicalOperators.AND, RelationalOperators.Equal, 1));

            if(!showWithParent)
                fields.Add(new FieldCondition(Fields.ParentObjId, LogicalOperators.AND, RelationalOperators.Equal, 0));

            // Unlike GetChapterRows, this returns the query without a connector and without
            // loading it; the caller runs it.
            Query q = new Query(fields.ToArray(), null, null, ObjectType.Normal);
            q.PartId = chapter.Part.Id;

            if (chapter is Chapter)
            {
                q.ChapterGuid = (chapter as Chapter).ChapterElement.ProductId;
                q.ChildChapter = (chapter as Chapter).ChapterElement;
            }

            return q;
        }
    }
}
