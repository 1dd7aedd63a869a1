/*
 * Shows a set of orders as tree rows, with their product and batch rows beneath them and up to
 * fifty operation columns per batch row, each operation cell drawn as a block of schedule figures.
 * GetChildNodes builds the hierarchy from the orders given through Zakazs, and it turns each
 * product link into one virtual link per batch, with that PIzdPartia kept in the link's Tag.
 * GetCellTagData reads that Tag to fill the product, batch and operation columns. Operation cells
 * are resolved through GetOperTag and LoadOperTags, which keep a lazily built list of OperTag per
 * batch in the opers dictionary, keyed by the batch row id. CustomDrawNodeCell and GetCellTooltip
 * render those tags, and RefreshData, UpdateZakazTree and UpdateRows clear the cache so that tags
 * are rebuilt from current operation times.
 */
using System;
using System.Collections.Generic;
using Calculation.Database.Filters;
using Calculation.Database;
using System.Drawing;
using System.Windows.Forms;
using Calculation.Controls.DataGrid;

namespace Proizvodstvo.Plugin.Client.Shedule
{
    public class ZakazsTree : Calculation.Controls.ObjectLinkTree
    {
        #region Поля

        /// <summary>
        /// Wires up the drawing, height and popup handlers, then registers the caption, product and
        /// batch columns and fifty operation columns named "Oper0_" to "Oper49_". The trailing
        /// underscore is what GetOperIndex uses to cut the number out of the name. RowHeight 76
        /// with automatic node height off gives every row room for the five text lines that an
        /// operation cell draws at top offsets 5 to 57.
        /// </summary>
        public ZakazsTree()
        {
            CalcNodeHeight += new DevExpress.XtraTreeList.CalcNodeHeightEventHandler(ZakazsTree_CalcNodeHeight);
            CustomDrawNodeCell += new DevExpress.XtraTreeList.CustomDrawNodeCellEventHandler(ZakazsTree_CustomDrawNodeCell);
            PopupMenuShowing += new DevExpress.XtraTreeList.PopupMenuShowingEventHandler(ZakazsTree_PopupMenuShowing);
            UserProps.Add(new Prop("Caption", "Заголовок", false) { Width = 250 });
            UserProps.Add(new Prop("Izdelie1", "Изделие", false) { Width = 75 });
            UserProps.Add(new Prop("IzdPartia1", "Партия", false) { Width = 75 });
            for (int i = 0; i < 50; i++)
            {
                UserProps.Add(new Prop("Oper" + i.ToString() + "_", "Операция " + i.ToString(), false) { Width = 180 });
            }
            RowHeight = 76;
            OptionsBehavior.AutoNodeHeight = false;
            EnableEditing = false;
        }
        /// <summary>
        /// The orders being shown. The first element supplies both the root Row and the scheduler
        /// data SD, so GetChildNodes and SD need the list to hold at least one order.
        /// </summary>
        List<PZakaz> zakazs;

        int ZakazRowHeight = 40;

        /// <summary>
        /// Per-batch cache of operation tags, keyed by the batch row's ObjectId. LoadOperTags fills
        /// it, and Reset and UpdateRows empty it.
        /// </summary>
        Dictionary<Guid, List<OperTag>> opers = new Dictionary<Guid, List<OperTag>>();

        /// <summary>
        /// Supplies MyTreeListVirtualData as the tree's data object. UpdateRows depends on this,
        /// because it casts Data to that type to refresh single nodes.
        /// </summary>
        protected override DevExpress.XtraTreeList.Data.TreeListData CreateData()
        {
            return new MyTreeListVirtualData(new DevExpress.XtraTreeList.Data.TreeListDataHelper(this), VirtualDataHelper);
        }
        #endregion

        #region Свойства
        Dictionary<Guid, OperTag> opersInfo = new Dictionary<Guid, OperTag>();
        /// <summary>
        /// Returns the operation behind the focused cell. It gives null when that cell holds no
        /// OperTag, for example in the caption, product or batch columns, or in an operation column
        /// past the end of the batch's tag list.
        /// </summary>
        public POper SelectedOper
        {
            get
            {
                OperTag tag = FocusedNode[FocusedColumn] as OperTag;
                if (tag != null) return tag.Oper;
                return null;
            }
        }
        #endregion

        #region События
        /// <summary>
        /// Turns off every context menu that the tree would otherwise show.
        /// </summary>
        void ZakazsTree_PopupMenuShowing(object sender, DevExpress.XtraTreeList.PopupMenuShowingEventArgs e)
        {
            e.Allow = false;
        }

        /// <summary>
        /// For operation columns, the tooltip shows the same figures the cell draws and replaces
        /// whatever the base method put in e. Tags that are hidden or Empty leave the base tooltip
        /// as it is.
        /// </summary>
        public override void GetCellTooltip(DevExpress.XtraTreeList.TreeListHitInfo hit, DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            base.GetCellTooltip(hit, e);
            if (hit.Column.Name.StartsWith("Oper"))
            {
                
                    OperTag tag = hit.Node[hit.Column] as OperTag;
                    if (tag != null && tag.Show)
                    {
                        if (!tag.Empty)
                        {
                            // Builds up to five lines: work place (only when set), start, end,
                            // total in the operation against the quantity at this place, and
                            // completed against issued but not yet completed.
                            string text = "";
                            if (tag.RabMesto != null)
                            {
                                text += tag.RabMesto.ToString() + Environment.NewLine;
                            }

                            text += tag.Start.ToString("dd.MM HH:mm") + Environment.NewLine;
                            text += tag.End.ToString("dd.MM HH:mm") + Environment.NewLine;
                            text += "Всего: " + tag.KolvoInOper.ToString() + " на раб. месте " + tag.Kolvo.ToString() + Environment.NewLine;
                            text += "Вып. " + tag.Completed.ToString() + "  Выдано " + tag.KolvoStarted.ToString();
                            // The tooltip is tied to this node and column, so each operation cell
                            // gets its own tooltip.
                            object toolTipObj = new DevExpress.XtraTreeList.TreeListCellToolTipInfo(hit.Node, hit.Column, null);
                            e.Info = new DevExpress.Utils.ToolTipControlInfo(toolTipObj, text);
                        }
                    }
                
            }
        }

        /// <summary>
        /// Operation cells are painted entirely here, since Handled = true stops the default
        /// drawing. The cell gets a white fill, then the started colour, then the completed colour
        /// over it when every item is done, so completion wins. An Empty tag shows only its header
        /// line.
        /// </summary>
        void ZakazsTree_CustomDrawNodeCell(object sender, DevExpress.XtraTreeList.CustomDrawNodeCellEventArgs e)
        {
            if (e.Column.Name.StartsWith("Oper"))
            {
                e.Handled = true;
                e.Graphics.FillRectangle(Brushes.White, e.Bounds);
                if (e.CellValue != null)
                {
                    OperTag tag = e.Node[e.Column] as OperTag;
                    if (tag != null && tag.Show)
                    {
                        if (tag.Started)
                        {
                            using (SolidBrush brush = new SolidBrush(ProizvodstvoPlugin.Instance.Options.StartedColor)) e.Graphics.FillRectangle(brush, e.Bounds);
                        }
                        // Example: KolvoInOper 10 and Completed 10 gives the completed colour,
                        // painted over the started colour. Empty tags are excluded because they
                        // hold no quantities.
                        if (tag.Completed == tag.KolvoInOper && !tag.Empty)
                        {
                            using (SolidBrush brush = new SolidBrush(ProizvodstvoPlugin.Instance.Options.СompletedColor)) e.Graphics.FillRectangle(brush, e.Bounds);
                        }
                        // The header line shows the operation number and the operation's Row text
                        // at offset 5. The lines below sit 13 px apart (18, 31, 44, 57), which
                        // keeps them inside RowHeight 76.
                        string text = tag.Oper.NomerOper + " " + tag.Oper.Row.ToString();                        
                        Font font = Font;
                        e.Graphics.DrawString(text, font, Brushes.Black, new Point(e.Bounds.Left + 5, e.Bounds.Top + 5));
                        if (!tag.Empty)
                        {
                            if (tag.RabMesto != null)
                            {
                                text = tag.RabMesto.ToString();
                                e.Graphics.DrawString(text, font, Brushes.Black, new Point(e.Bounds.Left + 5, e.Bounds.Top + 18));
                            }
                            text = tag.Start.ToString("dd.MM HH:mm");
                            e.Graphics.DrawString(text, font, Brushes.Black, new Point(e.Bounds.Left + 5, e.Bounds.Top + 31));


                            text = tag.End.ToString("dd.MM HH:mm");
                            // The end time shares the start time's line, shifted 80 px to the
                            // right.
                            e.Graphics.DrawString(text, font, Brushes.Black, new Point(e.Bounds.Left + 5 + 80, e.Bounds.Top + 31));

                            text = "Всего: " + tag.KolvoInOper.ToString() + " на раб. месте " + tag.Kolvo.ToString();

                            e.Graphics.DrawString(text, font, Brushes.Black, new Point(e.Bounds.Left + 5, e.Bounds.Top + 44));

                            text = "Вып. " + tag.Completed.ToString() + "  Выдано " + tag.KolvoStarted.ToString();

                            e.Graphics.DrawString(text, font, Brushes.Black, new Point(e.Bounds.Left + 5, e.Bounds.Top + 57));


                        }


                    }
                }
                // The focus frame is drawn one pixel inside the bounds so that its right and
                // bottom edges stay visible.
                if (e.Focused)
                {
                    e.Graphics.DrawRectangle(Pens.CadetBlue, new Rectangle(e.Bounds.Location, new Size(e.Bounds.Width - 1, e.Bounds.Height - 1)));
                }
            }
        }

        /// <summary>
        /// Changes nothing, so every node keeps the fixed RowHeight set in the constructor.
        /// </summary>
        void ZakazsTree_CalcNodeHeight(object sender, DevExpress.XtraTreeList.CalcNodeHeightEventArgs e)
        {

        }
        #endregion

        #region Свойства
        /// <summary>
        /// The setter makes the first order's row the tree root, or sets Row to null when the list
        /// is empty or its first item is null. Assigning null throws, because Count is read on the
        /// list.
        /// </summary>
        public List<PZakaz> Zakazs
        {
            get
            {
                return zakazs;
            }
            set
            {
                zakazs = value;
                if (zakazs.Count > 0 && zakazs[0] != null) Row = zakazs[0].Row; else Row = null;
            }
        }
        /// <summary>
        /// Scheduler data taken from the first order. Reading it with an empty Zakazs list throws.
        /// </summary>
        private ShedulerData SD
        {
            get
            {
                return Zakazs[0].SD;
            }
        }
        /// <summary>
        /// The value 0 is the root marker that UpdateZakazTree assigns as DataSource, and for it
        /// the method returns every order row. For a Row, or for a Link (through its ChildRow), it
        /// builds product and batch children. Any other node gets null, meaning no children.
        /// </summary>
        protected override System.Collections.IList GetChildNodes(object node)
        {

            if (node.Equals(0))
            {
                ObjectBaseList list = new ObjectBaseList();
                // Возвращаем строки заказов
                foreach (PZakaz zakaz in Zakazs)
                {
                    list.Add(zakaz.Row);
                }
                return list;
            }
            else
                if (node is Row || node is Link)
                {
                    Row row = node as Row;
                    if (row == null && node is Link) row = (node as Link).ChildRow as Row;
                    bool sort = false;
                    LinkList result = new LinkList();
                    LinkList productLinks = row.Links;
                    LinkList links = row.Links;


                    LinkList filtredProductLinks = new LinkList();

                    // For an order row, candidates are collected from the links of its product
                    // rows. Only the first link per child row id is kept, so a component shared by
                    // several products appears once. A virtual link from the order is then added
                    // for every scheduled product whose order is in Zakazs. Rows of other types
                    // use their own links unchanged.
                    if (row.ChapterElement.Type == "Zakaz")
                    {
                        foreach (Row productRow in links.ToObjectsList())
                        {
                            if (productRow.ChapterElement.Type == "Product")
                            {
                                // Проходим по линкам, которые ведут к "схожим" изделиям
                                foreach (BaseLink bl in productRow.Links)
                                {
                                    // Если ещё нет изделия с такой же деталью
                                    if (filtredProductLinks.FindByChildRowId(bl.ChildRowId).Count == 0)
                                    {
                                        filtredProductLinks.Add(bl);
                                    }
                                }
                            }
                        }

                        // Virtual product links are added only when a schedule exists.
                        if (SD.PSchedule != null)
                        {
                            foreach (PIzdelie izd in SD.PSchedule.docizdelia)
                            {
                                if (Zakazs.Contains(izd.PZakaz))
                                {
                                    Link link = Link.CreateVirtualLink(row, izd.Row, false);
                                    filtredProductLinks.Add(link);
                                }
                            }

                        }

                    }
                    else
                    {
                        filtredProductLinks = links;
                    }

                    productLinks = filtredProductLinks;

                    // Only consisted chapters of type "Product" or "Izdelie" yield children. Each
                    // group is sorted by the link template's sort settings, or by the child
                    // chapter's settings when the template's sort name is empty, and it stays
                    // unsorted when both are empty.
                    foreach (LinkTemplate linkTemplate in row.ChapterElement.ConsistedChapters)
                    {

                        if (linkTemplate.ChildChapter.ChapterElement.Type != "Product" && linkTemplate.ChildChapter.ChapterElement.Type != "Izdelie")
                        {
                            continue;
                        }
                        LinkList ll = productLinks.FindChapterLinks(linkTemplate.ChildChapter.Type);
                        string sortName = linkTemplate.SortName;
                        System.ComponentModel.ListSortDirection direction = linkTemplate.Direction;
                        if (sortName == string.Empty)
                        {
                            sortName = linkTemplate.ChildChapter.SortName;
                            direction = linkTemplate.ChildChapter.Direction;
                        }
                        if (sortName != string.Empty)
                        {
                            ll.Sort(sortName, direction, true);

                            sort = true;
                        }

                        // Each "Izdelie" link is replaced by one virtual clone per batch of that
                        // product, with the product found through the first order. Every clone
                        // gets a new ObjectId so clones of the same link stay distinct nodes, and
                        // it carries the batch in Tag for GetCellTagData.
                        foreach (BaseLink bl in ll)
                        {
                            if (bl.ChildChapter.Type == "Izdelie")
                            {
                                PIzdelie izdelie = Zakazs[0].FindIzdelie(((bl.ChildRow as Row)).ObjectId);
                                foreach (PIzdPartia partia in izdelie.Partias)
                                {
                                    // When there is no schedule, every batch is kept.
                                    if (partia.PZakaz.SD.PSchedule != null)
                                    {
                                        //строку изделия добавляем, если для данного количества партий отчета есть loginterval
                                        //бывают такие случаи: количество изделий по партиям больше общего количества изделий =)
                                        if (partia.PZakaz.SD.PSchedule.GetCount1(partia) == -1)
                                        {
                                            continue;
                                        }
                                    }
                                    Link link = bl.Clone(false, false) as Link;
                                    link.ChildRow = bl.ChildRow;
                                    link.Tag = partia;
                                    link.ObjectId = Guid.NewGuid();
                                    link.SetFlag(LinkFlags.Virtual);                                    
                                    result.Add(link);
                                }
                            }
                            else
                            {
                                // Links of any other chapter type, that is "Product", are passed
                                // through unchanged.
                                bool add = true;                                
                                if (add)
                                {
                                    result.Add(bl);
                                }
                            }
                        }
                    }

                    return result;

                }
                else
                    return null;
        }

        /// <summary>
        /// Empties the tag caches before the base refresh, so cells read fresh operation data.
        /// </summary>
        public override void RefreshData()
        {
            Reset();
            base.RefreshData();
        }

        void Reset()
        {
            opers.Clear();
            opersInfo.Clear();
        }

        /// <summary>
        /// Loads the batch's tag list on first use. An index past the end returns null, so surplus
        /// columns stay blank. The index counts tags, not operations: an operation whose times fall
        /// on two work places gives two tags, so it fills two adjacent columns and shifts later
        /// operations right. Example: a batch with 3 tags leaves columns "Oper3_" to "Oper49_"
        /// empty.
        /// </summary>
        OperTag GetOperTag(PIzdPartia partia, POper oper, int index)
        {

            List<OperTag> opertags = opers.ContainsKey(partia.Row.ObjectId) ? opers[partia.Row.ObjectId] : null;
            if (opertags == null)
            {
                opertags = LoadOperTags(partia);
            }
            if (index < opertags.Count)
            {
                return opertags[index];
            }
            return null;
        }

        /// <summary>
        /// Stores the new list in the cache before filling it. For each operation, the times are
        /// grouped by work place guid into one tag per place, holding the earliest start, the
        /// latest end and the summed quantity. Example: at place A, 5 items completed plus 3
        /// started and unfinished gives Kolvo 8, Completed 5, KolvoStarted 3 and Started true.
        /// </summary>
        private List<OperTag> LoadOperTags(PIzdPartia partia)
        {
            List<OperTag> result = new List<OperTag>();
            opers[partia.Row.ObjectId] = result;
            foreach (POper o in partia.Opers)
            {
                var rows = new Dictionary<Guid, OperTag>();
                

                OperTag tag = null;
                foreach (POperTime ot in o.OperTimes)
                {
                    Guid key = ot.RabMestoGuid;
                    if (!rows.TryGetValue(key, out tag))
                    {
                        tag = new OperTag();                                                
                        rows[key] = tag;
                    }
                    if (ot.TimeStart < tag.Start)
                    {
                        tag.Start = ot.TimeStart;
                    }
                    if (ot.TimeEnd > tag.End)
                    {
                        tag.End = ot.TimeEnd;
                    }
                    tag.Kolvo += ot.Kolvo;
                    if (ot.Completed)
                    {
                        tag.Completed += ot.Kolvo;
                        tag.Brak += ot.Brak;
                    }
                    if (ot.Started)
                    {
                        tag.Started = true;
                        if (!ot.Completed)
                        {
                            tag.KolvoStarted += ot.Kolvo;
                        }
                    }
                    // Oper and RabMesto are reassigned on every time, so RabMesto ends up as the
                    // row of the last time seen for that place.
                    tag.Oper = o;
                    tag.RabMesto = ot.Row;
                }
                if (o.OperTimes.Count == 0) // Если это комплектация или создана специальная операция о которой ничего не начислено,
                {                           // то нужно добавить признак того что она создана чтобы было понятно где какие дни  

                    tag = new OperTag();
                    
                    tag.Oper = o;
                    tag.Empty = true;
                    
                    result.Add(tag);

                }
                // For an operation without times this sets the Empty tag's total. Otherwise the
                // loop below sets the total on every place tag, which includes this last-touched
                // one.
                tag.KolvoInOper = o.Kolvo;

                // Place tags are appended in the order the dictionary enumerates them.
                foreach (KeyValuePair<Guid, OperTag> pair in rows)
                {
                    pair.Value.KolvoInOper = o.Kolvo;
                    result.Add(pair.Value);
                }

            }
            return result;
        }
        

        /// <summary>
        /// Maps each changed object (an operation time, an operation or a batch) to its batch,
        /// finds every node showing a batch with the same row id, and refreshes those nodes.
        /// Objects of any other type are ignored. The Begin and End calls bracket the work so the
        /// tree repaints once, in Refresh.
        /// </summary>
        public void UpdateRows(List<DBWrapper> rows)
        {
            BeginUnboundLoad();
            BeginUpdate();
            List<DevExpress.XtraTreeList.Nodes.TreeListNode> nodesToUpdate = new List<DevExpress.XtraTreeList.Nodes.TreeListNode>();
            List<PIzdPartia> partias = new List<PIzdPartia>();
            foreach (DBWrapper dbObject in rows)
            {
                PIzdPartia partia = null;
                if (dbObject is POperTime)
                {
                    partia = (dbObject as POperTime).POper.Partia;
                }
                if (dbObject is POper)
                {
                    partia = (dbObject as POper).Partia;
                }
                if (dbObject is PIzdPartia)
                {
                    partia = dbObject as PIzdPartia;
                }
                if (partia != null)
                {
                    partias.Add(partia);
                    // The search visits every node, so all nodes that show the batch are found,
                    // not just the first one.
                    TreeListOperationFindPartiaNodes operation = new TreeListOperationFindPartiaNodes(partia);
                    NodesIterator.DoOperation(operation);
                    List<DevExpress.XtraTreeList.Nodes.TreeListNode> nodes = operation.Nodes;
                    nodesToUpdate.AddRange(nodes);
                }
            }

            foreach (DevExpress.XtraTreeList.Nodes.TreeListNode node in nodesToUpdate)
            {
                // Emptying the cache before each node refresh makes the batch's tags rebuild from
                // current times when that node's cells are read again.
                opers.Clear();
                ResetTags();
                (Data as MyTreeListVirtualData).RefreshRowData(node);
            }

            EndUpdate();
            EndUnboundLoad();
            Refresh();
        }

        /// <summary>
        /// Rebuilds the tree while keeping the user's view. It records the paths of the selected
        /// nodes and of the deepest expanded nodes, recreates the columns and data source, then
        /// restores selection and expansion and finally expands every node. The finally block makes
        /// sure EndUpdate and EndUnboundLoad still match their Begin calls if the rebuild throws.
        /// </summary>
        public void UpdateZakazTree(bool restoreSelection)
        {
            Reset();
            SuspendUpdateExpanding = true;
            List<string> selection = new List<string>();
            List<string> expanded = new List<string>();
            UpdateTree();
            LockSelected();
            BeginUnboundLoad();
            BeginUpdate();

            foreach (DevExpress.XtraTreeList.Nodes.TreeListNode node in Selection)
            {
                string path = GetSelectionPath(node);
                selection.Add(path);
            }

            foreach (DevExpress.XtraTreeList.Nodes.TreeListNode node in AllNodes())
            {
                if (node.Expanded)
                {
                    // A node is recorded only when it is expanded and none of its children are.
                    // Example: with A and its child B both expanded, only B's path is saved.
                    bool hasCollapsedChildren = true;
                    foreach (DevExpress.XtraTreeList.Nodes.TreeListNode child in node.Nodes)
                    {
                        if (child.Expanded)
                        {
                            hasCollapsedChildren = false;
                            break;
                        }
                    }
                    if (hasCollapsedChildren)
                    {
                        string path = GetSelectionPath(node);
                        expanded.Add(path);
                    }
                }
            }
            try
            {
                CreateTreeColumns();
                if (Row != null)
                {
                    // With ShowRow, the root marker 0 makes every order row a top-level node.
                    // Otherwise the first order's row is bound directly.
                    if (ShowRow) DataSource = 0;
                    else
                    {
                        DataSource = this.Row;
                    }
                }
            }
            finally
            {
                EndUpdate();
                EndUnboundLoad();
                RefreshDataSource();

                // The current selection is cleared only when something was recorded before the
                // rebuild.
                if (selection.Count > 0) Selection.Clear();
                foreach (string path in selection)
                {
                    RestoreSelection(path);
                }

                foreach (string path in expanded)
                {
                    RestoreExpand(path);
                }

                SuspendUpdateExpanding = false;
                UnLockSelected();
                OnSelectedChanged(EventArgs.Empty);
                ExpandAll();
                Refresh();
            }
        }


        /// <summary>
        /// Reads the number between the "Oper" prefix and the first underscore, so "Oper12_" gives
        /// Substring(4, 2), which is 12. Anything after the underscore is ignored. A name without
        /// '_' makes IndexOf return -1, and Substring throws.
        /// </summary>
        private int GetOperIndex(string columnName)
        {
            return Convert.ToInt32(columnName.Substring(4, columnName.IndexOf('_') - 4));
        }
        /// <summary>
        /// Fills the product, batch and operation columns from the batch stored in the row object's
        /// Tag, and returns true so the base method is skipped for them. Order and product rows
        /// have no batch in Tag, so these cells get a null value.
        /// </summary>
        protected override bool GetCellTagData(DBObject obj, Calculation.Controls.RowTag rowTag, Calculation.Controls.CellTag cellTag)
        {
            if (cellTag.ColumnName == "Izdelie1.O")
            {
                PIzdPartia partia = obj.Tag as PIzdPartia;
                if (partia != null)
                {
                    // The value is the batch's PIzdelie, while the text comes from
                    // partia.Izdelie.Caption.
                    cellTag.Value = partia.PIzdelie;
                    cellTag.DisplayText = Convert.ToString(partia.Izdelie.Caption);
                }
                else
                {
                    cellTag.Value = null;
                }
                return true;
            }
            else
        if (cellTag.ColumnName == "IzdPartia1.O")
            {
                PIzdPartia partia = obj.Tag as PIzdPartia;
                if (partia != null)
                {
                    cellTag.Value = partia;
                    cellTag.DisplayText = Convert.ToString(partia.Caption);
                    // Reading the batch cell builds the batch's tag cache in advance.
                    // TreeListOperationFindPartiaNodes also relies on this column's value to find
                    // nodes.
                    List<OperTag> opertags = opers.ContainsKey(partia.Row.ObjectId) ? opers[partia.Row.ObjectId] : null;
                    if (opertags == null)
                    {
                        LoadOperTags(partia);
                    }


                }
                else
                {
                    cellTag.Value = null;
                }
                return true;
            }
            else
        if (cellTag.ColumnName.StartsWith("Oper"))
            {
                PIzdPartia partia = obj.Tag as PIzdPartia;
                if (partia != null)
                {
                    int index = GetOperIndex(cellTag.ColumnName);
                    OperTag tag = GetOperTag(partia, null, index);
                    cellTag.Value = tag;
                    if (tag != null)
                        cellTag.DisplayText = tag.Oper.ToString();
                    else
                        cellTag.DisplayText = null;
                }
                else
                {
                    cellTag.Value = null;
                }
                return true;
            }
            return base.GetCellTagData(obj, rowTag, cellTag);
        }



        #endregion

        #region Члены М.Брокера

        protected override void GetCellValue(DevExpress.XtraTreeList.VirtualTreeGetCellValueInfo e)
        {
            base.GetCellValue(e);
        }
        /// <summary>
        /// After the base creates the columns, the ones at positions 2, 3 and 4 are pinned to the
        /// left so they stay in view while scrolling across the operation columns. This needs at
        /// least five columns.
        /// </summary>
        protected override void CreateColumns(
            bool createTypeColumn,
            bool createStatusColumn,
            BaseObjectLinkColumnFilter filter, IComparer<DBObject> comparer, List<Calculation.Controls.ColumnInfo> userColumns)
        {
            base.CreateColumns(createTypeColumn,
                 createStatusColumn,
                 filter, comparer, userColumns);
            Columns[2].Fixed = DevExpress.XtraTreeList.Columns.FixedStyle.Left;
            Columns[3].Fixed = DevExpress.XtraTreeList.Columns.FixedStyle.Left;
            Columns[4].Fixed = DevExpress.XtraTreeList.Columns.FixedStyle.Left;
        }
        #endregion


        /// <summary>
        /// Collects every node whose "IzdPartia1.O" value is a batch with the same row ObjectId.
        /// Comparing ids rather than references lets a different instance of the same batch still
        /// match.
        /// </summary>
        private class TreeListOperationFindPartiaNodes : DevExpress.XtraTreeList.Nodes.Operations.TreeListOperation
        {
            private List<DevExpress.XtraTreeList.Nodes.TreeListNode> nodesCore = new List<DevExpress.XtraTreeList.Nodes.TreeListNode>();

            private PIzdPartia partia = null;

            public TreeListOperationFindPartiaNodes(PIzdPartia partia)
            {
                this.partia = partia;
            }

            public override void Execute(DevExpress.XtraTreeList.Nodes.TreeListNode node)
            {
                PIzdPartia nodePartia = (node["IzdPartia1.O"] as PIzdPartia);
                if (nodePartia != null && nodePartia.Row.ObjectId == partia.Row.ObjectId)
                {
                    nodesCore.Add(node);
                }
            }

            /// <summary>
            /// Never stops the descent, so nested nodes are searched as well.
            /// </summary>
            public override bool CanContinueIteration(DevExpress.XtraTreeList.Nodes.TreeListNode node)
            {
                return true;
            }

            public override bool NeedsFullIteration
            {
                get
                {
                    return true;
                }
            }

            public List<DevExpress.XtraTreeList.Nodes.TreeListNode> Nodes
            {
                get
                {
                    return nodesCore;
                }
            }
        }

        /// <summary>
        /// Has an empty body, so calling it loads no filter for this tree.
        /// </summary>
        public override void LoadFilter()
        {
        }
    }

}
