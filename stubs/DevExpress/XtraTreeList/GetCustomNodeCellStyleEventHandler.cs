// Stands in for DevExpress.XtraTreeList.GetCustomNodeCellStyleEventHandler: the handler of the tree list event that passes a GetCustomNodeCellStyleEventArgs.
namespace DevExpress.XtraTreeList
{
    public delegate void GetCustomNodeCellStyleEventHandler(object sender, GetCustomNodeCellStyleEventArgs e);
}
