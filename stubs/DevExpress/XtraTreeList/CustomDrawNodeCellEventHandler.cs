// Stands in for DevExpress.XtraTreeList.CustomDrawNodeCellEventHandler: the handler of the tree list event that passes a CustomDrawNodeCellEventArgs.
namespace DevExpress.XtraTreeList
{
    public delegate void CustomDrawNodeCellEventHandler(object sender, CustomDrawNodeCellEventArgs e);
}
