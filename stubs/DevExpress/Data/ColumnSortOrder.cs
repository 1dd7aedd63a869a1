// Stands in for DevExpress.Data.ColumnSortOrder: the sort direction of a grid or tree column.
namespace DevExpress.Data
{
    public enum ColumnSortOrder
    {
        None,
        Ascending,
        Descending
    }
}
