// Stands in for the DevExpress.XtraTreeList event data naming a node and a column.
using System;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    public class NodeColumnEventArgs : EventArgs
    {
        public NodeColumnEventArgs(TreeListNode node, TreeListColumn column)
        {
            Node = node;
            Column = column;
        }

        public TreeListNode Node { get; }

        public TreeListColumn Column { get; }
    }
}
