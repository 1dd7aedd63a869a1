// Stands in for DevExpress.XtraTreeList.GetCustomNodeCellEditEventHandler: the handler of the tree list event that passes a GetCustomNodeCellEditEventArgs.
namespace DevExpress.XtraTreeList
{
    public delegate void GetCustomNodeCellEditEventHandler(object sender, GetCustomNodeCellEditEventArgs e);
}
