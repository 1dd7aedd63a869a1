using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Calculation.BaseControls
{
    /// <summary>
    /// List of tree nodes. The list of a node's children has that node as owner and makes it the
    /// parent of every node added; a list without owner (a selection, a search result) only
    /// holds the nodes.
    /// </summary>
    public class IxsafenTreeNodeList : Collection<IxsafenTreeNode>
    {
        private readonly IxsafenTreeNode owner;

        public IxsafenTreeNodeList(IxsafenTreeNode owner)
        {
            this.owner = owner;
        }

        public void AddRange(IEnumerable<IxsafenTreeNode> nodes)
        {
            foreach (IxsafenTreeNode node in new List<IxsafenTreeNode>(nodes))
                Add(node);
        }

        protected override void InsertItem(int index, IxsafenTreeNode item)
        {
            if (owner != null)
            {
                if (item.Parent != null && item.Parent != owner)
                    item.Parent.Nodes.Remove(item);
                item.Parent = owner;
            }
            base.InsertItem(index, item);
            Changed();
        }

        protected override void RemoveItem(int index)
        {
            IxsafenTreeNode item = this[index];
            base.RemoveItem(index);
            if (owner != null && item.Parent == owner)
                item.Parent = null;
            Changed();
        }

        protected override void ClearItems()
        {
            if (owner != null)
                foreach (IxsafenTreeNode item in this)
                    if (item.Parent == owner)
                        item.Parent = null;
            base.ClearItems();
            Changed();
        }

        private void Changed()
        {
            CustomTreeView tree = owner == null ? null : owner.TreeView;
            if (tree != null)
                tree.NodesChanged();
        }
    }
}
