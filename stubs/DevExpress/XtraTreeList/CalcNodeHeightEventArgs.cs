// Stands in for DevExpress.XtraTreeList.CalcNodeHeightEventArgs: the node and the height asked for it.
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    public class CalcNodeHeightEventArgs : NodeEventArgs
    {
        public CalcNodeHeightEventArgs(TreeListNode node, int nodeHeight)
            : base(node)
        {
            NodeHeight = nodeHeight;
        }

        public int NodeHeight { get; set; }
    }
}
