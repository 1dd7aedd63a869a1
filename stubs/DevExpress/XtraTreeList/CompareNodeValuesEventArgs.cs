// Stands in for DevExpress.XtraTreeList.CompareNodeValuesEventArgs: lets the owner compare two nodes when sorting by a column.
using System;
using DevExpress.Data;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    public class CompareNodeValuesEventArgs : EventArgs
    {
        public CompareNodeValuesEventArgs(TreeListNode node1, TreeListNode node2, object nodeValue1, object nodeValue2, TreeListColumn column, System.Windows.Forms.SortOrder sortOrder)
        {
            Node1 = node1;
            Node2 = node2;
            NodeValue1 = nodeValue1;
            NodeValue2 = nodeValue2;
            Column = column;
            SortOrder = sortOrder;
        }

        public TreeListNode Node1 { get; }

        public TreeListNode Node2 { get; }

        public object NodeValue1 { get; }

        public object NodeValue2 { get; }

        public TreeListColumn Column { get; }

        public System.Windows.Forms.SortOrder SortOrder { get; }

        public int Result { get; set; }
    }
}
