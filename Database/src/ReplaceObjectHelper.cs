/*
 * Replaces every reference to one database object with another across all chapters of the
 * configuration. The batch Replace asks the user for a replacement object and a confirmation, then
 * calls the two-row Replace for each selected row. That method moves the applicability links
 * first, then every saveable link or row property whose allowed chapters include the old object's
 * chapter, and finally marks the old object deleted. The three Get methods run the same
 * chapter-and-property scan without writing, and return the matching records with or without the
 * property name and caption.
 */
using Calculation.BaseControls;
using Calculation.Database.Service;
using Calculation.Interfaces;
using Service;
using System;
using System.Linq;

namespace Calculation.Database
{
    public class ReplaceObjectHelper
    {
        /// <summary>
        /// The wait form and message lock are set before the try and released in finally, so both
        /// are undone even when selection, the question or a row replacement throws. The picker is
        /// limited to the chapter of the first row, and the chapters of the other rows are not
        /// checked.
        /// </summary>
        public void Replace(ObjectBaseList rows)
        {
            Wait.ShowWaitForm();
            DBMessagesService.Lock(true);
            try
            {
                var newRow = API.SelectObject((rows.First as Row).ChapterElement, false, "") as Row;

                // A null result, meaning no Row was chosen, ends the method with nothing changed.
                if (newRow != null)
                {
                    // The count shown is rows.Count, which includes any row equal to the chosen
                    // object even though that row is skipped below.
                    if (IxsafenMessage.ShowQuestion($"Замена на объект '{newRow.Caption}', Обновляемое количество записей '{rows.Count}'. Обновить?") == MessageResult.Yes)
                    {
                        foreach (DBObject item in rows)
                        {
                            // Skipping the replacement itself keeps it from being redirected to
                            // itself and then marked deleted.
                            if (item.ObjectId != newRow.ObjectId)
                                Replace(item as Row, newRow);
                        }
                    }
                }
            }
            finally
            {
                DBMessagesService.Unlock();
                Wait.HideWaitForm();
            }
        }

        /// <summary>
        /// Finds links whose saveable property points at row. For every link template of every
        /// chapter element, each property that may hold row's chapter is queried. Each hit is
        /// wrapped with the property name and caption, so a link matched by two properties appears
        /// twice.
        /// </summary>
        public DataList GetPropertiesLinksList(Row row)
        {
            var newList = new DataList();

            var allChapters = row.Part.Config.AllChapters.GetAllChapters();
            var activeChapter = row.ChapterElement;

            foreach (BaseChapter item in allChapters)
            {
                if (item is ChapterElement newChapter)
                {
                    foreach (LinkTemplate chapter in newChapter.ConsistedChapters)
                    {
                        foreach (PropertyTemplate prop in chapter.Properties)
                        {
                            if (prop.Saveble && prop.PropertyChapters.Contains(activeChapter))
                            {
                                // The ? placeholder is bound to row, and the table comes from the
                                // template's parent and child chapter types: parent type A and
                                // child type B give FROM A.B filtered on Links.<property>.
                                var links = Query.CreateNormal($"SELECT * FROM {chapter.ParentChapter.Type}.{chapter.ChildChapter.Type} WHERE Links.{prop.Name} = ?", row).LoadLinks();
                                foreach (Link link in links)
                                {
                                    // DataValue is filled through dynamic members, so these three
                                    // names are resolved at run time, not checked by the compiler.
                                    dynamic newValue = new DataValue();
                                    newValue.Object = link;
                                    newValue.PropertyName = prop.Name;
                                    newValue.PropertyCaption = prop.Caption;

                                    newList.Add(newValue);
                                }
                            }
                        }
                    }
                }
            }

            return newList;
        }

        /// <summary>
        /// Same scan as GetPropertiesLinksList, but over each chapter element's own properties,
        /// querying the element table for rows whose property equals row.
        /// </summary>
        public DataList GetPropertiesRowsList(Row row)
        {
            var newList = new DataList();


            var allChapters = row.Part.Config.AllChapters.GetAllChapters();
            var activeChapter = row.ChapterElement;

            foreach (BaseChapter item in allChapters)
            {
                if (item is ChapterElement chapterElement)
                {
                    foreach (PropertyTemplate prop in chapterElement.Properties)
                    {
                        if (prop.Saveble && prop.PropertyChapters.Contains(activeChapter))
                        {
                            var rows = Query.CreateNormal($"SELECT * FROM {chapterElement.Type} WHERE {prop.Name} = ?", row).LoadRows();
                            foreach (Row queryRow in rows)
                            {
                                dynamic newValue = new DataValue();
                                newValue.Object = queryRow;
                                newValue.PropertyName = prop.Name;
                                newValue.PropertyCaption = prop.Caption;

                                newList.Add(newValue);
                            }
                        }
                    }
                }
            }

            return newList;

        }

        /// <summary>
        /// Returns the results of both scans above as plain objects without property metadata. For
        /// each chapter element, the links come first and then the rows. A record matched through
        /// several properties is added once per property.
        /// </summary>
        public DBObjectList GetPropertiesObjects(Row row)
        {
            var newList = new DBObjectList();


            var allChapters = row.Part.Config.AllChapters.GetAllChapters();
            var activeChapter = row.ChapterElement;

            foreach (BaseChapter item in allChapters)
            {
                if (item is ChapterElement newChapter)
                {
                    foreach (LinkTemplate chapter in newChapter.ConsistedChapters)
                    {
                        foreach (PropertyTemplate prop in chapter.Properties)
                        {
                            if (prop.Saveble && prop.PropertyChapters.Contains(activeChapter))
                            {
                                var links = Query.CreateNormal($"SELECT * FROM {chapter.ParentChapter.Type}.{chapter.ChildChapter.Type} WHERE Links.{prop.Name} = ?", row).LoadLinks();
                                foreach (Link link in links)
                                {
                                    newList.Add(link);
                                }
                            }
                        }
                    }

                    foreach (PropertyTemplate prop in newChapter.Properties)
                    {
                        if (prop.Saveble && prop.PropertyChapters.Contains(activeChapter))
                        {
                            var rows = Query.CreateNormal($"SELECT * FROM {newChapter.Type} WHERE {prop.Name} = ?", row).LoadRows();
                            foreach (Row queryRow in rows)
                            {
                                newList.Add(queryRow);
                            }
                        }
                    }
                }
            }

            return newList;
        }

        /// <summary>
        /// Order matters: applicability links are moved first, property references next, and oldRow
        /// is marked deleted only after everything pointing at it has been rewritten. count adds up
        /// the applicability links that saved and every property record that was rewritten.
        /// </summary>
        public void Replace(Row oldRow, Row newRow)
        {
            var allChapters = oldRow.Part.Config.AllChapters.GetAllChapters();

            LinkList applicabilities = oldRow.GetApplicabilities(IxsafenDateTime.CurrentTime);

            int count = 0;

            // Замена связей
            foreach (BaseLink item in applicabilities)
            {
                // Links that refuse modification stay on oldRow and are not counted.
                if (item.CanModify())
                {
                    // When both objects share a chapter, the existing link is retargeted in place
                    // and flagged ReplacedChildRow. No new link is created.
                    if (oldRow.ChapterElement == newRow.ChapterElement)
                    {
                        var link = item as Link;

                        link.Row = item.Row;
                        link.ChildRow = newRow;

                        link.SetFlag(LinkFlagsTemp.ReplacedChildRow);
                        link.IsChanged = true;

                        if (link.Save(false))
                        {
                            count++;
                        }
                    }
                    else
                    {
                        // When the chapters differ, a new Link is created from the same parent row
                        // and given the old flags and properties. The old link is deleted only
                        // after the new one saves, so a failed save leaves the original in place.
                        if (item.Row.CreateLink(typeof(Link), newRow) is Link newLink)
                        {
                            newLink.LinkFlags = item.LinkFlags;
                            newLink.CopyProperties(item as Link, CopyFieldsMode.Copy, true);
                            newLink.IsChanged = true;

                            if (newLink.Save(false))
                            {
                                count++;

                                item.Delete();
                            }
                        }
                    }
                }
            }

            // Замена в объектах

            var activeChapter = oldRow.ChapterElement;

            foreach (BaseChapter item in allChapters)
            {
                if (item is ChapterElement chapterElement)
                {
                    foreach (LinkTemplate chapter in chapterElement.ConsistedChapters)
                    {
                        foreach (PropertyTemplate prop in chapter.Properties)
                        {
                            if (prop.Saveble && prop.PropertyChapters.Contains(activeChapter))
                            {
                                // Same query shape as in GetPropertiesLinksList, but bound to
                                // oldRow so that each hit can be rewritten.
                                var links = Query.CreateNormal($"SELECT * FROM {chapter.ParentChapter.Type}.{chapter.ChildChapter.Type} WHERE Links.{prop.Name} = ?", oldRow).LoadLinks();
                                foreach (Link queryLink in links)
                                {
                                    // The property is set through the name indexer. Each record is
                                    // counted whether or not Save reports success.
                                    queryLink[prop.Name] = newRow;
                                    queryLink.Save(false);
                                    count++;
                                }

                                // Logs one line per table and property. The number is the count of
                                // loaded records, so it shows 0 when nothing matched.
                                API.PrintOutput($"Обновлена таблица {chapter.ParentChapter.Type}.{chapter.ChildChapter.Type} свойство {prop.Name} строк {links.Count}");
                            }
                        }
                    }

                    foreach (PropertyTemplate prop in chapterElement.Properties)
                    {
                        if (prop.Saveble && prop.PropertyChapters.Contains(activeChapter))
                        {
                            // Rows of the element table whose property holds oldRow are loaded and
                            // redirected the same way as the links above.
                            var rows = Query.CreateNormal($"SELECT * FROM {chapterElement.Type} WHERE {prop.Name} = ?", oldRow).LoadRows();
                            foreach (Row queryRow in rows)
                            {
                                queryRow[prop.Name] = newRow;
                                queryRow.Save(false);
                                count++;
                            }

                            API.PrintOutput($"Обновлена таблица {chapterElement.Type} свойство {prop.Name} строк {rows.Count}");
                        }
                    }
                }
            }

            // oldRow is flagged MarkDeleted and saved rather than passed to Delete, unlike the
            // replaced links above.
            oldRow.SetFlag(ObjectFlags.MarkDeleted);
            oldRow.Save(false);

            // Reports the total: links saved plus property records rewritten.
            API.PrintOutput("Обновлено " + count + " строк", EventResult.None, "", null);
        }
    }
}
