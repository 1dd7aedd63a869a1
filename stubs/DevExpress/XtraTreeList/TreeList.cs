// Stands in for DevExpress.XtraTreeList.TreeList: a TreeView whose nodes hold values per column (unbound, built from a data source by key and parent fields, or asked from the owner in virtual mode).
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System;
using DevExpress.Utils;
using DevExpress.XtraEditors.Container;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors;
using DevExpress.XtraPrinting;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Menu;
using DevExpress.XtraTreeList.Nodes.Operations;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.ViewInfo;

namespace DevExpress.XtraTreeList
{
    public class TreeList : EditorContainer, ITableSource
    {
        private readonly TreeView view = new TreeView();
        private readonly Panel header = new Panel { Dock = DockStyle.Top, Height = 20, Visible = false };
        private readonly Dictionary<int, TreeListNode> nodesById = new Dictionary<int, TreeListNode>();
        private int nextId;
        private int initCount;
        private object dataSource;
        private TreeListNode focusedNode;
        private TreeListColumn focusedColumn;
        private bool syncing;
        private TreeListViewInfo viewInfo;
        private BaseEdit editor;
        private RepositoryItem editSettings;
        private TreeListNode editNode;
        private TreeListColumn editColumn;
        private bool virtualMode;

        public TreeList()
        {
            view.Dock = DockStyle.Fill;
            view.HideSelection = false;
            // a left click anywhere on a row selects it, as on the tree list's cells (not only on the node's text)
            view.FullRowSelect = true;
            view.AfterSelect += View_AfterSelect;
            view.BeforeExpand += View_BeforeExpand;
            view.AfterExpand += (s, e) => View_AfterChangeExpanded(e.Node, AfterExpand);
            view.AfterCollapse += (s, e) => View_AfterChangeExpanded(e.Node, AfterCollapse);
            view.NodeMouseClick += View_NodeMouseClick;
            view.MouseDown += (s, e) => OnMouseDown(e);
            view.MouseUp += View_MouseUp;
            view.DoubleClick += (s, e) => OnDoubleClick(e);
            view.KeyDown += (s, e) =>
            {
                OnKeyDown(e);
                if (!e.Handled && e.KeyCode == Keys.F2) e.Handled = ShowEditor();
            };
            view.DrawNode += View_DrawNode;
            header.Paint += Header_Paint;
            // Mono's TreeView scrolls its rows sideways with its own scroll bar: the header goes with them
            ScrollBar sideways = typeof(TreeView).GetField("hbar", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(view) as ScrollBar;
            if (sideways != null) sideways.ValueChanged += (s, e) => header.Invalidate();
            view.Resize += (s, e) => { header.Invalidate(); view.Invalidate(); };
            Controls.Add(view);
            Controls.Add(header);
            Columns = new TreeListColumnCollection(this);
            Nodes = new TreeListNodes(this, null);
            Selection = new TreeListMultiSelection(this);
            NodesIterator = new TreeListNodesIterator(this);
        }

        public event FocusedNodeChangedEventHandler FocusedNodeChanged;

        public event EventHandler SelectionChanged;

        public event BeforeExpandEventHandler BeforeExpand;

        public event NodeEventHandler AfterExpand;

        public event NodeEventHandler AfterCollapse;

        public event VirtualTreeGetChildNodesEventHandler VirtualTreeGetChildNodes;

        public event VirtualTreeGetCellValueEventHandler VirtualTreeGetCellValue;

        public event VirtualTreeSetCellValueEventHandler VirtualTreeSetCellValue;

        public event GetCustomNodeCellEditEventHandler CustomNodeCellEdit;

        public event GetCustomNodeCellEditEventHandler CustomNodeCellEditForEditing;

        public event CancelEventHandler ShowingEditor;

        public event CellValueChangedEventHandler CellValueChanging;

        public event CellValueChangedEventHandler CellValueChanged;

        public event ColumnChangedEventHandler ColumnWidthChanged;

        public event ColumnChangedEventHandler ColumnPositionChanged;

        public event GetNodeDisplayValueEventHandler GetNodeDisplayValue;

        public event PopupMenuShowingEventHandler PopupMenuShowing;

        public event EventHandler LayoutUpdated;

        public event CustomDrawNodeCellEventHandler CustomDrawNodeCell;

        public event FilterNodeEventHandler FilterNode;

        public event GetCustomNodeCellStyleEventHandler NodeCellStyle;

        public event CompareNodeValuesEventHandler CompareNodeValues;

        public TreeListColumnCollection Columns { get; }

        public TreeListNodes Nodes { get; }

        public TreeListMultiSelection Selection { get; }

        public TreeListNodesIterator NodesIterator { get; }

        public TreeListOptionsView OptionsView { get; } = new TreeListOptionsView();

        public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();

        public TreeListOptionsSelection OptionsSelection { get; } = new TreeListOptionsSelection();

        public TreeListOptionsFilter OptionsFilter { get; } = new TreeListOptionsFilter();

        public TreeListFilterHelper FilterHelper { get; } = new TreeListFilterHelper();

        // Cells are selected with their whole node in the stand-in.
        public bool IsCellSelected(TreeListNode node, TreeListColumn column)
        {
            return Selection.Contains(node);
        }

        public string KeyFieldName { get; set; } = "ID";

        public string ParentFieldName { get; set; } = "ParentID";

        public object RootValue { get; set; } = 0;

        public object StateImageList
        {
            get { return view.StateImageList; }
            set { view.StateImageList = value as ImageList; }
        }

        public object SelectImageList
        {
            get { return view.ImageList; }
            set { view.ImageList = value as ImageList; }
        }

        public int AllNodesCount
        {
            get { return nodesById.Count; }
        }

        public object DataSource
        {
            get { return dataSource; }
            set
            {
                dataSource = value;
                RefreshDataSource();
            }
        }

        public TreeListNode FocusedNode
        {
            get { return focusedNode; }
            set { SetFocusedNode(value); }
        }

        public TreeListColumn FocusedColumn
        {
            get { return focusedColumn ?? VisibleColumns().FirstOrDefault(); }
            set { SetFocusedColumn(value); }
        }

        private void SetFocusedColumn(TreeListColumn column)
        {
            TreeListColumn old = focusedColumn;
            focusedColumn = column;
            if (old != column) FocusedColumnChanged?.Invoke(this, new FocusedColumnChangedEventArgs(old, column));
        }

        public event FocusedColumnChangedEventHandler FocusedColumnChanged;

        // Asked for each node's height; the TreeView shows one height for all rows, so RowHeight wins.
        public event CalcNodeHeightEventHandler CalcNodeHeight;

        // The height of every row.
        public int RowHeight
        {
            get { return view.ItemHeight; }
            set { view.ItemHeight = value; }
        }

        private DevExpress.XtraTreeList.Data.TreeListData data;

        // The cell values of the nodes as the tree reads them.
        public DevExpress.XtraTreeList.Data.TreeListData Data
        {
            get { return data ?? (data = CreateData()); }
        }

        protected DevExpress.XtraTreeList.Data.TreeListVirtualDataHelper VirtualDataHelper
        {
            get { return new DevExpress.XtraTreeList.Data.TreeListVirtualDataHelper(this); }
        }

        protected virtual DevExpress.XtraTreeList.Data.TreeListData CreateData()
        {
            return new DevExpress.XtraTreeList.Data.TreeListVirtualData(new DevExpress.XtraTreeList.Data.TreeListDataHelper(this), VirtualDataHelper);
        }

        internal TreeView View
        {
            get { return view; }
        }

        protected TreeListViewInfo ViewInfo
        {
            get { return viewInfo ?? (viewInfo = CreateViewInfo()); }
        }

        // True while the nodes come from VirtualTreeGetChildNodes/VirtualTreeGetCellValue.
        public bool IsVirtualMode
        {
            get { return virtualMode; }
        }

        public override void BeginInit()
        {
            base.BeginInit();
            initCount++;
        }

        public override void EndInit()
        {
            base.EndInit();
            if (initCount > 0) initCount--;
            if (initCount == 0) RefreshNodeTexts();
        }

        public void BeginUpdate()
        {
            view.BeginUpdate();
        }

        public void EndUpdate()
        {
            view.EndUpdate();
            LayoutUpdated?.Invoke(this, EventArgs.Empty);
        }

        public TreeListNode AppendNode(object nodeData, TreeListNode parentNode)
        {
            TreeListNode node = new TreeListNode(nextId++, this, parentNode, nodeData);
            nodesById[node.Id] = node;
            (parentNode == null ? Nodes : parentNode.Nodes).AddNode(node);
            node.TreeNode.Checked = false;
            RefreshNode(node);
            return node;
        }

        public TreeListNode AppendNode(object nodeData, TreeListNode parentNode, object tag)
        {
            TreeListNode node = AppendNode(nodeData, parentNode);
            node.Tag = tag;
            return node;
        }

        public TreeListNode AppendNode(object nodeData, int parentNodeId)
        {
            return AppendNode(nodeData, FindNodeByID(parentNodeId));
        }

        public void DeleteNode(TreeListNode node)
        {
            if (node == null) return;
            foreach (TreeListNode child in node.Nodes.ToArray()) DeleteNode(child);
            nodesById.Remove(node.Id);
            Selection.Remove(node);
            node.Owner.RemoveNode(node);
            if (focusedNode == node) SetFocusedNode(view.SelectedNode?.Tag as TreeListNode);
        }

        public void ClearNodes()
        {
            view.Nodes.Clear();
            nodesById.Clear();
            foreach (TreeListNode n in Nodes.ToArray()) Nodes.RemoveNode(n);
            Selection.Clear();
            SetFocusedNode(null);
        }

        public void ExpandAll()
        {
            view.ExpandAll();
        }

        public void CollapseAll()
        {
            view.CollapseAll();
        }

        public TreeListNode FindNodeByID(int nodeID)
        {
            TreeListNode node;
            return nodesById.TryGetValue(nodeID, out node) ? node : null;
        }

        public TreeListNode FindNodeByFieldValue(string fieldName, object cellValue)
        {
            return nodesById.Values.FirstOrDefault(n => Equals(n.GetValue(fieldName), cellValue));
        }

        public TreeListNode FindNodeByKeyID(object keyID)
        {
            return FindNodeByFieldValue(KeyFieldName, keyID);
        }

        public object GetDataRecordByNode(TreeListNode node)
        {
            return node == null ? null : node.Data;
        }

        public void MakeNodeVisible(TreeListNode node)
        {
            node?.TreeNode.EnsureVisible();
        }

        public void SetFocusedNode(TreeListNode node)
        {
            if (node == focusedNode) return;
            TreeListNode old = focusedNode;
            focusedNode = node;
            syncing = true;
            try { view.SelectedNode = node?.TreeNode; }
            finally { syncing = false; }
            if (!OptionsSelection.MultiSelect) Selection.Set(node);
            FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(old, node));
        }

        public TreeListHitInfo CalcHitInfo(Point pt)
        {
            TreeViewHitTestInfo info = view.HitTest(pt);
            TreeListNode node = info.Node?.Tag as TreeListNode;
            switch (info.Location)
            {
                case TreeViewHitTestLocations.Label:
                case TreeViewHitTestLocations.RightOfLabel: return new TreeListHitInfo(HitInfoType.Cell, node, (node == null ? null : ColumnAt(node, pt.X)) ?? FocusedColumn);
                case TreeViewHitTestLocations.PlusMinus: return new TreeListHitInfo(HitInfoType.Button, node, null);
                case TreeViewHitTestLocations.StateImage: return new TreeListHitInfo(HitInfoType.StateImage, node, null);
                case TreeViewHitTestLocations.Image: return new TreeListHitInfo(HitInfoType.SelectImage, node, null);
                default: return new TreeListHitInfo(view.ClientRectangle.Contains(pt) ? HitInfoType.Empty : HitInfoType.None, node, null);
            }
        }

        // The editor shown in a cell while it is edited (null when none is open).
        public BaseEdit ActiveEditor
        {
            get { return editor; }
        }

        // Hands the value of the open cell editor to the cell (converted to the type of the old value) and closes the editor.
        public void PostEditor()
        {
            if (editor == null) return;
            TreeListNode node = editNode;
            TreeListColumn column = editColumn;
            editor.DoValidate();
            object value = editor.EditValue;
            CloseEditor();
            object old = node.GetValue(column);
            // A text editor gives a string; it is turned into the type of the value the cell held.
            if (value is string && old != null && !(old is string) && old is IConvertible)
            {
                try { value = Convert.ChangeType(value, old.GetType()); }
                catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException) { return; }
            }
            if (!Equals(value, old)) ChangeCellValue(node, column, value);
        }

        public void CloseEditor()
        {
            if (editor == null) return;
            BaseEdit box = editor;
            editor = null;
            if (editSettings != null && editSettings.OwnerEdit == box) editSettings.OwnerEdit = null;
            editSettings = null;
            view.Controls.Remove(box);
            box.Dispose();
            view.Focus();
        }

        // Builds the nodes from the data source: each record under the record whose key is its parent value.
        public void RefreshDataSource()
        {
            virtualMode = dataSource != null && VirtualTreeGetChildNodes != null;
            if (virtualMode)
            {
                BeginUpdate();
                try
                {
                    ClearNodes();
                    AppendVirtualChildren(null, GetVirtualChildren(dataSource));
                }
                finally { EndUpdate(); }
                return;
            }
            IList list = dataSource == null ? null : ListBindingHelper.GetList(dataSource) as IList;
            if (list == null) return;
            PropertyDescriptorCollection props = ListBindingHelper.GetListItemProperties(list);
            PropertyDescriptor key = props.Find(KeyFieldName, true);
            PropertyDescriptor parent = props.Find(ParentFieldName, true);
            BeginUpdate();
            try
            {
                ClearNodes();
                if (key == null || parent == null)
                {
                    foreach (object record in list) AppendNode(record, null);
                    return;
                }
                HashSet<object> keys = new HashSet<object>(list.Cast<object>().Select(r => key.GetValue(r)));
                ILookup<object, object> children = list.Cast<object>().ToLookup(r => parent.GetValue(r) ?? DBNull.Value);
                foreach (object record in list)
                {
                    object p = parent.GetValue(record);
                    if (p == null || !keys.Contains(p)) AppendRecord(record, null, key, children);
                }
            }
            finally { EndUpdate(); }
        }

        // Shows the node as the texts of the cells its row keeps, coloured by NodeCellStyle and CustomDrawNodeCell.
        public void RefreshNode(TreeListNode node)
        {
            if (node == null) return;
            if (Columns.Count == 0 || VisibleColumns().Count == 0)
            {
                node.TreeNode.Text = Convert.ToString(node.GetValue(0));
                return;
            }
            FilterNode?.Invoke(this, new FilterNodeEventArgs(node));
            RowInfo ri = ViewInfo.CreateRowInfo(node);
            List<string> texts = new List<string>();
            List<TreeListColumn> cellColumns = new List<TreeListColumn>();
            bool first = true;
            // here custom drawing paints on a scratch surface, for the texts and colours it gives; View_DrawNode draws the cells
            using (Bitmap surface = new Bitmap(1, 1))
            using (Graphics graphics = Graphics.FromImage(surface))
            foreach (CellInfo cell in ri.Cells)
            {
                if (cell.Column == null) continue;
                AppearanceObject appearance = new AppearanceObject(cell.Column.AppearanceCell);
                NodeCellStyle?.Invoke(this, new GetCustomNodeCellStyleEventArgs(node, cell.Column, appearance));
                CustomDrawNodeCellEventArgs e = new CustomDrawNodeCellEventArgs(node, cell.Column, node.GetDisplayText(cell.Column), appearance, new DevExpress.Utils.Drawing.GraphicsCache(graphics), cell.Bounds);
                e.CellValue = node.GetValue(cell.Column);
                CustomDrawNodeCell?.Invoke(this, e);
                texts.Add(e.CellText);
                cellColumns.Add(cell.Column);
                if (first)
                {
                    node.TreeNode.ForeColor = appearance.ForeColor;
                    node.TreeNode.BackColor = appearance.BackColor;
                    if (appearance.Options.UseFont) node.TreeNode.NodeFont = appearance.Font;
                    first = false;
                }
            }
            node.CellTexts = texts.ToArray();
            node.CellColumns = cellColumns.ToArray();
            node.TreeNode.Text = string.Join(" | ", texts);
        }

        // The horizontal scroll position in pixels, kept for the caller to restore (the tree view scrolls itself).
        public int LeftCoord { get; set; }

        public List<TreeListColumn> GetVisibleColumns()
        {
            return VisibleColumns();
        }

        protected virtual TreeListViewInfo CreateViewInfo()
        {
            return new TreeListViewInfo(this);
        }

        protected virtual void OnAfterChangeExpanded(TreeListNode node, int prevIndex)
        {
        }

        // The editor settings of a cell: the column's, unless CustomNodeCellEdit gives others.
        public RepositoryItem GetCellEditor(TreeListNode node, TreeListColumn column, bool forEditing)
        {
            GetCustomNodeCellEditEventArgs e = new GetCustomNodeCellEditEventArgs(node, column, column?.ColumnEdit);
            CustomNodeCellEdit?.Invoke(this, e);
            if (forEditing) CustomNodeCellEditForEditing?.Invoke(this, e);
            return e.RepositoryItem;
        }

        // Opens a text editor over the focused cell when ShowingEditor allows it.
        public bool ShowEditor()
        {
            TreeListNode node = FocusedNode;
            TreeListColumn column = FocusedColumn;
            bool editable = node != null && column != null && OptionsBehavior.Editable && column.OptionsColumn.AllowEdit && !column.OptionsColumn.ReadOnly;
            CancelEventArgs e = new CancelEventArgs(!editable);
            ShowingEditor?.Invoke(this, e);
            if (e.Cancel || node == null || column == null) return false;
            CloseEditor();
            RepositoryItem settings = GetCellEditor(node, column, true);
            editNode = node;
            editColumn = column;
            Rectangle bounds = node.TreeNode.Bounds;
            List<TreeListColumn> columns = VisibleColumns();
            int index = columns.IndexOf(column);
            if (view.DrawMode == TreeViewDrawMode.OwnerDrawText && index > 0)
            {
                int[] edges = ColumnEdges(columns);
                bounds = new Rectangle(edges[index], bounds.Y, edges[index + 1] - edges[index], bounds.Height);
            }
            editor = settings != null ? settings.CreateEditor() : new TextEdit();
            editor.EditValue = node.GetValue(column);
            if (settings != null)
            {
                // The cell's editor settings report the editor's changes, with the editor as sender.
                editSettings = settings;
                settings.OwnerEdit = editor;
                editor.EditValueChanging += (s, a) => settings.RaiseEditValueChanging(s, a);
                editor.EditValueChanged += (s, a) => settings.RaiseEditValueChanged(EventArgs.Empty);
            }
            editor.Bounds = new Rectangle(bounds.X, bounds.Y, Math.Max(100, view.DrawMode == TreeViewDrawMode.OwnerDrawText ? bounds.Width : view.ClientSize.Width - bounds.X), Math.Max(bounds.Height, 20));
            editor.KeyDown += (s, a) =>
            {
                if (a.KeyCode == Keys.Enter) { PostEditor(); a.Handled = true; }
                else if (a.KeyCode == Keys.Escape) { CloseEditor(); a.Handled = true; }
            };
            editor.Leave += (s, a) => PostEditor();
            view.Controls.Add(editor);
            editor.Focus();
            editor.SelectAll();
            return true;
        }

        internal object GetDisplayValue(TreeListNode node, TreeListColumn column, object value)
        {
            if (GetNodeDisplayValue == null) return value;
            GetNodeDisplayValueEventArgs e = new GetNodeDisplayValueEventArgs(node, column, value);
            GetNodeDisplayValue(this, e);
            return e.Value;
        }

        internal void OnColumnWidthChanged(TreeListColumn column)
        {
            ColumnWidthChanged?.Invoke(this, new ColumnChangedEventArgs(column));
            header.Invalidate();
            view.Invalidate();
        }

        internal void OnColumnPositionChanged(TreeListColumn column)
        {
            ColumnPositionChanged?.Invoke(this, new ColumnChangedEventArgs(column));
            RefreshNodeTexts();
        }

        // Sets a cell value: virtual nodes hand it to VirtualTreeSetCellValue; CellValueChanging/CellValueChanged are raised around it.
        internal bool ChangeCellValue(TreeListNode node, TreeListColumn column, object value)
        {
            CellValueChanging?.Invoke(this, new CellValueChangedEventArgs(node, column, value));
            if (node.IsVirtual)
            {
                VirtualTreeSetCellValueInfo info = new VirtualTreeSetCellValueInfo(node.GetValue(column), value, node.Data, column);
                VirtualTreeSetCellValue?.Invoke(this, info);
                if (info.Cancel) return false;
            }
            else if (!node.StoreValue(column, value)) return false;
            RefreshNode(node);
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(node, column, value));
            return true;
        }

        internal int CompareNodes(TreeListNode node1, TreeListNode node2, TreeListColumn column, System.Windows.Forms.SortOrder order)
        {
            object v1 = node1.GetValue(column);
            object v2 = node2.GetValue(column);
            CompareNodeValuesEventArgs e = new CompareNodeValuesEventArgs(node1, node2, v1, v2, column, order);
            e.Result = Comparer.Default.Compare(v1 is DBNull ? null : v1, v2 is DBNull ? null : v2);
            CompareNodeValues?.Invoke(this, e);
            return order == System.Windows.Forms.SortOrder.Descending ? -e.Result : e.Result;
        }

        private IList GetVirtualChildren(object data)
        {
            VirtualTreeGetChildNodesInfo info = new VirtualTreeGetChildNodesInfo(data);
            VirtualTreeGetChildNodes?.Invoke(this, info);
            return info.Children;
        }

        private void AppendVirtualChildren(TreeListNode parentNode, IList children)
        {
            if (children == null) return;
            foreach (object child in children)
            {
                TreeListNode node = AppendNode(child, parentNode);
                node.IsVirtual = true;
                // The children are asked one level ahead, so the node shows an expand button only when it has some.
                node.PendingChildren = GetVirtualChildren(child);
                if (node.PendingChildren != null && node.PendingChildren.Count > 0) node.TreeNode.Nodes.Add(new TreeNode());
                RefreshNode(node);
            }
        }

        private void LoadPendingChildren(TreeListNode node)
        {
            if (node == null || node.PendingChildren == null) return;
            IList children = node.PendingChildren;
            node.PendingChildren = null;
            node.TreeNode.Nodes.Clear();
            AppendVirtualChildren(node, children);
        }

        internal void RefreshNodeTexts()
        {
            if (initCount > 0) return;
            // With several columns the cells are drawn under a header row, each at its column's place.
            bool columnsShown = OptionsView.ShowColumns && VisibleColumns().Count > 1;
            header.Visible = columnsShown;
            view.DrawMode = columnsShown ? TreeViewDrawMode.OwnerDrawText : TreeViewDrawMode.Normal;
            header.Invalidate();
            view.CheckBoxes = OptionsView.ShowCheckBoxes;
            foreach (TreeListNode node in nodesById.Values) RefreshNode(node);
        }

        internal TreeListColumn FindColumn(object columnID)
        {
            if (columnID is TreeListColumn) return (TreeListColumn)columnID;
            if (columnID is string) return Columns.ColumnByFieldName((string)columnID);
            if (columnID is int && (int)columnID >= 0 && (int)columnID < Columns.Count) return Columns[(int)columnID];
            return null;
        }

        internal object GetNodeValue(TreeListNode node, TreeListColumn column, object columnID)
        {
            // DevExpress asks a virtual tree for cells of its columns only.
            if (node.IsVirtual && column == null) return null;
            if (node.IsVirtual)
            {
                VirtualTreeGetCellValueInfo info = new VirtualTreeGetCellValueInfo(node.Data, column);
                VirtualTreeGetCellValue?.Invoke(this, info);
                return info.CellData;
            }
            object[] values = node.Data as object[];
            if (values != null)
            {
                int index = column != null ? column.AbsoluteIndex : columnID is int ? (int)columnID : -1;
                return index >= 0 && index < values.Length ? values[index] : null;
            }
            if (node.Data == null) return null;
            string field = column != null ? column.FieldName : columnID as string;
            if (string.IsNullOrEmpty(field)) return columnID is int && (int)columnID == 0 ? node.Data : null;
            PropertyDescriptor pd = TypeDescriptor.GetProperties(node.Data).Find(field, true);
            return pd == null ? null : pd.GetValue(node.Data);
        }

        internal void SetRecordValue(object record, string fieldName, object value)
        {
            if (record == null) return;
            PropertyDescriptor pd = TypeDescriptor.GetProperties(record).Find(fieldName, true);
            if (pd != null && !pd.IsReadOnly) pd.SetValue(record, value);
        }

        internal void OnSelectionChanged()
        {
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        private void AppendRecord(object record, TreeListNode parentNode, PropertyDescriptor key, ILookup<object, object> children)
        {
            TreeListNode node = AppendNode(record, parentNode);
            object k = key.GetValue(record);
            if (k == null) return;
            foreach (object child in children[k])
                if (!ReferenceEquals(child, record)) AppendRecord(child, node, key, children);
        }

        private List<TreeListColumn> VisibleColumns()
        {
            return Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ToList();
        }

        private void View_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (syncing) return;
            SetFocusedNode(e.Node?.Tag as TreeListNode);
        }

        private void View_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            BeforeExpandEventArgs args = new BeforeExpandEventArgs(e.Node.Tag as TreeListNode);
            BeforeExpand?.Invoke(this, args);
            e.Cancel = !args.CanExpand;
            if (!e.Cancel) LoadPendingChildren(e.Node.Tag as TreeListNode);
        }

        // The left edges of the shown columns and, last, the right edge of the last one (the first starts at the tree's left edge),
        // as the rows are scrolled sideways. With AutoWidth the columns not of fixed width share, by their widths, what the fixed
        // ones leave of the view (none gets narrower).
        private static readonly System.Reflection.FieldInfo sidewaysOffset = typeof(TreeView).GetField("hbar_offset", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

        private int[] ColumnEdges(List<TreeListColumn> columns)
        {
            int[] edges = new int[columns.Count + 1];
            edges[0] = -((int?)sidewaysOffset?.GetValue(view) ?? 0);
            int fixedWidth = columns.Where(c => c.OptionsColumn.FixedWidth).Sum(c => c.Width), shared = columns.Sum(c => c.Width) - fixedWidth;
            for (int i = 0; i < columns.Count; i++)
                edges[i + 1] = edges[i] + (OptionsView.AutoWidth && !columns[i].OptionsColumn.FixedWidth && shared > 0 ? Math.Max(columns[i].Width, (view.ClientSize.Width - fixedWidth) * columns[i].Width / shared) : columns[i].Width);
            return edges;
        }

        private void Header_Paint(object sender, PaintEventArgs e)
        {
            List<TreeListColumn> columns = VisibleColumns();
            int[] edges = ColumnEdges(columns);
            for (int i = 0; i < columns.Count; i++)
            {
                Rectangle r = new Rectangle(edges[i], 0, edges[i + 1] - edges[i], header.Height);
                ControlPaint.DrawButton(e.Graphics, r, ButtonState.Normal);
                TextRenderer.DrawText(e.Graphics, columns[i].Caption, columns[i].AppearanceHeader.Options.UseFont ? columns[i].AppearanceHeader.Font : Font, r, SystemColors.ControlText, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            }
        }

        // Draws the cells the node's row keeps at their columns' places, each up to the next kept cell (the last one to the
        // last column); the first cell starts after the tree lines.
        private void View_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            TreeListNode node = e.Node.Tag as TreeListNode;
            if (view.DrawMode == TreeViewDrawMode.Normal || node == null || node.CellTexts == null || e.Bounds.IsEmpty)
            {
                e.DrawDefault = true;
                return;
            }
            List<TreeListColumn> columns = VisibleColumns();
            bool selected = (e.State & TreeNodeStates.Selected) != 0;
            Rectangle row = new Rectangle(e.Bounds.X, e.Bounds.Y, Math.Max(e.Bounds.Width, view.ClientSize.Width - e.Bounds.X), e.Bounds.Height);
            Color back = selected ? (view.Focused ? SystemColors.Highlight : SystemColors.Control) : (e.Node.BackColor.IsEmpty ? view.BackColor : e.Node.BackColor);
            Color fore = selected && view.Focused ? SystemColors.HighlightText : (e.Node.ForeColor.IsEmpty ? view.ForeColor : e.Node.ForeColor);
            using (SolidBrush brush = new SolidBrush(back)) e.Graphics.FillRectangle(brush, row);
            Font font = e.Node.NodeFont ?? view.Font;
            int[] edges = ColumnEdges(columns);
            for (int i = 0; i < node.CellTexts.Length; i++)
            {
                TreeListColumn column = node.CellColumns[i];
                int first = columns.IndexOf(column);
                int last = i + 1 < node.CellColumns.Length ? columns.IndexOf(node.CellColumns[i + 1]) - 1 : columns.Count - 1;
                if (first < 0 || last < first) continue;
                int left = first == 0 ? e.Bounds.X : edges[first];
                int right = edges[last + 1];
                if (right <= left) continue;
                Rectangle cell = new Rectangle(left, e.Bounds.Y, right - left, e.Bounds.Height);
                // a CustomDrawNodeCell handler that draws the cell itself leaves out its text
                CustomDrawNodeCellEventArgs custom = new CustomDrawNodeCellEventArgs(node, column, node.CellTexts[i], new AppearanceObject(column.AppearanceCell), new DevExpress.Utils.Drawing.GraphicsCache(e.Graphics), cell) { CellValue = node.GetValue(column) };
                CustomDrawNodeCell?.Invoke(this, custom);
                if (custom.Handled) continue;
                TextRenderer.DrawText(e.Graphics, node.CellTexts[i], font, cell, fore, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
            }
        }

        // The column under x: by the columns' places when they are drawn apart, else by the parts of the node's text ("a | b | c").
        private TreeListColumn ColumnAt(TreeListNode node, int x)
        {
            List<TreeListColumn> columns = VisibleColumns();
            if (columns.Count < 2) return columns.FirstOrDefault();
            if (view.DrawMode == TreeViewDrawMode.OwnerDrawText)
            {
                int[] edges = ColumnEdges(columns);
                for (int i = 0; i < columns.Count; i++)
                    if (x < edges[i + 1]) return columns[i];
                return columns[columns.Count - 1];
            }
            Font font = node.TreeNode.NodeFont ?? view.Font;
            int left = node.TreeNode.Bounds.X;
            foreach (TreeListColumn column in columns)
            {
                left += TextRenderer.MeasureText(node.GetDisplayText(column) + " | ", font).Width;
                if (x < left) return column;
            }
            return columns[columns.Count - 1];
        }

        private void View_AfterChangeExpanded(TreeNode treeNode, NodeEventHandler handler)
        {
            TreeListNode node = treeNode.Tag as TreeListNode;
            if (node == null) return;
            OnAfterChangeExpanded(node, node.Owner.IndexOf(node));
            handler?.Invoke(this, new NodeEventArgs(node));
        }

        // A right click offers the node's menu through PopupMenuShowing.
        private void View_MouseUp(object sender, MouseEventArgs e)
        {
            OnMouseUp(e);
            if (e.Button != MouseButtons.Right) return;
            TreeListNode node = view.GetNodeAt(e.Location)?.Tag as TreeListNode;
            TreeListMenu menu = new TreeListNodeMenu(this, node);
            PopupMenuShowingEventArgs args = new PopupMenuShowingEventArgs(menu, e.Location);
            PopupMenuShowing?.Invoke(this, args);
            if (args.Allow) menu.ShowPopup(this, e.Location);
        }

        // Ctrl+click adds or removes a node from the selection when several may be selected.
        private void View_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            TreeListNode node = e.Node.Tag as TreeListNode;
            if (node != null) SetFocusedColumn(ColumnAt(node, e.X) ?? focusedColumn);
            if (node == null || !OptionsSelection.MultiSelect) return;
            if ((ModifierKeys & Keys.Control) != 0)
            {
                if (Selection.Contains(node)) Selection.Remove(node);
                else Selection.Add(node);
            }
            else Selection.Set(node);
        }

        public TreeListBandCollection Bands { get; } = new TreeListBandCollection();

        public TreeListOptionsPrint OptionsPrint { get; } = new TreeListOptionsPrint();

        // The index among the shown nodes of the node at the top of the view.
        public int TopVisibleNodeIndex
        {
            get { return view.TopNode == null ? 0 : GetVisibleIndexByNode(view.TopNode.Tag as TreeListNode); }
            set
            {
                TreeNode n = view.Nodes.Count == 0 ? null : view.Nodes[0];
                for (int i = 0; i < value && n != null; i++) n = n.NextVisibleNode;
                if (n != null) view.TopNode = n;
            }
        }

        // The index of a node among the shown (expanded) nodes, or -1.
        public int GetVisibleIndexByNode(TreeListNode node)
        {
            if (node == null) return -1;
            int index = 0;
            for (TreeNode n = view.Nodes.Count == 0 ? null : view.Nodes[0]; n != null; n = n.NextVisibleNode, index++)
                if (n == node.TreeNode) return index;
            return -1;
        }

        public void BeginUnboundLoad()
        {
            BeginUpdate();
        }

        public void EndUnboundLoad()
        {
            EndUpdate();
            RefreshNodeTexts();
        }

        public void ExportToXlsx(string filePath, XlsxExportOptionsEx options)
        {
            TableExporter.ExportToXlsx(this, filePath, options);
        }
    
        string[] ITableSource.GetColumnCaptions()
        {
            return VisibleColumns().Select(c => c.Caption).ToArray();
        }

        string[] ITableSource.GetColumnFieldNames()
        {
            return VisibleColumns().Select(c => c.FieldName).ToArray();
        }

        // The nodes in tree order (all of them with OptionsPrint.PrintAllNodes, else the expanded ones); the first cell's text is indented by level.
        IEnumerable<KeyValuePair<int, object[]>> ITableSource.GetRows(bool asText)
        {
            List<TreeListColumn> columns = VisibleColumns();
            IsPrinting = true;
            try
            {
                foreach (TreeListNode node in PrintNodes(Nodes))
                {
                    object[] values = columns.Select(c => asText ? (object)node.GetDisplayText(c) : node.GetValue(c)).ToArray();
                    if (asText && values.Length > 0) values[0] = new string(' ', 2 * node.Level) + values[0];
                    yield return new KeyValuePair<int, object[]>(node.Id, values);
                }
            }
            finally { IsPrinting = false; }
        }

        private IEnumerable<TreeListNode> PrintNodes(TreeListNodes nodes)
        {
            foreach (TreeListNode node in nodes)
            {
                yield return node;
                if (OptionsPrint.PrintAllNodes) LoadPendingChildren(node);
                if (OptionsPrint.PrintAllNodes || node.Expanded)
                    foreach (TreeListNode child in PrintNodes(node.Nodes)) yield return child;
            }
        }
}
}
