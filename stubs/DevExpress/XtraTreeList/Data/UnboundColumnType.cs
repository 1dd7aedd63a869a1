// Stands in for DevExpress.XtraTreeList.Data.UnboundColumnType: the value type of an unbound tree list column.

namespace DevExpress.XtraTreeList.Data
{
    public enum UnboundColumnType
    {
        Bound = 0,
        Integer = 1,
        Decimal = 2,
        DateTime = 3,
        String = 4,
        Boolean = 5,
        Object = 6
    }
}
