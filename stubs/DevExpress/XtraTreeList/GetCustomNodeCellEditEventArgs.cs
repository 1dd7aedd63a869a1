// Stands in for DevExpress.XtraTreeList.GetCustomNodeCellEditEventArgs: lets the owner choose the editor of one cell.
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    public class GetCustomNodeCellEditEventArgs : NodeColumnEventArgs
    {
        public GetCustomNodeCellEditEventArgs(TreeListNode node, TreeListColumn column, RepositoryItem repositoryItem)
            : base(node, column)
        {
            RepositoryItem = repositoryItem;
        }

        public RepositoryItem RepositoryItem { get; set; }
    }
}
