// Stands in for DevExpress.XtraGrid.Columns.AutoFilterCondition: how the auto filter row matches a grid column.

namespace DevExpress.XtraGrid.Columns
{
    public enum AutoFilterCondition
    {
        Default = 0,
        Like = 1,
        Equals = 2,
        Contains = 3,
        BeginsWith = 4
    }
}
