// Stands in for DevExpress.XtraTreeList.TreeListMultiSelection: the selected nodes of a tree list.
using System.Collections;
using System.Collections.Generic;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    public class TreeListMultiSelection : IEnumerable<TreeListNode>
    {
        private readonly List<TreeListNode> nodes = new List<TreeListNode>();
        private readonly TreeList treeList;

        internal TreeListMultiSelection(TreeList treeList)
        {
            this.treeList = treeList;
        }

        public int Count
        {
            get { return nodes.Count; }
        }

        public TreeListNode this[int index]
        {
            get { return nodes[index]; }
        }

        public bool Contains(TreeListNode node)
        {
            return nodes.Contains(node);
        }

        public void Add(TreeListNode node)
        {
            if (node == null || nodes.Contains(node)) return;
            if (!treeList.OptionsSelection.MultiSelect) nodes.Clear();
            nodes.Add(node);
            treeList.OnSelectionChanged();
        }

        public void Add(IEnumerable<TreeListNode> nodes)
        {
            bool changed = false;
            foreach (TreeListNode node in nodes)
            {
                if (node == null || this.nodes.Contains(node)) continue;
                this.nodes.Add(node);
                changed = true;
            }
            if (changed) treeList.OnSelectionChanged();
        }

        public void Set(TreeListNode node)
        {
            nodes.Clear();
            if (node != null) nodes.Add(node);
            treeList.OnSelectionChanged();
        }

        public void Set(IEnumerable<TreeListNode> nodes)
        {
            this.nodes.Clear();
            foreach (TreeListNode node in nodes)
                if (node != null && !this.nodes.Contains(node)) this.nodes.Add(node);
            treeList.OnSelectionChanged();
        }

        public void Remove(TreeListNode node)
        {
            if (nodes.Remove(node)) treeList.OnSelectionChanged();
        }

        public void Clear()
        {
            if (nodes.Count == 0) return;
            nodes.Clear();
            treeList.OnSelectionChanged();
        }

        public IEnumerator<TreeListNode> GetEnumerator()
        {
            return nodes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return nodes.GetEnumerator();
        }
    }
}
