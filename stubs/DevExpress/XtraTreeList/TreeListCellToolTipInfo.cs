// Stands in for DevExpress.XtraTreeList.TreeListCellToolTipInfo: the tree list cell a tool tip is shown for.
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    public class TreeListCellToolTipInfo
    {
        public TreeListCellToolTipInfo(TreeListNode node, TreeListColumn column, object info)
        {
            Node = node;
            Column = column;
            Info = info;
        }

        public TreeListNode Node { get; }

        public TreeListColumn Column { get; }

        public object Info { get; }

        public override bool Equals(object obj)
        {
            TreeListCellToolTipInfo other = obj as TreeListCellToolTipInfo;
            return other != null && other.Node == Node && other.Column == Column && Equals(other.Info, Info);
        }

        public override int GetHashCode()
        {
            return (Node == null ? 0 : Node.GetHashCode()) ^ (Column == null ? 0 : Column.GetHashCode());
        }
    }
}
