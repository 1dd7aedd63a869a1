// Stands in for DevExpress.XtraTreeList.VirtualTreeGetCellValueEventHandler: the handler of the tree list event that passes a VirtualTreeGetCellValueInfo.
namespace DevExpress.XtraTreeList
{
    public delegate void VirtualTreeGetCellValueEventHandler(object sender, VirtualTreeGetCellValueInfo e);
}
