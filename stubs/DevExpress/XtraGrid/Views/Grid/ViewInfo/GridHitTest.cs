// Stands in for DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitTest: what part of a grid view lies under a point.
namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    public enum GridHitTest
    {
        None,
        Column,
        RowCell,
        RowIndicator,
        EmptyRow,
        RowDetail
    }
}
