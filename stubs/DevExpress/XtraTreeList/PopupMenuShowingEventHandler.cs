// Stands in for DevExpress.XtraTreeList.PopupMenuShowingEventHandler: the handler of the tree list event that passes a PopupMenuShowingEventArgs.
namespace DevExpress.XtraTreeList
{
    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);
}
