// Stands in for DevExpress.XtraEditors.Filtering.PopupMenuShowingEventHandler: the handler of the filter control's PopupMenuShowing.

namespace DevExpress.XtraEditors.Filtering
{
    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);
}
