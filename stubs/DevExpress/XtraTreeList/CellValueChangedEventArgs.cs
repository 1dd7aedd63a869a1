// Stands in for DevExpress.XtraTreeList.CellValueChangedEventArgs: the new value of a tree list cell.
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    public class CellValueChangedEventArgs : NodeColumnEventArgs
    {
        public CellValueChangedEventArgs(TreeListNode node, TreeListColumn column, object value)
            : base(node, column)
        {
            Value = value;
        }

        public object Value { get; set; }

        public string ChangedByUser { get; set; }
    }
}
