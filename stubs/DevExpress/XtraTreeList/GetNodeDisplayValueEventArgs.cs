// Stands in for DevExpress.XtraTreeList.GetNodeDisplayValueEventArgs: lets the owner replace the value a cell shows.
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    public class GetNodeDisplayValueEventArgs : NodeColumnEventArgs
    {
        public GetNodeDisplayValueEventArgs(TreeListNode node, TreeListColumn column, object value)
            : base(node, column)
        {
            Value = value;
        }

        public object Value { get; set; }
    }
}
