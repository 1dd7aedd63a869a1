// Stands in for DevExpress.XtraTreeList.FocusedColumnChangedEventHandler.
namespace DevExpress.XtraTreeList
{
    public delegate void FocusedColumnChangedEventHandler(object sender, FocusedColumnChangedEventArgs e);
}
