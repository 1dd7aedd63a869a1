// Stands in for DevExpress.XtraTreeList.Menu.TreeListColumnMenu: the context menu of a tree list column.
using DevExpress.XtraTreeList.Columns;

namespace DevExpress.XtraTreeList.Menu
{
    public class TreeListColumnMenu : TreeListMenu
    {
        public TreeListColumnMenu(TreeList treeList, TreeListColumn column)
            : base(treeList)
        {
            Column = column;
        }

        public TreeListColumn Column { get; }
    }
}
