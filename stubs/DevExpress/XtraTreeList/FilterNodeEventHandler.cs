// Stands in for DevExpress.XtraTreeList.FilterNodeEventHandler: the handler of the tree list event that passes a FilterNodeEventArgs.
namespace DevExpress.XtraTreeList
{
    public delegate void FilterNodeEventHandler(object sender, FilterNodeEventArgs e);
}
