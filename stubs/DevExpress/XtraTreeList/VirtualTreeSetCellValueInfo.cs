// Stands in for DevExpress.XtraTreeList.VirtualTreeSetCellValueInfo: hands an edited value of a data object to the owner in virtual mode.
using DevExpress.XtraTreeList.Columns;

namespace DevExpress.XtraTreeList
{
    public class VirtualTreeSetCellValueInfo
    {
        public VirtualTreeSetCellValueInfo(object oldCellData, object newCellData, object node, TreeListColumn column)
        {
            OldCellData = oldCellData;
            NewCellData = newCellData;
            Node = node;
            Column = column;
        }

        public object Node { get; }

        public TreeListColumn Column { get; }

        public object OldCellData { get; }

        public object NewCellData { get; set; }

        public bool Cancel { get; set; }
    }
}
