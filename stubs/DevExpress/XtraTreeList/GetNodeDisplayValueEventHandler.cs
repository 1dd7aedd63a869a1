// Stands in for DevExpress.XtraTreeList.GetNodeDisplayValueEventHandler: the handler of the tree list event that passes a GetNodeDisplayValueEventArgs.
namespace DevExpress.XtraTreeList
{
    public delegate void GetNodeDisplayValueEventHandler(object sender, GetNodeDisplayValueEventArgs e);
}
