// Stands in for DevExpress.XtraTreeList.Columns.TreeListOptionsColumnFilter: whether and how the user may filter by a tree list column.

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListOptionsColumnFilter
    {
        public bool AllowFilter { get; set; } = true;

        public bool AllowAutoFilter { get; set; } = true;

        public AutoFilterCondition AutoFilterCondition { get; set; }
    }
}
