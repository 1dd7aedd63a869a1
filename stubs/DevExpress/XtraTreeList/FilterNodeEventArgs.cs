// Stands in for DevExpress.XtraTreeList.FilterNodeEventArgs: lets the owner decide whether a node is shown.
using System;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    public class FilterNodeEventArgs : EventArgs
    {
        public FilterNodeEventArgs(TreeListNode node)
        {
            Node = node;
        }

        public TreeListNode Node { get; }

        public bool Handled { get; set; }
    }
}
