// Stands in for DevExpress.XtraTreeList.Data.TreeListVirtualData: the rows of a virtual tree, read from its
// VirtualTreeGetCellValue event. The tree reads the event each time it shows a node, so a row is its values now.
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList.Data
{
    public class TreeListVirtualData : TreeListData
    {
        private readonly TreeListVirtualDataHelper virtualDataHelper;

        public TreeListVirtualData(TreeListDataHelper helper, TreeListVirtualDataHelper virtualDataHelper)
            : base(helper)
        {
            this.virtualDataHelper = virtualDataHelper;
        }

        protected VirtualDataRow GetVirtualDataRow(int nodeId)
        {
            TreeListNode node = DataHelper.TreeList.FindNodeByID(nodeId);
            return new VirtualDataRow(node, virtualDataHelper.GetCellsData(node));
        }

        protected object[] GetCellsData(TreeListNode node, IVirtualTreeListData data)
        {
            return virtualDataHelper.GetCellsData(node);
        }

        protected object[] ConvertValues(object[] values)
        {
            return values;
        }
    }
}
