// Stands in for DevExpress.XtraGrid.Views.Grid.GridMenuType: which part of the grid a context menu is for.
namespace DevExpress.XtraGrid.Views.Grid
{
    public enum GridMenuType
    {
        User = 0,
        Column = 1,
        Group = 2,
        Summary = 3,
        Row = 4
    }
}
