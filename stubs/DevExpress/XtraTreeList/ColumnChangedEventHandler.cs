// Stands in for DevExpress.XtraTreeList.ColumnChangedEventHandler: the handler of the tree list event that passes a ColumnChangedEventArgs.
namespace DevExpress.XtraTreeList
{
    public delegate void ColumnChangedEventHandler(object sender, ColumnChangedEventArgs e);
}
