// Stands in for DevExpress.XtraTreeList.CellValueChangedEventHandler: the handler of the tree list event that passes a CellValueChangedEventArgs.
namespace DevExpress.XtraTreeList
{
    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);
}
