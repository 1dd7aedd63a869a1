// Stands in for DevExpress.XtraTreeList.VirtualTreeGetChildNodesEventHandler: the handler of the tree list event that passes a VirtualTreeGetChildNodesInfo.
namespace DevExpress.XtraTreeList
{
    public delegate void VirtualTreeGetChildNodesEventHandler(object sender, VirtualTreeGetChildNodesInfo e);
}
