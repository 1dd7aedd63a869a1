// Stands in for DevExpress.XtraGrid.Views.Grid.PopupMenuShowingEventHandler: the handler of PopupMenuShowing.

namespace DevExpress.XtraGrid.Views.Grid
{
    public delegate void PopupMenuShowingEventHandler(object sender, PopupMenuShowingEventArgs e);
}
