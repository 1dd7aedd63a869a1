// Stands in for DevExpress.XtraGrid.Columns.OptionsColumnFilter: whether and how the user may filter by a grid column.

namespace DevExpress.XtraGrid.Columns
{
    public class OptionsColumnFilter
    {
        public bool AllowFilter { get; set; } = true;

        public bool AllowAutoFilter { get; set; } = true;

        public AutoFilterCondition AutoFilterCondition { get; set; }
    }
}
