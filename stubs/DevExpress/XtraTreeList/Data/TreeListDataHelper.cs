// Stands in for DevExpress.XtraTreeList.Data.TreeListDataHelper: the tree whose data is read.
namespace DevExpress.XtraTreeList.Data
{
    public class TreeListDataHelper
    {
        public TreeListDataHelper(TreeList treeList)
        {
            TreeList = treeList;
        }

        public TreeList TreeList { get; }
    }
}
