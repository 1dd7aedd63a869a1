using System;

namespace Calculation.BaseControls
{
    /// <summary>
    /// Data of a CustomTreeView event about one node.
    /// </summary>
    public class IxsafenTreeViewEventArgs : EventArgs
    {
        public IxsafenTreeViewEventArgs(IxsafenTreeNode node)
        {
            Node = node;
        }

        public IxsafenTreeNode Node { get; }
    }
}
