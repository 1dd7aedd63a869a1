// Stands in for DevExpress.XtraTreeList.BeforeExpandEventArgs: a node about to expand; CanExpand false keeps it closed.
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    public class BeforeExpandEventArgs : NodeEventArgs
    {
        public BeforeExpandEventArgs(TreeListNode node)
            : base(node)
        {
        }

        public bool CanExpand { get; set; } = true;
    }
}
