/*
 * Turns a template document and its data tables into a filled, paginated report document. Generate
 * drives the whole run. It copies template pages into the doc field and fills data tables row by
 * row through GenerateTable and CreateChildTable. It then removes filler rows and moves
 * overflowing rows onto following or new pages with Distribute2. Last, it appends trailing
 * template pages, refills main-table values, pads tables with filler rows and merges equal cells.
 * The doc and docTemplate fields are set by Generate and read by every helper, so the public
 * DistributeOld and Distribute1 work on the document of the last Generate call. Each generated
 * item keeps its template item's Id in TemplateId, and all FindByTemplateId and
 * docTemplate.FindById lookups depend on that link.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Reports.Plugin;
using QuadeDor.Items;

namespace QuadeDor
{
    /// <summary>
    /// Holds state for one generation at a time: doc and docTemplate are overwritten by each
    /// Generate call.
    /// </summary>
    public class ReportGenerator
    {
        /// <summary>
        /// Optional hook target; when it is null, Generate skips BeforeDistributeDocument and
        /// continues.
        /// </summary>
        BaseReport report;
        /// <summary>
        /// Output document under construction; every private helper reads and changes it, so it
        /// must be set by Generate first.
        /// </summary>
        DocumentItem doc;
        /// <summary>
        /// Source template kept unchanged; GenerateTable, CreateChildTable and CreateNewPage look
        /// up template rows, tables and pages in it.
        /// </summary>
        DocumentItem docTemplate;

        /// <summary>
        /// The report may be null; Generate checks before calling it.
        /// </summary>
        public ReportGenerator(BaseReport report)
        {
            this.report = report;
        }

        /// <summary>
        /// Order matters: tables are generated before distribution, filler rows are removed before
        /// distribution and re-added after it, and main data is filled twice so that pages created
        /// in between also get values.
        /// </summary>
        public DocumentItem Generate(DocumentItem template)
        {
            // The output starts as a clone of the template document and receives its pages from
            // the loops below, while doc.Template records the source on the output.
            doc = template.Clone(false) as DocumentItem;
            docTemplate = template;
            doc.Template = template;

            // Position in template.Items where the next page search starts; it moves past each
            // page copied for a table, so this loop never copies the same template page twice.
            int pageIndex = 0;
            foreach (Table t in template.Tables)
            {
                PageItem curPage = null;
                // A page already generated for an earlier table is reused when it holds a data
                // table of this name; the first such page wins.
                for (int p = 0; p < doc.Items.Count; p++)
                {
                    PageItem page = doc.Items[p] as PageItem;
                    TableItem fTable = page.FindDataTable(t.Name);
                    if (fTable != null)
                    {
                        curPage = page;
                        break;
                    }
                }
                // No generated page holds the table yet, so template pages are copied in order
                // from pageIndex until the page holding it is copied.
                if (curPage == null)
                {
                    for (int pageT = pageIndex; pageT < template.Items.Count; pageT++)
                    {
                        PageItem copyPage = template.Items[pageT] as PageItem;
                        if (!copyPage.Visible) continue;
                        // Pages with a nonzero Count are copied even when they lack the table. For
                        // example, with template pages A (Count 1) and B (Count 0, holds T), A is
                        // copied and scanning goes on, then B is copied and the scan stops with
                        // pageIndex 2.
                        if ((copyPage.Count != 0 || copyPage.FindDataTable(t.Name) != null))
                        {
                            PageItem p = CreatePage(copyPage, false);
                            doc.AddItem(p);
                            curPage = p;
                            pageIndex = pageT + 1;
                            if (copyPage.FindDataTable(t.Name) != null) 
                                break;
                        }
                        // A visible page with Count 0 ends the scan whether or not it held the
                        // table, so curPage may be an earlier copied page without the table.
                        if (copyPage.Count == 0) break;
                    }

                }
                // Generation needs the table to exist on the chosen page, which also means
                // GenerateTable can rely on page.FindDataTable returning a table.
                if (curPage != null && curPage.FindDataTable(t.Name) != null)
                    GenerateTable(t, doc, curPage);
            }

            // Filler rows are taken out before distribution so they add no height when rows are
            // measured; FillAutoCreateRows recreates them once layout is final.
            CleanAutoCreateRows();
            FillMainData(template);

            // The hook sees the filled document before any row is moved between pages.
            if (report != null)
                report.BeforeDistributeDocument(doc);

            this.Distribute2();

            // Once set, createPage stays true, so every later visible page is appended as well.
            // For example, template pages P0 (Count 0), P1 (Count 2), P2 (Count 0): at P1 the flag
            // turns on and P1 is copied, then P2 is copied too.
            bool createPage = false;
            // Starts at 1 because each page is compared with the previous template page, which may
            // itself be invisible.
            for (int pageNum = 1; pageNum < template.Items.Count; pageNum++)
            {
                PageItem copyPage = template.Items[pageNum] as PageItem;
                if (!copyPage.Visible) continue;
                PageItem copyPrevPage = template.Items[pageNum-1] as PageItem;
                if ((copyPage.Count != 0 && copyPrevPage.Count == 0))
                {
                    createPage = true;
                }
                if (createPage)
                {
                    PageItem p = CreatePage(copyPage, false);
                    doc.AddItem(p);
                }
            }

            // Second pass reaches cells on pages that distribution and the trailing loop have
            // added since the first pass.
            FillMainData(template);
            // Padding needs final row positions, so it follows distribution and the appended
            // pages.
            this.FillAutoCreateRows();
            // Merging runs after all values are set, because equal cells can only be detected once
            // they hold their data.
            MergeCells();
            doc.UpdateLayout();

            return doc;
        }

        /// <summary>
        /// Writes main-table values into every matching data cell of the whole doc. Each table row
        /// overwrites the previous one, so with two rows the cells end up showing the second row. A
        /// null MainTable leaves the document unchanged.
        /// </summary>
        private void FillMainData(DocumentItem template)
        {
            if (template.MainTable != null)
            {
                // Rows are walked in order and each row writes to the same cells, which is why the
                // last row's values remain.
                foreach (TableRow row in template.MainTable.Rows)
                {
                    foreach (TableColumn col in template.MainTable.Columns)
                    {
                        BaseItemsList list = doc.FindDataCells(template.MainTable.Name, col.Name);
                        foreach (BaseItem item in list)
                        {
                            if (item != null) item.SetDataValue(row[col.Name]);
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// Walks every descendant of doc and lets each table merge its own equal cells.
        /// </summary>
        private void MergeCells()
        {
            foreach (BaseItem item in doc.AllChilds)
            {
                TableItem table = item as TableItem;
                if (table != null)
                {
                    table.MergeSameCells();
                }
            }
        }

        /// <summary>
        /// Layout runs before distribution so Bottom values are current, and again after it so
        /// moved rows get their final positions.
        /// </summary>
        public void DistributeOld()
        {
            this.doc.UpdateLayout();
            DistributeOld(this.doc);
            this.doc.UpdateLayout();
        }

        /// <summary>
        /// Returns the group of rows that must stay on one page: the row's own non-crop rows, then
        /// following rows of the list while the current row has DontCropAfter. For example, items
        /// r0 (DontCropAfter), r1 (DontCropAfter), r2 with index 0 give r0's group plus r1 and r2,
        /// and the chain ends at r2.
        /// </summary>
        private List<TableRowItem> GetNoneCropItems(TableRowItem row, BaseItemsList items, int index)
        {
            List<TableRowItem> res = row.GetNoneCropRows();
            TableRowItem curRow = row;
            // The chain continues from the row just read, so a row of another main table that has
            // DontCropAfter keeps the chain going without being added.
            while (curRow.DontCropAfter)
            {
                index++;
                if (index >= items.Count) break;
                curRow = items[index] as TableRowItem;
                // в данном случае будут отображены строки из разных таблиц
                if (curRow.MainTable != row.MainTable) continue;
                if (!res.Contains(curRow))
                    res.Add(curRow);
            }

            return res;
        }

        /// <summary>
        /// Distributes only the top-level data tables of the first page. For each row from
        /// GetChildRows, its keep-together group is checked against the current target table's
        /// bottom, and the row is moved to a following table when the group does not fit.
        /// </summary>
        public void Distribute1()
        {
            this.doc.CheckIdRecursive();
            this.doc.UpdateLayout();
            if (doc.Items.Count > 0)
            {
                foreach (var pageChild in doc.Items[0].Items)
                {
                    TableItem rootT = pageChild as TableItem;
                    if (rootT == null) continue;
                    TableItem curTable = rootT;
                    // Only data tables are distributed; other tables on the page are left as they
                    // are.
                    if (!rootT.IsDataTable) continue;
                    BaseItemsList items = new BaseItemsList();
                    GetChildRows(rootT, out items);
                    int rowIndex = 0;
                    foreach (TableRowItem rowItem in items)
                    {
                        // A Variant row whose nested tables produced rows comes before those rows
                        // in the list; zeroing its height leaves only the nested rows to be
                        // measured.
                        if (rowItem != null && rowItem.FlagExist(DistributeFlags.HasChildRows))
                        {
                            rowItem.Height = 0;
                        }

                        bool pushNxTable = false;
                        // The limit is the bottom of the outermost data table, which nested rows
                        // must also stay above.
                        curTable.Bottom = curTable.TopDataTable.Bottom;
                        List<TableRowItem> rows = GetNoneCropItems(rowItem, items, rowIndex);
                        // Only the last row of the group is tested, because the whole group has to
                        // end above the limit.
                        if (rows[rows.Count - 1].Bottom > curTable.Bottom) pushNxTable = true;
                        PageItem rowPage = (rowItem.Parent as PageElementItem).Page;
                        // Once earlier rows moved to another page, curTable points there, and the
                        // rows still in the original table are tested against that target instead.
                        if (!((rowItem.Parent as PageElementItem).Page == curTable.Page))
                        {
                            // createNew is true for the first row of its parent table, so the
                            // nested table chain is built anew for it on the target page.
                            curTable = GetTable(curTable.Page, (rowItem.Parent as TableItem), (rowItem.Parent as TableItem).TableName, rowItem.Index == 0);
                            if (curTable.TopDataTable != null)
                            {
                                curTable.TopDataTable.UpdateLayout();
                                curTable.Bottom = curTable.TopDataTable.Bottom;
                            }
                            if (!curTable.CanAddRows(rows)) pushNxTable = true;
                            else pushNxTable = false;
                        }
                        if (pushNxTable)
                        {
                            bool added = false;
                            // Caps the search at the page count plus two, counted before any page
                            // is added; with 3 pages, up to 6 tables are tried.
                            int cnt = doc.Items.Count + 2;
                            int curC = 0;
                            while (!added && (curC <= cnt))
                            {
                                curTable = GetNextTable(curTable.Page, (rowItem.Parent as TableItem), (rowItem.Parent as TableItem).TableName, true);
                                // Returning here ends the whole distribution and also skips the
                                // final UpdateLayout.
                                if (curTable == null) return;
                                if (curTable.TopDataTable != null)
                                {
                                    curTable.TopDataTable.UpdateLayout();
                                    curTable.Bottom = curTable.TopDataTable.Bottom;
                                }
                                if (!curTable.CanAddRows(rows)) added = false;
                                else added = true;
                                curC++;
                            }
                            // Marks the target so that DistributeOld returns early if it reaches
                            // this table.
                            curTable.Distributed = true;
                        }
                        // Rows that fit and are still on the target's page stay where they are;
                        // all others are appended to curTable and its rows are re-laid out.
                        if (pushNxTable || !((rowItem.Parent as PageElementItem).Page == curTable.Page))
                        {
                            curTable.AddItem(rowItem);
                            curTable.UpdateRows(true);
                        }
                        rowIndex++;
                    }
                }
            }

            doc.UpdateLayout();
        }

        /// <summary>
        /// Collects rows depth-first. A DontCrop table yields nothing. A Variant row is listed
        /// before its nested rows and is flagged when it has any. A non-Variant row is listed only
        /// when nothing below it was listed. For example, table T with Variant row R holding nested
        /// rows n1 and n2 gives R, n1, n2; without Variant it gives n1, n2.
        /// </summary>
        private void GetChildRows(BaseItem item, out BaseItemsList items)
        {
            items = new BaseItemsList();
            // Rows of a DontCrop table are not listed, so such a table moves only as part of its
            // parent row.
            if (item is TableItem && (item as TableItem).DontCrop) return;
            bool hasChilds = false;

            // Setting hasChilds here keeps the leaf rule at the end from listing this row a second
            // time.
            if (item is TableRowItem && (item as TableRowItem).Variant)
            {
                items.Add(item);
                hasChilds = true;
            }

            foreach (BaseItem it in item.Items)
            {
                BaseItemsList list = null;
                GetChildRows(it, out list);
                if (list.Count > 0)
                {
                    hasChilds = true;
                    items.AddRange(list);
                    // The flag tells both distribution passes that this row only groups nested
                    // rows and takes no height itself.
                    if (item is TableRowItem && (item as TableRowItem).Variant)
                    {
                        (item as TableRowItem).SetFlag(DistributeFlags.HasChildRows);
                    }
                }
            }

            // A row with nothing listed below it is a leaf, and leaves are the units that get
            // moved.
            if (!hasChilds && item is TableRowItem) 
            {  
                items.Add(item); 
            }
        }

        // данный способ распределяет хлопотно и неэффективно
        public void DistributeOld(BaseItem item)
        {
            // Recursive variant of distribution. Non-table items pass the call on to their
            // children, and tables distribute their rows one by one after distributing the tables
            // nested in each row. Tables already marked Distributed are skipped.
            if (item.Distributed) return;
            TableItem table = item as TableItem;
            TableItem curTable = table;
            if (table != null)
            {
                // данный код эмулирует итератор. Из-за того, что данные могут меняться 
                // при распределении перебор производим не так как все!!!
                List<BaseItem> items = new List<BaseItem>();
                items.AddRange(table.Items);
                table.UpdateLayout();
                // Rows of a DontCrop table are never split across tables; the table is only laid
                // out.
                if (!table.DontCrop)
                {
                    for (int i = 0; i < items.Count; i++)
                    {
                        TableRowItem row = items[i] as TableRowItem;

                        // Nested tables in the row are distributed first, so the row's height
                        // reflects its final content before it is measured.
                        DistributeOld(row);
                        table.UpdateLayout();
                        curTable.Bottom = curTable.TopDataTable.Bottom; 
                        float bottom = row.Bottom;
                        List<TableRowItem> rows = row.GetNoneCropRows();
                        bool createPage = false;
                        if (rows[rows.Count - 1].Bottom > curTable.Bottom) createPage = true;
                        // After the first move, curTable differs from the row's parent, so
                        // CanAddRows decides whether the remaining rows fit in that target.
                        if (!(row.Parent == curTable))
                        {
                            if (!curTable.CanAddRows(rows)) createPage = true;
                            else createPage = false;
                        }
                        if (createPage)
                        {
                            bool added = false;
                            // Same limit as in Distribute1: the page count plus two, counted
                            // before new pages are made.
                            int cnt = item.Document.Items.Count + 2;
                            int curC = 0;
                            while (!added && (curC <= cnt))
                            {
                                curTable = GetNextTable(curTable.Page, table, table.TableName, true);
                                // Returning stops this table without the final layout of curTable;
                                // rows not yet visited stay in the original table.
                                if (curTable == null) return;
                                if (curTable.TopDataTable != null)
                                {
                                    curTable.TopDataTable.UpdateLayout();
                                    curTable.Bottom = curTable.TopDataTable.Bottom;
                                }
                                if (!curTable.CanAddRows(rows)) added = false;
                                else added = true;
                                curC++;
                            }
                            curTable.Distributed = true;
                        }
                        if (createPage || !(row.Parent == curTable))
                        {
                            curTable.AddItem(row);
                            curTable.UpdateRows(true);
                        }
                    }
                }

                // Only the last target table is laid out here; earlier targets were updated by
                // UpdateRows as rows were added.
                curTable.UpdateLayout();
            }
            else
            {
                // Count is read on each pass, so children added during recursion are also visited.
                for (int i = 0; i < item.Items.Count; i++)
                {
                    BaseItem child = item.Items[i];
                    this.DistributeOld(child);
                }
            }
        }

        /// <summary>
        /// Finds the last page, searching backwards, that holds the top data table. It aligns that
        /// table's columns with the template, then returns the nested table by name, or builds the
        /// missing ancestor chain on curPage and returns curTable's copy there. It returns null
        /// when no page holds the top table.
        /// </summary>
        private TableItem GetTable(PageItem curPage, TableItem curTable, string tableName, bool createNew)
        {
            TableItem curPageTable = null;
            // Searching from the last page means the most recently added continuation page is
            // preferred.
            for (int i = doc.Items.Count - 1; i >= 0; i--)
            {
                curPageTable = doc.Items[i].FindLastDataTable(curTable.TableData.TopDataTable.TableName);
                if (curPageTable != null) break;
            }
            if (curPageTable == null) return null;
            // Columns are rebuilt only when their number differs. For example, 3 columns against 4
            // in the template are cleared and replaced by 4 clones; equal counts are kept even if
            // widths differ.
            if (curPageTable.Columns.Count != curTable.TableData.TopDataTable.Columns.Count)
            {
                curPageTable.Columns.Clear();
                foreach (TableColumnItem col in curTable.TableData.TopDataTable.Columns)
                {
                    curPageTable.AddColumn(col.Clone() as TableColumnItem);
                }
            }

            TableItem t = curPageTable.FindLastDataTable(curTable.TableName);
            // An existing nested table is reused only when createNew is false; otherwise the chain
            // is rebuilt and the copy is looked up by TemplateId.
            if (t != null && !createNew)
            {
                return t;
            }
            else
            {
                TableItem topTable = curTable.TopDataTable;
                BaseItemsList list = curTable.GetParents(topTable);

                TableItem pageG = curPage.FindDataTable(topTable.TableName);
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    RectangleItem parentTable = list[i] as RectangleItem;
                    BaseItem tableToPageR = curPage.FindByTemplateId(parentTable.TemplateId);
                    // The parent's copy on curPage is the place to attach a missing ancestor; when
                    // the parent is the template's top data table itself, the table found above
                    // serves instead.
                    BaseItem lastPageScope = curPage.FindByTemplateId(parentTable.Parent.TemplateId);
                    if (lastPageScope == null && parentTable.Parent.TemplateId == curTable.TableData.TopDataTable.TemplateId)
                    {
                        lastPageScope = curPageTable;
                    }
                    // Only ancestors missing from curPage are cloned, and only when there is
                    // something to attach them to.
                    if (tableToPageR == null && lastPageScope != null)
                    {
                        // Cloning from the ancestor's template with distributeClone true copies
                        // its structure but no rows of nested data tables, so moved rows arrive in
                        // empty tables.
                        RectangleItem cloneTable = this.CreateClone(parentTable.Template, true) as RectangleItem;
                        lastPageScope.AddItem(cloneTable);
                    }
                }

                // The result is null when no table with curTable's TemplateId exists on curPage
                // after building.
                BaseItem i2T = curPage.FindByTemplateId(curTable.TemplateId);
                return i2T as TableItem;
            }
        }

        /// <summary>
        /// Like GetTable, but builds on the following page, creates that page when needed, and also
        /// copies data parameters onto the cloned ancestors.
        /// </summary>
        private TableItem GetNextTable(PageItem curPage, TableItem curTable, string tableName, bool createPage)
        {
            // With createPage true and no following page, CreateNewPage inserts one right after
            // curPage.
            PageItem nextPage = curPage.NextPage;
            if (nextPage == null & createPage)
            {
                nextPage = this.CreateNewPage(curPage);
            }

            TableItem curPageTable = null;
            for (int i = doc.Items.Count - 1; i >= 0; i--)
            {
                curPageTable = doc.Items[i].FindDataTable(curTable.TableData.TopDataTable.TableName);
                if (curPageTable != null) break;
            }
            if (curPageTable == null) return null;

            // A nested table already inside the found top table is returned as is, even when it
            // sits on a page other than nextPage.
            TableItem t = curPageTable.FindDataTable(curTable.TableName);
            if (t != null)
            {
                return t;
            }
            else
            {
                TableItem topTable = curTable.TopDataTable;
                BaseItemsList list = curTable.GetParents(topTable);

                TableItem nextPageG = nextPage.FindDataTable(topTable.TableName);
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    RectangleItem parentTable = list[i] as RectangleItem;
                    BaseItem tableToPageR = nextPage.FindByTemplateId(parentTable.TemplateId);
                    BaseItem lastPageScope = nextPage.FindByTemplateId(parentTable.Parent.TemplateId);
                    if (lastPageScope == null && parentTable.Parent.TemplateId == curTable.TableData.TopDataTable.TemplateId)
                    {
                        lastPageScope = curPageTable;
                    }
                    if (tableToPageR == null && lastPageScope != null)
                    {
                        RectangleItem cloneTable = this.CreateClone(parentTable.Template, true) as RectangleItem;
                        lastPageScope.AddItem(cloneTable);
                        // The clone and each direct child with a matching template id receive the
                        // original's data parameters; deeper descendants are not matched.
                        cloneTable.CopyDataParams(parentTable);

                        foreach (var itemc in cloneTable.Items)
                        {
                            BaseItem itemp = parentTable.Items.Find(x => x.TemplateId == itemc.TemplateId);
                            if (itemp != null) itemc.CopyDataParams(itemp);
                        }
                    }
                }

                BaseItem i2T = nextPage.FindByTemplateId(curTable.TemplateId);
                return i2T as TableItem;
            }
        }

        /// <summary>
        /// The new page is cloned from the template of the current page, or from the first template
        /// page when the current page has no template. A template whose Count is 1 is swapped for
        /// the page after it, if any, so a continuation page does not repeat that page. The new page is
        /// inserted right after the current page.
        /// </summary>
        private PageItem CreateNewPage(PageItem curPage)
        {
            PageItem templatePage = this.docTemplate.FindById(curPage.TemplateId) as PageItem;
            if (templatePage == null)
            {
                templatePage = this.docTemplate.Items[0] as PageItem;
            }
            if (templatePage.Count == 1 && templatePage.NextPage != null)
            {
                templatePage = templatePage.NextPage;
            }
            PageItem newPage = this.CreatePage(templatePage, true);
            doc.InsertItem(newPage, curPage.Index + 1);
            return newPage;

        }

        /// <summary>
        /// Fills the page's data table from t in three parts: template rows before the first
        /// variant are copied once, one variant clone is made per data row, and rows after the last
        /// variant are copied once. For example, source rows H, V1, V2, F give H, one V clone per
        /// data row, then F.
        /// </summary>
        private void GenerateTable(Table t, BaseItem parent, PageItem page)
        {
            // Generate calls this only when the page holds the table, so i is set.
            TableItem i = page.FindDataTable(t.Name);
            TableItem sourceTable = docTemplate.FindDataTable(t.Name);
            if (sourceTable == null) return;
            BaseItemsList variants = sourceTable.Variants;

            // Without variants, both bounds equal the row count: every source row is copied as a
            // leading row and the trailing loop does nothing. With variants, non-variant rows
            // lying between the first and last variant are not copied.
            int varBeginIndex = 0;
            int varEndIndex = sourceTable.Items.Count;
            varBeginIndex = varEndIndex;
            if (variants.Count > 0)
            {
                varBeginIndex = variants[0].Index;
                varEndIndex = variants[variants.Count - 1].Index;
            }
            i.DataTable = t;
            for (int curIndex = 0; curIndex < varBeginIndex; curIndex++)
            {
                BaseItem clone = this.CreateClone(sourceTable.Items[curIndex], false);
                i.AddItem(clone);
                (clone as TableRowItem).MainTableId = i.Id;
            }

            if (variants.Count > 0)
            {
                foreach (TableRow row in t.Rows)
                {
                    BaseItem current = variants[0];
                    // A non-empty VariantName picks the template row by Id first, then by name; an
                    // empty name uses the first variant.
                    if (row.VariantName != string.Empty)
                    {
                        current = sourceTable.FindById(row.VariantName);
                        if (current == null) current = sourceTable.FindFirstByName(row.VariantName);
                    }
                    // A data row whose variant name matches nothing produces no output row.
                    if (current == null) continue;
                    BaseItem newRow = this.CreateClone(current, false);
                    TableRowItem rItem = newRow as TableRowItem;
                    (newRow as TableRowItem).MainTableId = i.Id;
                    i.AddItem(newRow);

                    if (newRow is TableRowItem) (newRow as TableRowItem).DataRow = row;

                    // Every cell bound to this table and column inside the new row is filled:
                    // nested Table values build a child table, and other values are set directly.
                    foreach (TableColumn col in t.Columns)
                    {
                        BaseItemsList list = newRow.FindDataCells(t.Name, col.Name);
                        foreach (BaseItem cell in list)
                        {
                            if (cell != null)
                            {
                                if (row[col.Name] != null && row[col.Name].Value is Table)
                                {
                                    if (cell is BaseTextItem)
                                    {
                                        (cell as BaseTextItem).SetMaskedText((row[col.Name].Value as Table).Text);
                                    }
                                    // A text cell only gets the masked text, because the TableItem
                                    // cast gives null and CreateChildTable returns false for it.
                                    // The call may reassign i through its ref parameter.
                                    this.CreateChildTable(ref i, (cell as TableItem), (newRow as TableRowItem), ref page, row[col.Name].Value as Table, true);
                                }
                                else if (row[col.Name] != null && row[col.Name].Value is System.Array)
                                {
                                    this.CreateArrayTable();
                                }
                                else
                                {
                                    cell.SetDataValue(row[col.Name]);
                                }
                            }
                        }
                    }
                }
            }
            // Starting after the last variant index copies only the footer rows.
            for (int curIndex = varEndIndex + 1; curIndex < sourceTable.Items.Count; curIndex++)
            {
                BaseItem clone = this.CreateClone(sourceTable.Items[curIndex], false);
                (clone as TableRowItem).MainTableId = i.Id;
                i.AddItem(clone);
            }

            // Re-lays out the rows once after all clones are added, rather than after each row.
            i.UpdateRows(true);
        }

        private bool CreateArrayTable()
        {
            return true;
        }

        /// <summary>
        /// Fills the nested table insTable from t. Vertical tables get rows just as in
        /// GenerateTable. Horizontal tables get one column per data row and wrap into a new band of
        /// rows when the next column would pass insTable.Right. It returns false when insTable or
        /// the source table is missing.
        /// </summary>
        private bool CreateChildTable(ref TableItem table, TableItem insTable, TableRowItem parentRow, ref PageItem page, Table t, bool createPage)
        {
            if (insTable == null) return false;
            insTable.Bottom = table.Bottom;
            TableItem sourceTable = null;
            // The source is looked up under the template of the parent row first, then under the
            // outer table's template, then anywhere in the template document.
            if (parentRow != null) sourceTable = docTemplate.FindById(parentRow.TemplateId).FindDataTable(t.Name);
            else
            {
                sourceTable = docTemplate.FindById(table.TemplateId).FindDataTable(t.Name);
            }
            // Fallback for sources that are not found under the row's or table's template item.
            if (sourceTable == null) sourceTable = docTemplate.FindDataTable(t.Name);
            if (sourceTable == null) return false;
            // Rows are generated vertically unless the table is marked horizontal.
            if (!insTable.HorizontalTable)
            {
                BaseItemsList variants = sourceTable.Variants;

                int varBeginIndex = 0;
                int varEndIndex = sourceTable.Items.Count;
                varBeginIndex = varEndIndex;
                if (variants.Count > 0)
                {
                    varBeginIndex = variants[0].Index;
                    varEndIndex = variants[variants.Count - 1].Index;
                }
                insTable.DataTable = t;
                for (int curIndex = 0; curIndex < varBeginIndex; curIndex++)
                {
                    BaseItem clone = this.CreateClone(sourceTable.Items[curIndex], false);
                    (clone as TableRowItem).MainTableId = table.Id;
                    insTable.AddItem(clone);
                }

                if (variants.Count > 0)
                {
                    foreach (TableRow row in t.Rows)
                    {
                        BaseItem current = variants[0];
                        if (row.VariantName != string.Empty)
                        {
                            current = sourceTable.FindById(row.VariantName);
                            if (current == null) current = sourceTable.FindFirstByName(row.VariantName);
                        }
                        if (current == null) continue;
                        BaseItem newRow = this.CreateClone(current, false);
                        (newRow as TableRowItem).MainTableId = table.Id;

                        if (newRow is TableRowItem) (newRow as TableRowItem).DataRow = row;

                        insTable.AddItem(newRow);

                        foreach (TableColumn col in t.Columns)
                        {
                            BaseItemsList list = newRow.FindDataCells(t.Name, col.Name);
                            foreach (BaseItem cell in list)
                            {
                                if (cell != null)
                                {
                                    if (row[col.Name] != null && row[col.Name].Value is Table)
                                    {
                                        if (cell is BaseTextItem)
                                        {
                                            (cell as BaseTextItem).SetMaskedText((row[col.Name].Value as Table).Text);
                                        }
                                        this.CreateChildTable(ref table, (cell as TableItem), (newRow as TableRowItem), ref page, row[col.Name].Value as Table, true);
                                    }
                                    else if (row[col.Name] != null && row[col.Name].Value is System.Array)
                                    {
                                        this.CreateArrayTable();
                                    }
                                    else
                                    {
                                        cell.SetDataValue(row[col.Name]);
                                    }
                                }
                            }
                        }
                    }
                }
                for (int curIndex = varEndIndex + 1; curIndex < sourceTable.Items.Count; curIndex++)
                {
                    BaseItem clone = this.CreateClone(sourceTable.Items[curIndex], false);
                    (clone as TableRowItem).MainTableId = table.Id;
                    insTable.AddItem(clone);
                }
                // The caller's table becomes the ancestor of insTable with table's TemplateId,
                // because table is passed by ref.
                table = (insTable.FindParent(table.TemplateId)) as TableItem;
            }
            else //кроссдата
            {
                // In the horizontal case the variants are columns: each data row adds the cells of
                // one variant column across the template's rows.
                List<TableColumnItem> variants = sourceTable.VariantColumns;

                int varBeginIndex = 0;
                int varEndIndex = sourceTable.Columns.Count;
                varBeginIndex = varEndIndex;
                if (variants.Count > 0)
                {
                    varBeginIndex = variants[0].Index;
                    varEndIndex = variants[variants.Count - 1].Index;
                }
                insTable.DataTable = t;

                // Clears the cells of the first template-row-count rows of insTable so columns can
                // be rebuilt below from the template.
                for (int i = 0; i < sourceTable.ItemsCount; i++)
                {
                    insTable.Items[i].Items.Clear();

                }

                // Leading fixed columns: each column is cloned once, and one cell per template row
                // is inserted at that column's index.
                for (int curIndex = 0; curIndex < varBeginIndex; curIndex++)
                {
                    TableColumnItem col = sourceTable.Columns[curIndex].Clone() as TableColumnItem;
                    insTable.AddColumn(col);
                    for (int i = 0; i < sourceTable.ItemsCount; i++)
                    {
                        BaseItem cell = sourceTable.Items[i].Items[curIndex];
                        TableCellItem clone = this.CreateClone(cell, false) as TableCellItem;
                        clone.Column = col;
                        insTable.Items[i].InsertItem(clone, col.Index);
                    }
                }

                if (variants.Count > 0)
                {
                    // curRowIndex is the first row of the current band; curColIndex is the index
                    // of the column reused in bands after the first.
                    int curRowIndex = 0;
                    int curColIndex = 0;
                    foreach (TableRow row in t.Rows)
                    {
                        TableColumnItem current = variants[0];
                        if (row.VariantName != string.Empty)
                        {
                            current = sourceTable.FindVariantColumn(row.VariantName);
                        }
                        if (current == null)
                        {
                            continue;
                        }
                        int rowCnt = sourceTable.ItemsCount;
                        // The new column starts at the right edge of the last cell in the band's
                        // first row, or at the table's left edge when that row is empty.
                        RectangleItem lastCell = insTable.Items[curRowIndex].Items.Count > 0 ? insTable.Items[curRowIndex].Items.Last() as RectangleItem : null;
                        TableColumnItem col = null;
                        float newLeft = insTable.Left;

                        if (lastCell != null)
                        {
                            newLeft = lastCell.Right;
                        }

                        // Wraps when the column would pass the right edge. For example, with Left
                        // 0, Right 100, a lead column ending at 30 and width 40, the first data
                        // column fits at 30 to 70. The second gives 110 and opens a band rowCnt
                        // rows lower.
                        if (lastCell != null && lastCell.Right + current.Width > insTable.Right)
                        {
                            curRowIndex += rowCnt;
                            curColIndex = varEndIndex;
                        }
                        else
                        {
                            curColIndex++;
                        }

                        

                        if (curRowIndex == 0)
                        {
                            col = current.Clone() as TableColumnItem;
                            insTable.AddColumn(col);
                        }
                        else
                        {
                            // Band rows are created from the template rows and emptied only when a
                            // band starts, and the left edge is reset for them.
                            if (curColIndex == varEndIndex)
                            {
                                newLeft = insTable.Left;

                                for (int i = 0; i < sourceTable.ItemsCount; i++)
                                {
                                    TableRowItem newRow = sourceTable.Items[i].CreateFromTemplate() as TableRowItem;
                                    insTable.AddRow(newRow);
                                    insTable.Items[curRowIndex + i].Items.Clear();
                                }
                            }
                            // Later bands reuse columns created in the first band by index instead
                            // of adding new ones.
                            col = insTable.Columns[curColIndex];

                            
                        }

                        // Cells come from the chosen variant column of each template row and are
                        // placed at newLeft in the current band.
                        for (int i = 0; i < sourceTable.ItemsCount; i++)
                        {
                            BaseItem cell = sourceTable.Items[i].Items[current.Index];
                            TableCellItem clone = this.CreateClone(cell, false) as TableCellItem;
                            clone.Column = col;
                            clone.Left = newLeft;
                            insTable.Items[curRowIndex + i].InsertItem(clone, col.Index);
                            
                        }

                        // Cells and rows are re-laid out before filling, so the nested tables
                        // created below start from current positions.
                        insTable.UpdateCells();
                        insTable.UpdateRows(false);
                        // Only the cells of the newly placed column in the current band are
                        // filled; nested tables are built with no parent row, so their source is
                        // looked up under the outer table's template.
                        foreach (TableColumn tCol in t.Columns)
                        {
                            for (int i = 0; i < sourceTable.ItemsCount; i++)
                            {
                                BaseItemsList list = insTable.Items[curRowIndex + i].Items[col.Index].FindDataCells(t.Name, tCol.Name);
                                foreach (BaseItem cell in list)
                                {
                                    if (cell != null)
                                    {
                                        if (row[tCol.Name] != null && row[tCol.Name].Value is Table)
                                        {
                                            // With a null parent row, CreateChildTable looks up
                                            // the source table under the outer table's template.
                                            this.CreateChildTable(ref table, (cell as TableItem), null, ref page, row[tCol.Name].Value as Table, true);
                                        }
                                        else if (row[tCol.Name] != null && row[tCol.Name].Value is System.Array)
                                        {
                                            this.CreateArrayTable();
                                        }
                                        else
                                        {
                                            cell.SetDataValue(row[tCol.Name]);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Trailing columns after the last variant are added to the first band's rows only.
                for (int curIndex = varEndIndex + 1; curIndex < sourceTable.Columns.Count; curIndex++)
                {
                    TableColumnItem col = sourceTable.Columns[curIndex].Clone() as TableColumnItem;
                    insTable.AddColumn(col);
                    for (int i = 0; i < sourceTable.ItemsCount; i++)
                    {
                        BaseItem cell = sourceTable.Items[i].Items[curIndex];
                        TableCellItem clone = this.CreateClone(cell, false) as TableCellItem;
                        clone.Column = col;
                        insTable.Items[i].InsertItem(clone, col.Index);
                    }
                }
                // As in the vertical case, the caller's table is reassigned through ref to
                // insTable's matching ancestor.
                table = (insTable.FindParent(table.TemplateId)) as TableItem;
            }
            return true;
        }

        /// <summary>
        /// Adds one row to table if it fits, otherwise to the next table from GetNextTable, and
        /// updates table and page through ref. It returns false when no next table exists.
        /// </summary>
        private bool AddToTable1(ref TableItem table, TableRowItem row, ref PageItem page, Table t, bool createPage)
        {
            // The saved bottom is written back after UpdateRows, so added rows do not move the
            // limit; when the row went to a next table, that table receives the first table's
            // bottom.
            float topBottom = table.Bottom;
            if (table.CanAddRow(row))
                table.AddItem(row);
            else
            {
                TableItem newTable = this.GetNextTable(page, table, t.Name, createPage);
                if (newTable != null)
                {
                    table = newTable;
                    table.AddItem(row);
                    page = table.Page;
                }
                else
                {
                    return false;
                }
            }
            table.UpdateRows(true);
            table.Bottom = topBottom;
            return true;
        }

        /// <summary>
        /// Clones a template item with its children and records the template's Id in the clone's
        /// TemplateId.
        /// </summary>
        private BaseItem CreateClone(BaseItem template, bool distributeClone)
        {
            // Throws when the item already has a TemplateId, meaning it is itself a generated
            // copy; callers pass template items, or an item's Template.
            if (template.TemplateId != null && template.TemplateId != string.Empty)
                throw new Exception("Клонирование не из шаблона");
            BaseItem res = template.Clone(false) as BaseItem;
            res.TemplateId = template.Id;
            this.CreateChilds(res, template, distributeClone);

            return res;
        }

        /// <summary>
        /// Same as CreateClone for pages, but without the TemplateId check.
        /// </summary>
        private PageItem CreatePage(PageItem template, bool distributeClone)
        {
            PageItem res = template.Clone(false) as PageItem;
            res.TemplateId = template.Id;
            this.CreateChilds(res, template, distributeClone);

            return res;
        }

        /// <summary>
        /// Copies template children into res recursively, setting each copy's TemplateId. Variant
        /// rows are skipped because they are only produced from data. Data tables stop copying at
        /// the first child, which leaves their content to the generation or distribution code.
        /// </summary>
        private void CreateChilds(BaseItem res, BaseItem template, bool distributeClone)
        {
            foreach (BaseItem item in template.Items)
            {
                // Variant rows are skipped here and cloned later per data row by GenerateTable or
                // CreateChildTable.
                if (item is TableRowItem && (item as TableRowItem).Variant)
                {
                    continue;
                }
                // When cloning for distribution, a table nested inside another data table gets no
                // children, so moved rows arrive in an empty table.
                if (distributeClone)
                {
                    if (res is TableItem)
                    {
                        if ((res as TableItem).TopDataTable != null && (res as TableItem).TopDataTable != (res as TableItem))
                            return;
                    }
                }
                else
                {
                    // During generation, vertical data tables get no children; their rows come
                    // from GenerateTable or CreateChildTable. These checks depend only on res, so
                    // returning at the first child leaves the table with no children at all.
                    if (res is TableItem && (res as TableItem).IsDataTable && !(res as TableItem).HorizontalTable) return;
                }
                BaseItem c = item.Clone(false) as BaseItem;
                // Horizontal data tables lose their columns, which CreateChildTable rebuilds
                // column by column.
                if (res is TableItem && (res as TableItem).IsDataTable && (res as TableItem).HorizontalTable)
                {
                    (res as TableItem).Columns.Clear();
                }
                c.TemplateId = item.Id;
                res.AddItem(c);

                bool containsData = true;
                if (containsData)
                {
                    this.CreateChilds(c, item, distributeClone);
                }

            }

        }

        /// <summary>
        /// Moves rows to following tables by keeping a running height per table instead of
        /// comparing Bottom values. Each keep-together group is tested when its first row is
        /// reached. A row moves when the group does not fit, or when an earlier row already moved
        /// to another page.
        /// </summary>
        private void Distribute2()
        {
            this.doc.CheckIdRecursive();
            this.doc.UpdateLayout();
            // Top-level data tables of every page are collected before any row moves, so tables
            // added during distribution are not walked as separate tables.
            List<TableItem> dataTables = new List<TableItem>();
            if (doc.Items.Count > 0)
            {
                foreach (var docPage in doc.Items)
                {
                    foreach (var pageChild in docPage.Items)
                    {
                        TableItem rootT = pageChild as TableItem;
                        if (rootT == null) continue;
                        if (rootT.IsDataTable)
                        {
                            dataTables.Add(rootT);
                        }
                    }
                }
               
            }

            // Each collected table starts with its own height as the limit and its own page as the
            // current page.
            if (doc.Items.Count > 0)
            {
                foreach (TableItem curTable in dataTables)
                {
                    TableItem table = curTable;
                    if (curTable.IsDataTable)
                    {
                        DistributeOptions options = new DistributeOptions();
                        options.Heigth = curTable.Height;
                        options.CurrentPage = curTable.Page;
                        BaseItemsList items = new BaseItemsList();
                        this.GetChildRows(curTable, out items);
                        // cIndex tracks the row's position in the items list for GetNoneCropItems.
                        int cIndex = -1;
                        List<TableRowItem> noneCropRows = new List<TableRowItem>();
                        foreach (TableRowItem item in items)
                        {
                            cIndex++;
                            float rowsHeight = 0;
                            float rowHeight = item.Height;
                            TableItem parent = item.Parent as TableItem;
                            // Grouping rows add no height, either to the test or to the running
                            // total.
                            if (item.FlagExist(DistributeFlags.HasChildRows))
                            {
                                rowsHeight = 0;
                                rowHeight = 0;
                            }
                            else
                            {
                                // A group's height is computed once, at its first row; later rows
                                // of the same group test with height 0, so they follow wherever
                                // the first row went.
                                if (!noneCropRows.Contains(item))
                                {
                                    noneCropRows = this.GetNoneCropItems(item, items, cIndex);
                                    rowsHeight = CropRowsHeigth(noneCropRows);
                                }
                            }
                            // For example, with a limit of 100 and rows of 30, the totals run 30,
                            // 60, 90; the fourth row gives 120 and goes to the next table, whose
                            // running height then starts from its existing rows.
                            double nextHeigth = options.LastHeigth + rowsHeight;
                            bool createPage = false;
                            // An overflowing group switches the target table and resets the limit
                            // and running height to that table.
                            if (nextHeigth > options.Heigth)
                            {
                                table = this.GetNextTable2(options.CurrentPage, (item.Parent as TableItem), true);
                                // Returning ends distribution of every remaining table and skips
                                // the final UpdateLayout.
                                if (table == null) return;
                                if (table.TopDataTable != null)
                                {
                                    table.TopDataTable.UpdateLayout();
                                    table.Bottom = table.TopDataTable.Bottom;
                                }
                                options.Heigth = table.Height;
                                options.LastHeigth = 0;
                                if (table.ItemsCount > 0)
                                {
                                    // Existing rows of the target count against its limit,
                                    // measured from the table's top to the bottom of its last row.
                                    options.LastHeigth = (table.Items[table.ItemsCount - 1] as TableRowItem).Bottom - table.Top;
                                }
                                options.CurrentPage = table.Page;
                                createPage = true;
                            }
                            else
                            {
                                // Rows that fit still move when the current page has changed, so a
                                // table stays in order once it has overflowed.
                                PageItem curPage = item.Page;
                                if (curPage != options.CurrentPage)
                                {
                                    createPage = true;
                                }
                            }
                            if (createPage)
                            {
                                // A row of a nested table goes to the last data table of its own
                                // name in doc, which is the copy GetNextTable2 built.
                                if(table.TableName!=parent.TableName) table = doc.FindLastDataTable((item.Parent as TableItem).TableName);  
                                table.AddItem(item);
                                options.LastHeigth += rowHeight;
                            }
                            else
                            {
                                options.LastHeigth += rowHeight;
                                continue;
                            }
                        }
                    }
                }
            }
            doc.UpdateLayout();
        }

        /// <summary>
        /// Removes auto-create rows from generated tables, those with a Template; tables without
        /// one are left alone.
        /// </summary>
        private void CleanAutoCreateRows()
        {
            foreach (BaseItem item in doc.AllChilds)
            {
                TableItem table = item as TableItem;
                if (table != null && table.Template != null)
                {
                    // Rows are removed while walking a copy of the list, so removal does not
                    // disturb the enumeration.
                    BaseItemsList list = new BaseItemsList(table.Items);
                    foreach (BaseItem child in list)
                    {
                        TableRowItem rowItem = child as TableRowItem;

                        if (rowItem != null)
                        {
                            if (rowItem.AutoCreate) 
                            { 
                                child.Remove();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pads each generated table with clones of its template's auto-create row while they fit
        /// under the table's bottom.
        /// </summary>
        private void FillAutoCreateRows()
        {
            foreach (BaseItem item in doc.AllChilds)
            {
                TableItem table = item as TableItem;

                if (table != null && table.Template != null)
                {
                    // Tables whose template has no auto-create row are not padded.
                    TableRowItem tRow = (table.Template as TableItem).GetAutoCreateItem();
                    if (tRow != null)
                    {
                            TableRowItem last = table.LastChild as TableRowItem;
                            // Only a table whose last child is a row ending above the table's
                            // bottom is padded; an empty table gets nothing.
                            if(last!=null && last.Bottom < table.Bottom)
                            {
                                // Each step adds one row height. For example, last row bottom 80,
                                // table bottom 100 and height 8 give 88 and 96, so two rows are
                                // added, then 104 stops the loop.
                                float curBottom = last.Bottom + tRow.Height;
                                while(curBottom <= table.Bottom)
                                {
                                    BaseItem clone = this.CreateClone(tRow,false);
                                    table.AddItem(clone);
                                    curBottom += tRow.Height;
                                }
                            }
                    }
                }
            }
        }


        /// <summary>
        /// Returns the table on a following page that receives moved rows. It creates the page if
        /// needed, aligns the top table's columns and rebuilds the ancestor row chain of a nested
        /// table by copying rows. It returns null when no page holds the top data table.
        /// </summary>
        private TableItem GetNextTable2(PageItem curPage, TableItem curTable,  bool createPage)
        {
            PageItem nextPage = curPage.NextPage;
            // A fresh page is inserted after curPage when the next page is missing or lacks the
            // top data table and createPage is true; the search below then looks for the top table
            // from the last page backwards.
            if ((nextPage==null || nextPage.FindDataTable(curTable.TableData.TopDataTable.TableName)==null) &  createPage)
            {
                nextPage = this.CreateNewPage(curPage);
            }

            // Searching from the last page backwards finds the most recent copy of the top data
            // table.
            TableItem curPageTable = null;
            for (int i = doc.Items.Count - 1; i >= 0; i--)
            {
                curPageTable = doc.Items[i].FindDataTable(curTable.TableData.TopDataTable.TableName);
                if (curPageTable != null) break;
            }
            if (curPageTable == null) return null;

            if (curPageTable.Columns.Count != curTable.TableData.TopDataTable.Columns.Count)
            {
                curPageTable.Columns.Clear();
                foreach (TableColumnItem col in curTable.TableData.TopDataTable.Columns)
                {
                    curPageTable.AddColumn(col.Clone() as TableColumnItem);
                }
            }

            // A nested table already present in the found top table is reused as is.
            TableItem t = curPageTable.FindDataTable(curTable.TableName);
            if (t != null)
            {
                return t;
            }
            else
            {
                TableItem topTable = curTable.TopDataTable;
                BaseItemsList list = curTable.GetParents(topTable);

                // The last parent entry is taken as the row to copy, so the copy holds only the
                // chain down to curTable.
                TableRowItem lastRow = list.Last() as TableRowItem;
                TableRowItem cloneRow = CreateRowClone(lastRow, curTable, list);

                curPageTable.AddItem(cloneRow);

                t = curPageTable.FindDataTable(curTable.TableName);   

                return t;
            }
        }

        /// <summary>
        /// Copies a row and its children; descendants outside the parent chain are dropped by
        /// CreateCellClone.
        /// </summary>
        private TableRowItem CreateRowClone(TableRowItem row, TableItem curTable, BaseItemsList parents)
        {
            TableRowItem newR = row.Clone(false) as TableRowItem;
            foreach(var child in row.Items)
            {
                 BaseItem newChild = CreateCellClone(child, curTable, parents);
                 newR.AddItem(newChild);

            }
            return newR;
        }

        /// <summary>
        /// Copies one item for the parent chain: curTable itself is copied without children, tables
        /// keep only rows from parents, and other items keep all children.
        /// </summary>
        private BaseItem CreateCellClone( BaseItem cell, TableItem curTable, BaseItemsList parents)
        {
            BaseItem newC = cell.Clone(false) as BaseItem;
            // The target table is copied without children, so moved rows are appended to an empty
            // table.
            if (cell == curTable) return newC;
            // Inside a table, only rows on the parent chain are copied; for example, with rows r1
            // and r2 where only r2 is in parents, the copy holds only r2's copy.
            if (cell is TableItem)
            {
                foreach (var child in cell.Items)
                {
                    TableRowItem row = child as TableRowItem;
                    if (parents.Contains(row))
                    {
                        BaseItem newRow = CreateRowClone(row, curTable, parents);
                        newC.AddItem(newRow);
                    }
                }
            }
            else
            {
                // Non-table items such as cells keep all their children, so the path down to
                // curTable is preserved.
                foreach (var child in cell.Items)
                {
                    BaseItem clone = CreateCellClone(child, curTable, parents);
                    newC.AddItem(clone);
                }
            }
            return newC;
        }

        /// <summary>
        /// Adds up the heights of a keep-together group; an empty list gives 0, and heights 12 and
        /// 20 give 32.
        /// </summary>
        private float CropRowsHeigth(List<TableRowItem> cropRows)
        {
            float res = 0;
            foreach(TableRowItem row in cropRows)
            {
                res += row.Height;
            }

            return res;
        }
    }
}
