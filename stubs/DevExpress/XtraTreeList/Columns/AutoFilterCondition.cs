// Stands in for DevExpress.XtraTreeList.Columns.AutoFilterCondition: how the auto filter row matches a column.

namespace DevExpress.XtraTreeList.Columns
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
