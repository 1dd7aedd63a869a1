// Stands in for DevExpress.XtraTreeList.GetCustomNodeCellStyleEventArgs: lets the owner colour a cell.
using DevExpress.Utils;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    public class GetCustomNodeCellStyleEventArgs : NodeColumnEventArgs
    {
        public GetCustomNodeCellStyleEventArgs(TreeListNode node, TreeListColumn column, AppearanceObject appearance)
            : base(node, column)
        {
            Appearance = appearance;
        }

        public AppearanceObject Appearance { get; }
    }
}
