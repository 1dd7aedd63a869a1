// Stands in for DevExpress.XtraTreeList.Data.TreeListVirtualDataHelper: asks the tree's virtual events for cell values.
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList.Data
{
    public class TreeListVirtualDataHelper
    {
        public TreeListVirtualDataHelper(TreeList treeList)
        {
            TreeList = treeList;
        }

        public TreeList TreeList { get; }

        internal object[] GetCellsData(TreeListNode node)
        {
            object[] values = new object[TreeList.Columns.Count];
            for (int i = 0; i < values.Length; i++)
                values[i] = TreeList.GetNodeValue(node, TreeList.Columns[i], i);
            return values;
        }
    }
}
