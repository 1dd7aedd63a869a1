// Stands in for the cached row of a virtual tree's node: the node and its cell values.
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList.Data
{
    public class VirtualDataRow
    {
        internal VirtualDataRow(TreeListNode virtualNode, object[] itemArray)
        {
            VirtualNode = virtualNode;
            ItemArray = itemArray;
        }

        public TreeListNode VirtualNode { get; }

        public object[] ItemArray { get; }
    }
}
