using System.ComponentModel;

namespace Calculation.BaseControls
{
    /// <summary>
    /// Data of a CustomTreeView event about one node that a handler may cancel.
    /// </summary>
    public class IxsafenTreeViewCancelEventArgs : CancelEventArgs
    {
        public IxsafenTreeViewCancelEventArgs(IxsafenTreeNode node)
        {
            Node = node;
        }

        public IxsafenTreeNode Node { get; }
    }
}
