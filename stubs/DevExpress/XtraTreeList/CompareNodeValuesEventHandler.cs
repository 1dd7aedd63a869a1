// Stands in for DevExpress.XtraTreeList.CompareNodeValuesEventHandler: the handler of the tree list event that passes a CompareNodeValuesEventArgs.
namespace DevExpress.XtraTreeList
{
    public delegate void CompareNodeValuesEventHandler(object sender, CompareNodeValuesEventArgs e);
}
