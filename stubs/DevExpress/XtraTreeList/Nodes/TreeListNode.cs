// Stands in for DevExpress.XtraTreeList.Nodes.TreeListNode: a node of a tree list, holding one value per column, shown as a TreeNode.
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList.Columns;

namespace DevExpress.XtraTreeList.Nodes
{
    public class TreeListNode
    {
        private object data;

        internal TreeListNode(int id, TreeList treeList, TreeListNode parentNode, object data)
        {
            Id = id;
            TreeList = treeList;
            ParentNode = parentNode;
            this.data = data;
            Nodes = new TreeListNodes(treeList, this);
            TreeNode = new TreeNode { Tag = this };
        }

        public int Id { get; }

        public TreeList TreeList { get; }

        public TreeListNode ParentNode { get; }

        public TreeListNodes Nodes { get; }

        public object Tag { get; set; }

        internal TreeNode TreeNode { get; }

        // Set for nodes of a tree list in virtual mode: the data object's children not yet made into nodes.
        internal bool IsVirtual { get; set; }

        internal System.Collections.IList PendingChildren { get; set; }

        // The texts of the shown cells, as the tree list last drew the node.
        internal string[] CellTexts { get; set; }

        // The columns of those cells.
        internal TreeListColumn[] CellColumns { get; set; }

        // The node's data: an object[] of column values (unbound) or the data source record.
        internal object Data
        {
            get { return data; }
        }

        public TreeListNodes Owner
        {
            get { return ParentNode == null ? TreeList.Nodes : ParentNode.Nodes; }
        }

        public int Level
        {
            get { return ParentNode == null ? 0 : ParentNode.Level + 1; }
        }

        public bool HasChildren
        {
            get { return Nodes.Count > 0 || (PendingChildren != null && PendingChildren.Count > 0); }
        }

        public TreeListNode RootNode
        {
            get { return ParentNode == null ? this : ParentNode.RootNode; }
        }

        public TreeListNode PrevNode
        {
            get { int i = Owner.IndexOf(this); return i > 0 ? Owner[i - 1] : null; }
        }

        public TreeListNode NextNode
        {
            get { int i = Owner.IndexOf(this); return i >= 0 && i < Owner.Count - 1 ? Owner[i + 1] : null; }
        }

        public bool Expanded
        {
            get { return TreeNode.IsExpanded; }
            set
            {
                if (value) TreeNode.Expand();
                else TreeNode.Collapse();
            }
        }

        public bool Checked
        {
            get { return TreeNode.Checked; }
            set { TreeNode.Checked = value; }
        }

        public bool Visible { get; set; } = true;

        public bool Selected
        {
            get { return TreeList.Selection.Contains(this); }
            set
            {
                if (value) TreeList.Selection.Add(this);
                else TreeList.Selection.Remove(this);
            }
        }

        public bool Focused
        {
            get { return TreeList.FocusedNode == this; }
        }

        public int ImageIndex
        {
            get { return TreeNode.ImageIndex; }
            set { TreeNode.ImageIndex = value; }
        }

        public int SelectImageIndex
        {
            get { return TreeNode.SelectedImageIndex; }
            set { TreeNode.SelectedImageIndex = value; }
        }

        public int StateImageIndex
        {
            get { return TreeNode.StateImageIndex; }
            set { TreeNode.StateImageIndex = value; }
        }

        public object this[object columnID]
        {
            get { return GetValue(columnID); }
            set { SetValue(columnID, value); }
        }

        public object GetValue(object columnID)
        {
            return TreeList.GetNodeValue(this, TreeList.FindColumn(columnID), columnID);
        }

        public void SetValue(object columnID, object value)
        {
            TreeListColumn column = TreeList.FindColumn(columnID);
            if (column == null) return;
            TreeList.ChangeCellValue(this, column, value);
        }

        // Keeps a value in the node's own data (unbound values or the record's field).
        internal bool StoreValue(TreeListColumn column, object value)
        {
            object[] values = data as object[];
            if (values != null)
            {
                int index = column.AbsoluteIndex;
                if (index >= values.Length) Array.Resize(ref values, TreeList.Columns.Count);
                values[index] = value;
                data = values;
            }
            else
            {
                TreeList.SetRecordValue(data, column.FieldName, value);
            }
            return true;
        }

        public string GetDisplayText(object columnID)
        {
            TreeListColumn column = TreeList.FindColumn(columnID);
            object value = GetValue(columnID);
            if (column != null) value = TreeList.GetDisplayValue(this, column, value);
            RepositoryItem editor = column == null ? null : TreeList.GetCellEditor(this, column, false);
            if (editor != null) return editor.GetDisplayText(value);
            if (column != null) return column.Format.GetDisplayText(value);
            return Convert.ToString(value);
        }

        public void ExpandAll()
        {
            TreeNode.ExpandAll();
        }

        public override string ToString()
        {
            return TreeNode.Text;
        }
    }
}
