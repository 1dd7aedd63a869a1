// Stands in for DevExpress.XtraTreeList.TreeListMultiSelectMode: whether rows or cells are selected.
namespace DevExpress.XtraTreeList
{
    public enum TreeListMultiSelectMode
    {
        RowSelect = 0,
        CellSelect = 1
    }
}
