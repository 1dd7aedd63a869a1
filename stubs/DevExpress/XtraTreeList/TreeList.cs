// Stands in for DevExpress.XtraTreeList.TreeList: a TreeView whose nodes hold values per column (unbound, or built from a data source by key and parent fields).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Nodes.Operations;

namespace DevExpress.XtraTreeList
{
    public class TreeList : Control, ISupportInitialize
    {
        private readonly TreeView view = new TreeView();
        private readonly Dictionary<int, TreeListNode> nodesById = new Dictionary<int, TreeListNode>();
        private int nextId;
        private int initCount;
        private object dataSource;
        private TreeListNode focusedNode;
        private TreeListColumn focusedColumn;
        private bool syncing;

        public TreeList()
        {
            view.Dock = DockStyle.Fill;
            view.HideSelection = false;
            view.AfterSelect += View_AfterSelect;
            view.BeforeExpand += View_BeforeExpand;
            view.AfterExpand += (s, e) => AfterExpand?.Invoke(this, new NodeEventArgs(e.Node.Tag as TreeListNode));
            view.AfterCollapse += (s, e) => AfterCollapse?.Invoke(this, new NodeEventArgs(e.Node.Tag as TreeListNode));
            view.NodeMouseClick += View_NodeMouseClick;
            view.MouseDown += (s, e) => OnMouseDown(e);
            view.MouseUp += (s, e) => OnMouseUp(e);
            view.DoubleClick += (s, e) => OnDoubleClick(e);
            view.KeyDown += (s, e) => OnKeyDown(e);
            Controls.Add(view);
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

        public TreeListColumnCollection Columns { get; }

        public TreeListNodes Nodes { get; }

        public TreeListMultiSelection Selection { get; }

        public TreeListNodesIterator NodesIterator { get; }

        public TreeListOptionsView OptionsView { get; } = new TreeListOptionsView();

        public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();

        public TreeListOptionsSelection OptionsSelection { get; } = new TreeListOptionsSelection();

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
            set { focusedColumn = value; }
        }

        internal TreeView View
        {
            get { return view; }
        }

        public void BeginInit()
        {
            initCount++;
        }

        public void EndInit()
        {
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
                case TreeViewHitTestLocations.RightOfLabel: return new TreeListHitInfo(HitInfoType.Cell, node, FocusedColumn);
                case TreeViewHitTestLocations.PlusMinus: return new TreeListHitInfo(HitInfoType.Button, node, null);
                case TreeViewHitTestLocations.StateImage: return new TreeListHitInfo(HitInfoType.StateImage, node, null);
                case TreeViewHitTestLocations.Image: return new TreeListHitInfo(HitInfoType.SelectImage, node, null);
                default: return new TreeListHitInfo(view.ClientRectangle.Contains(pt) ? HitInfoType.Empty : HitInfoType.None, node, null);
            }
        }

        public void PostEditor()
        {
        }

        public void CloseEditor()
        {
        }

        // Builds the nodes from the data source: each record under the record whose key is its parent value.
        public void RefreshDataSource()
        {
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

        public void RefreshNode(TreeListNode node)
        {
            if (node == null) return;
            List<TreeListColumn> columns = VisibleColumns();
            node.TreeNode.Text = columns.Count == 0 ? Convert.ToString(node.GetValue(0))
                : string.Join(" | ", columns.Select(c => node.GetDisplayText(c)));
        }

        internal void RefreshNodeTexts()
        {
            if (initCount > 0) return;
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
        }

        // Ctrl+click adds or removes a node from the selection when several may be selected.
        private void View_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            TreeListNode node = e.Node.Tag as TreeListNode;
            if (node == null || !OptionsSelection.MultiSelect) return;
            if ((ModifierKeys & Keys.Control) != 0)
            {
                if (Selection.Contains(node)) Selection.Remove(node);
                else Selection.Add(node);
            }
            else Selection.Set(node);
        }
    }
}
