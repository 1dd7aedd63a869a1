// Stands in for DevExpress.XtraTreeList.Nodes.TreeListNodes: the child nodes of a node (or the root nodes of a tree list).
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DevExpress.XtraTreeList.Nodes
{
    public class TreeListNodes : IEnumerable<TreeListNode>
    {
        private readonly List<TreeListNode> nodes = new List<TreeListNode>();

        internal TreeListNodes(TreeList treeList, TreeListNode parentNode)
        {
            TreeList = treeList;
            ParentNode = parentNode;
        }

        public TreeList TreeList { get; }

        public TreeListNode ParentNode { get; }

        public int Count
        {
            get { return nodes.Count; }
        }

        public TreeListNode this[int index]
        {
            get { return nodes[index]; }
        }

        public TreeListNode FirstNode
        {
            get { return nodes.Count > 0 ? nodes[0] : null; }
        }

        public TreeListNode LastNode
        {
            get { return nodes.Count > 0 ? nodes[nodes.Count - 1] : null; }
        }

        public TreeListNode Add(object nodeData)
        {
            return TreeList.AppendNode(nodeData, ParentNode);
        }

        public int IndexOf(TreeListNode node)
        {
            return nodes.IndexOf(node);
        }

        public void Remove(TreeListNode node)
        {
            TreeList.DeleteNode(node);
        }

        public void Clear()
        {
            foreach (TreeListNode n in nodes.ToArray()) TreeList.DeleteNode(n);
        }

        public IEnumerator<TreeListNode> GetEnumerator()
        {
            return nodes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return nodes.GetEnumerator();
        }

        internal TreeNodeCollection TreeNodes
        {
            get { return ParentNode == null ? TreeList.View.Nodes : ParentNode.TreeNode.Nodes; }
        }

        internal void AddNode(TreeListNode node)
        {
            nodes.Add(node);
            TreeNodes.Add(node.TreeNode);
        }

        internal void RemoveNode(TreeListNode node)
        {
            nodes.Remove(node);
            node.TreeNode.Remove();
        }
    }
}
