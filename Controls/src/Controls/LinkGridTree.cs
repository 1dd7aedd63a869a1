/*
 * Shows the links of one row in a virtual tree, with the row's link templates as optional group
 * nodes. Assigning Row calls Load, which either rebuilds the tree through UpdateTree, binding the
 * row as DataSource, or clears the nodes. The tree then asks GetChildNodes for children: the row
 * yields its templates or its links, and a template yields the row's links to its child chapter. A
 * nested view info merges the cells of a template row into one wide caption cell, and GetCellValue
 * fills it with the chapter caption and image. The selection properties map the selected objects
 * back to links, rows and templates, and VisibleLinkTemplates holds a semicolon-separated list of
 * chapter types that limits which templates appear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.ViewInfo;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using Calculation.Database;
using Calculation.Database.Filters;
using Calculation.BaseControls;
using Calculation.Interfaces;
using Calculation.Controls.DataGrid;
using Service;

namespace Calculation.Controls
{
    public class LinkGridTree : BaseLinkTree
    {
        #region Свойства
        /// <summary>
        /// Backing field for Row; only assignment through the property triggers a reload.
        /// </summary>
        Row row = null;
        /// <summary>
        /// Backing field for DBRows; setting it does not reload the tree.
        /// </summary>
        Row[] rows = null;
        /// <summary>
        /// When set and ShowEmptyLinkTemplates is false, templates with no links to their child
        /// chapter in this list are hidden as well.
        /// </summary>
        LinkList links = null;

        /// <summary>
        /// Column group 0 shows the link itself. For an index i inside DBRows, the link is looked
        /// up in DBRows[i] by the child row id of the shown link, and the first match is used. With
        /// no match, a new link of the same type and child row is built for DBRows[i], stamped with
        /// the current time. For example, with three rows in DBRows and p.Index 2, the link comes
        /// from DBRows[2]. An index at or past the array length, or a null DBRows, gives null.
        /// </summary>
        protected override Link GetLink(Prop p, DBObject obj)
        {
            if (p.Index == 0)
                return obj as Link;
            else if (DBRows != null && p.Index < DBRows.Length)
            {
                Link link = obj as Link;
                Row r = DBRows[p.Index];
                LinkList list = r.Links.FindByChildRowId(link.ChildRowId);
                Link l = null;
                if (list.Count > 0)
                {
                    l = list[0] as Link;
                }
                else
                {
                    l = CreateLink(r, link.GetType(), link.ChildRow, IxsafenDateTime.CurrentTime) as Link;
                }
                return l;
            }
            else
                return null;
        }
        /// <summary>
        /// Возвращает или устанавливает текущую строку
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Row Row
        {
            get { return row; }
            // Every assignment reloads, even when the same row is assigned again.
            set 
            { 
                row = value;
                Load();
            }
        }
        /// <summary>
        /// Возвращает или устанавливает список строк для дополнительных полей
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Row[] DBRows
        {
            get { return rows; }
            set { rows = value; }
        }
        /// <summary>
        /// Создает новую связь
        /// </summary>
        /// <param name="r"></param>
        /// <param name="linkType"></param>
        /// <param name="childRow"></param>
        /// <param name="creationTime"></param>
        /// <returns></returns>
        public BaseLink CreateLink(Row r, Type linkType, ObjectBase childRow, DateTime creationTime)
        {
            object obj = null;
            BaseLink link = null;
            obj = System.Activator.CreateInstance(linkType);
            link = obj as BaseLink;
            // Each call gets a fresh identifier, so two calls never produce links with the same
            // id.
            link.ObjectId = Guid.NewGuid();
            link.CreationTime = creationTime;
            link.ChildRow = childRow;
            link.Row = r;
            // The part is copied from the owning row.
            link.Part = r.Part;
            // For links that carry template properties, each template property is set to null and
            // marked nullable, so the new link starts with every property empty.
            if (link is IElementWithProperties)
            {
                foreach (PropertyTemplate p in (link as IElementWithProperties).PropertiesTemplates)
                {
                    (link as IElementWithProperties)[p.Name] = null;
                    (link as IElementWithProperties).SetPropertyNullable(p.Name, true);
                }
            }
            link.IsNew = true;
            return link;
        }
        /// <summary>
        /// Возвращает или устанавливает связи, отображаемые в дереве
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public LinkList Links
        {
            get { return links; }
            set { links = value; }
        }
        #endregion
        #region Конструкторы
        public LinkGridTree()
        {            
        }
        #endregion
        #region Свойства для внешнего подключения
        /// <summary>
        /// Backing field for CreateSubchapters, true by default.
        /// </summary>
        bool createSub = true;
        string visibleLinkTemplates = null;
        /// <summary>
        /// Cache of the parsed VisibleLinkTemplates string; reset to null whenever the string
        /// changes.
        /// </summary>
        List<string> visibleLinkTemplatesArray = null;
        #endregion
        #region Методы
        /// <summary>
        /// Rebuilds only when there is both a row and a chapter for it; otherwise the tree is
        /// emptied.
        /// </summary>
        public void Load()
        {
            if (Row != null && Row.Chapter != null)
                UpdateTree();
            else
                ClearNodes();
        }

        /// <summary>
        /// Template nodes act as group headers, so editing is cancelled whenever the focused node
        /// is a template; other nodes follow the base behaviour.
        /// </summary>
        protected override void NeedShowingEditor(CancelEventArgs e)
        {
            LinkTemplate lt = GetDataRecordByNode(FocusedNode) as LinkTemplate;
            if (lt != null)
                e.Cancel = true;
            else
                base.NeedShowingEditor(e);
        }
        /// <summary>
        /// A handler can supply children for any node by setting Nodes and Handled; this bypasses
        /// the default logic in GetChildNodes completely.
        /// </summary>
        public event GetChildNodesEventHandler CustomGetChildNodes;

        protected virtual void OnGetChildNodes(GetChildNodesEventArgs e)
        {
            if (CustomGetChildNodes != null)
                CustomGetChildNodes(this, e);
        }

        protected override System.Collections.IList GetChildNodes(object node)
        {
            GetChildNodesEventArgs eventArgs = new GetChildNodesEventArgs(node);
            OnGetChildNodes(eventArgs);
            // If a handler sets Handled but leaves Nodes unset, the node gets null children.
            if (eventArgs.Handled)
                return eventArgs.Nodes;
            // A reference comparison, so only the bound row gets the template-level logic.
            if (node == Row)
            {
                ArrayList al = new ArrayList();
                for (int i = 0; i < ((row.Chapter as Chapter).ChapterElement.ConsistedChapters.Count); i++)
                {
                    LinkTemplate lt = (row.Chapter as Chapter).ChapterElement.ConsistedChapters[i];
                    // A template passes when there is no filter list, when the list is empty, or
                    // when the list contains its child chapter type. For example, "A;B" keeps only
                    // the templates whose child chapter type is A or B.
                    if (VisibleLinkTemplatesArray != null && VisibleLinkTemplatesArray.Count > 0 && !VisibleLinkTemplatesArray.Contains(lt.ChildChapter.Type))
                        continue;
                    // With empty templates hidden, a template is dropped when the row has no links
                    // to its child chapter, and also when Links is set and has none.
                    if (!ShowEmptyLinkTemplates && row.Links.FindChapterLinks(lt.ChildChapter).Count == 0)
                        continue;
                    if (!ShowEmptyLinkTemplates && Links != null && Links.FindChapterLinks(lt.ChildChapter).Count == 0)
                        continue;
                    al.Add(lt);
                }
                // GetProps runs for every kept template's child chapter, even in the flat mode
                // below where the templates themselves are not returned.
                foreach (LinkTemplate lt in al)
                {
                    if (lt.ChildChapter != null)
                        GetProps(lt.ChildChapter, true);
                }
                // Flat mode applies when templates are hidden and no filter string is set; the
                // row's links are then returned directly and the filtered list is discarded. When
                // a filter exists, templates are returned even though ShowLinkTemplates is false.
                if (!ShowLinkTemplates && VisibleLinkTemplatesArray == null)
                {
                    return Row.Links;
                }
                else
                    return al;
            }
            else
            {
                // A template's children are all the row's links to its child chapter; neither the
                // Links list nor ShowEmptyLinkTemplates applies at this level. Any other node,
                // such as a link, gets null children.
                LinkTemplate lt = node as LinkTemplate;
                if (lt != null)
                {
                    LinkList list = null;
                    list = row.Links.FindChapterLinks(lt.ChildChapter);
                    return list;
                }
                else
                    return null;
            }
        }
        /// <summary>
        /// On template rows, the _State column uses a plain text editor instead of the column's
        /// usual one.
        /// </summary>
        protected override void Tree_CustomNodeCellEdit(GetCustomNodeCellEditEventArgs e)
        {
            LinkTemplate lt = (GetDataRecordByNode(e.Node) as LinkTemplate);
            if (lt != null && e.Column.FieldName == "_State")
                e.RepositoryItem = GetRepositoryItem("RepositoryItemTextEdit");
            else
                base.Tree_CustomNodeCellEdit(e);
        }
        protected override TreeListViewInfo CreateViewInfo()
        {
            return new MyTreeListViewInfo(this);

        }



        /// <summary>
        /// Reshapes the layout of template rows so that the caption spans the whole row.
        /// </summary>
        class MyTreeListViewInfo : TreeListViewInfo
        {
            public MyTreeListViewInfo(TreeList fTreeList) : base(fTreeList) { }

            /// <summary>
            /// After the base layout, template rows keep only their horizontal lines. When there
            /// are more than two cells, the caption cell at index 1 is widened from its own left
            /// edge to the right edge of the last cell, and only the indicator and caption cells
            /// are kept. For example, a caption cell starting at x 40 and a last cell ending at x
            /// 400 give a width of 360; after the inset, the editor bounds start at 41 and are 358
            /// wide and 2 pixels shorter.
            /// </summary>
            protected override void CalcRowCellsInfo(RowInfo ri, ArrayList viewInfoList)
            {
                base.CalcRowCellsInfo(ri, viewInfoList);
                LinkTemplate lt = TreeList.GetDataRecordByNode(ri.Node) as LinkTemplate;
                if (lt != null)
                {
                    // The loop runs backwards so that removing an entry does not shift the indices
                    // still to be checked.
                    for (int i = ri.Lines.Count - 1; i >= 0; i--)
                        if ((ri.Lines[i] as LineInfo).Appearance.Name != "HorzLine")
                            ri.Lines.RemoveAt(i);
                    // With two or fewer cells, the layout is left exactly as the base computed it.
                    if (ri.Cells.Count > 2)
                    {
                        CellInfo indCell = (CellInfo)ri.Cells[0];
                        CellInfo captionCell = (CellInfo)ri.Cells[1];
                        CellInfo lastCell = (CellInfo)ri.Cells[ri.Cells.Count - 1];
                        Rectangle rect = new Rectangle(captionCell.Bounds.Location, new Size(lastCell.Bounds.Right - captionCell.Bounds.Left, captionCell.Bounds.Height));
                        // The view info is calculated for the full merged rectangle, and only the
                        // editor bounds get the 1-pixel inset.
                        captionCell.CalcViewInfo(GInfo.Graphics, Point.Empty, rect);
                        rect.Inflate(-1, -1);
                        captionCell.EditorViewInfo.Bounds = rect;
                        ri.Cells.Clear();
                        ri.Cells.Add(indCell);
                        ri.Cells.Add(captionCell);
                    }


                }
            }
            protected override TreeNodeCellState CalcRowCellState(CellInfo cell)
            {
                return base.CalcRowCellState(cell);
            }

        }

        /// <summary>
        /// Template nodes show their child chapter caption in every column except _RowImage, which
        /// gets the chapter image; all other nodes use the base values.
        /// </summary>
        protected override void GetCellValue(VirtualTreeGetCellValueInfo e)
        {
            LinkTemplate lt = e.Node as LinkTemplate;
            if (lt != null)
            {
                e.CellData = lt.ChildChapter.Caption;
                if (e.Column.FieldName == "_RowImage")
                {
                    e.CellData = lt.ChildChapter.Image;
                }
            }
            else
            {
                base.GetCellValue(e);
            }
        }

        protected override void SetCellValue(VirtualTreeSetCellValueInfo e)
        {
            base.SetCellValue(e);
        }

        /// <summary>
        /// After the base update, props are reloaded for every child chapter of the row's chapter
        /// element, whether or not the visibility filter would show it.
        /// </summary>
        protected override void UpdatePropsCaptions()
        {
            base.UpdatePropsCaptions();
            if (row != null)
                foreach (LinkTemplate t in row.ChapterElement.ConsistedChapters)
                {
                    if (t.ChildChapter != null)
                        GetProps(t.ChildChapter, true);
                }
        }

        /// <summary>
        /// DataSource is cleared only after the base disposal has run.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            DataSource = null;
        }

        /// <summary>
        /// The base update runs first. Rebinding to Row then happens inside an unbound-load block,
        /// an update block and a selection lock, which are closed in reverse order. Columns are
        /// created only when the bound row is not null. Expanding all nodes and refreshing come
        /// last, after all the blocks are closed.
        /// </summary>
        public override void UpdateTree()
        {
            base.UpdateTree();
            BeginUnboundLoad();
            BeginUpdate();
            LockSelected();
            DataSource = Row;
            if (DataSource != null)
                CreateTreeColumns();
            UnLockSelected();
            EndUpdate();
            EndUnboundLoad();
            ExpandAll();
            RefreshDataSource();
            Refresh();

        }
        #endregion
        #region Свойства
        public bool CreateSubchapters
        {
            get { return createSub; }
            set { createSub = value; }
        }
        #endregion

        /// <summary>
        /// Returns the first chapter resolved from VisibleLinkTemplates if it is a ChapterElement,
        /// and null otherwise or when no filter is set. The setter only forwards to the base, so
        /// reading back does not return the assigned value.
        /// </summary>
        public override ChapterElement FilterChapter
        {
            get
            {
                return VisibleLinkTemplatesList.FirstOrDefault() as ChapterElement;
            }
            set 
            { 
                base.FilterChapter=value;
            }
        }

        public override DBObject FilterObject
        {
            get { return Row; }
        }

        /// <summary>
        /// A non-empty base name wins. Otherwise, a row that implements IChapterType yields its
        /// chapter type followed by "_LinkGridTree", so a chapter type X gives "X_LinkGridTree".
        /// Any other case yields an empty string.
        /// </summary>
        public string FilterName
        {
            get
            {
                    if (base.FilterName != string.Empty && base.FilterName != null)
                        return base.FilterName;
                    else
                    {
                        DBObject filterRow = this.Row;
                        if (filterRow != null)
                        {
                            if (filterRow is IChapterType)
                            {
                                return (filterRow as IChapterType).ChapterType + "_LinkGridTree";
                            }
                        }
                        return "";
                    }
            }
            set
            {
                base.FilterName = value;
            }
        }
        #region Выборки
        /// <summary>
        /// Follows Parent links until level 0; node must not be null.
        /// </summary>
        IxsafenTreeNode GetRootNode(IxsafenTreeNode node)
        {
            IxsafenTreeNode r = node;
            while (r.Level != 0)
                r = r.Parent;
            return r;
        }
        public ObjectBaseList GetSelectedRows()
        {
            return new ObjectBaseList();
        }
        public LinkList GetSelectedLinks()
        {
            return new LinkList();
        }

        /// <summary>
        /// The chapter comes from SelectedLinkTemplate, so it follows the same rules for hidden
        /// templates.
        /// </summary>
        [Browsable(false)]
        public ChapterElement SelectedChapter
        {
            get 
            {
                if (SelectedLinkTemplate != null)
                {
                    return SelectedLinkTemplate.ChildChapter;
                }
                else
                    return null;
            }
        }
        #endregion
        #region Свойства доступа
        public string VisibleLinkTemplates
        {
            get { return visibleLinkTemplates; }
            // Clearing the cache makes the next read of VisibleLinkTemplatesArray split the new
            // string.
            set { visibleLinkTemplates = value; visibleLinkTemplatesArray = null; }
        }

        public List<string> VisibleLinkTemplatesArray
        {
            get 
            { 
                // Parsed lazily on first read and stays null when the string is null or blank.
                // Entries are kept exactly as split, without trimming, so "A; B" yields " B".
                if (visibleLinkTemplatesArray == null && visibleLinkTemplates != null && visibleLinkTemplates.Trim() != string.Empty)
                {
                    visibleLinkTemplatesArray = new List<string>();
                    visibleLinkTemplatesArray.AddRange(VisibleLinkTemplates.Split(';'));
                }
                return visibleLinkTemplatesArray; 
            }
        }

        /// <summary>
        /// A new list is built on each read; each entry is resolved through the active part, and
        /// entries with no matching chapter are skipped.
        /// </summary>
        public BaseChapterList VisibleLinkTemplatesList
        {
            get
            {
                BaseChapterList list = new BaseChapterList();
                if (VisibleLinkTemplatesArray != null)
                {
                    foreach (string s in VisibleLinkTemplatesArray)
                    {
                        BaseChapter chapter = Calculation.Database.Part.ActivePart.FindChapter(s);
                        if (chapter != null)
                            list.Add(chapter);
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Reading gives the first selected object, or null with no selection; writing replaces the
        /// whole selection with that single object.
        /// </summary>
        private object CurrentNode
        {
            get 
            {
                if (SelectedObjects.Length != 0)
                    return SelectedObjects[0];
                else
                    return null;
            }
            set
            {
                SelectedObjects = new object[] { value };
            }
        }

        [Browsable(false)]
        public LinkTemplate SelectedLinkTemplate
        {
            get
            {
                // With templates hidden and a row set, the selection is ignored. The loop keeps
                // overwriting result, so the last template that passes the filter is returned, or
                // null if none passes. For example, templates A, B and C with the filter "A;C"
                // give C.
                if (!ShowLinkTemplates)
                {
                    if (row != null)
                    {
                        LinkTemplate result = null;
                        for (int i = 0; i < (row.Chapter as Chapter).ChapterElement.ConsistedChapters.Count; i++)
                        {
                            LinkTemplate lt = (row.Chapter as Chapter).ChapterElement.ConsistedChapters[i];
                            if (VisibleLinkTemplatesArray != null && VisibleLinkTemplatesArray.Count > 0 && !VisibleLinkTemplatesArray.Contains(lt.ChildChapter.Type))
                                continue;
                            result = lt;
                        }
                        return result;
                    }
                }
                // Otherwise the result comes from the current node: a template is returned as is,
                // and a link gives its own template.
                if (CurrentNode != null && CurrentNode is LinkTemplate)
                {
                    return CurrentNode as LinkTemplate;
                }
                else if (CurrentNode is Link)
                {
                    return (CurrentNode as Link).LinkTemplate;
                }
                else
                    return null;
            }
            set
            {
            }
        }

        /// <summary>
        /// Templates are hidden by default, which enables the flat mode in GetChildNodes.
        /// </summary>
        bool showLinkTemplates = false;

        public bool ShowLinkTemplates
        {
            get { return showLinkTemplates; }
            set { showLinkTemplates = value; }
        }

        /// <summary>
        /// Empty templates are shown by default.
        /// </summary>
        bool showEmptyLinkTemplates = true;

        public bool ShowEmptyLinkTemplates
        {
            get { return showEmptyLinkTemplates; }
            set { showEmptyLinkTemplates = value; }
        }
        bool showRow = true;
        public bool ShowRow
        {
            get { return showRow; }
            set { showRow = value; }
        }

        /// <summary>
        /// Returns a link only when exactly one object is selected, and null when that object is
        /// not a Link.
        /// </summary>
        [Browsable(false)]
        public Link SelectedLink
        {
            get 
            {
                if (SelectedObjects.Length == 1)
                {
                    return CurrentNode as Link;
                }
                else
                    return null;
            }
            set 
            {
                CurrentNode = value;
            }
        }

        [Browsable(false)]
        public LinkList SelectedLinks
        {
            // Only the BaseLink items of the selection are kept, in selection order.
            get 
            {
                LinkList list = new LinkList();
                foreach (object o in SelectedObjects)
                {
                    BaseLink link = o as BaseLink;
                    if (link != null)
                        list.Add(link);
                }
                return list;
            }
            set
            {
                // The whole selection is replaced by the list's contents.
                object[] objs = value.ToArray();
                SelectedObjects = objs;
            }
        }

        bool showHidden = true;

        public bool ShowHidden
        {
            get { return showHidden; }
            set { showHidden = value; }
        }

        /// <summary>
        /// Needs exactly one selected object: a link gives its child row cast to Row, and a row
        /// gives itself.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Row SelectedRow
        {
            get 
            {
                if (SelectedObjects.Length == 1)
                {
                    if (CurrentNode != null && CurrentNode is Link)
                    {
                        return (Row)(CurrentNode as Link).ChildRow;
                    }
                    else if (CurrentNode != null && CurrentNode is Row)
                    {
                        return CurrentNode as Row;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Looks only at the first selected object, even when several are selected: a link gives
        /// its owning row, and a row gives itself.
        /// </summary>
        [Browsable(false)]
        public Row SelectedParentRow
        {
            get
            {
                if (CurrentNode != null && CurrentNode is Link)
                {
                    return (Row)(CurrentNode as Link).Row;
                }
                if (CurrentNode != null && CurrentNode is Row)
                {
                    return CurrentNode as Row;
                }
                else
                {
                    return null;
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Passed to CustomGetChildNodes handlers; Handled starts false and Nodes starts null, so the
    /// default child logic runs unless a handler changes them.
    /// </summary>
    public class GetChildNodesEventArgs : System.EventArgs
    {
        private Object node;
        private System.Collections.IList nodes;
        private bool handled = false;

        public GetChildNodesEventArgs(Object node)
        {
            this.Node = node;
        }

        public Object Node
        {
            get
            {
                return node;
            }

            set
            {
                node = value;
            }
        }
        public bool Handled
        {
            get
            {
                return handled;
            }

            set
            {
                handled = value;
            }
        }

        public System.Collections.IList Nodes
        {
            get
            {
                return nodes;
            }

            set
            {
                nodes = value;
            }
        }
    }
}
