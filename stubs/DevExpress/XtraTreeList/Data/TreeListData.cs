// Stands in for DevExpress.XtraTreeList.Data.TreeListData: the data layer of a tree.
namespace DevExpress.XtraTreeList.Data
{
    public class TreeListData
    {
        public TreeListData(TreeListDataHelper helper)
        {
            DataHelper = helper;
        }

        protected TreeListDataHelper DataHelper { get; }
    }
}
