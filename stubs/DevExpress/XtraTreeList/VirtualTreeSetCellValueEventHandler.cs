// Stands in for DevExpress.XtraTreeList.VirtualTreeSetCellValueEventHandler: the handler of the tree list event that passes a VirtualTreeSetCellValueInfo.
namespace DevExpress.XtraTreeList
{
    public delegate void VirtualTreeSetCellValueEventHandler(object sender, VirtualTreeSetCellValueInfo e);
}
