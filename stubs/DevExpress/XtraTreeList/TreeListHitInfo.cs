// Stands in for DevExpress.XtraTreeList.TreeListHitInfo: the node (and part) of a tree list under a point.
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    public class TreeListHitInfo
    {
        public TreeListHitInfo(HitInfoType hitInfoType, TreeListNode node, TreeListColumn column)
        {
            HitInfoType = hitInfoType;
            Node = node;
            Column = column;
        }

        public HitInfoType HitInfoType { get; }

        public TreeListNode Node { get; }

        public TreeListColumn Column { get; }
    }
}
