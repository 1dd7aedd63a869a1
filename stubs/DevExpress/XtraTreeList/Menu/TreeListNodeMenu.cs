// Stands in for DevExpress.XtraTreeList.Menu.TreeListNodeMenu: the context menu of a tree list node.
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList.Menu
{
    public class TreeListNodeMenu : TreeListMenu
    {
        public TreeListNodeMenu(TreeList treeList, TreeListNode node)
            : base(treeList)
        {
            Node = node;
        }

        public TreeListNode Node { get; }
    }
}
