// Stands in for DevExpress.XtraGrid.Views.Base.ColumnViewOptionsBehavior: whether the cells of a view can be edited.
using DevExpress.Utils;
namespace DevExpress.XtraGrid.Views.Base
{
    public class ColumnViewOptionsBehavior
    {
        public bool Editable { get; set; } = true;

        public bool ReadOnly { get; set; }

        public bool AllowIncrementalSearch { get; set; }

        public DefaultBoolean AllowDeleteRows { get; set; } = DefaultBoolean.Default;

        public DefaultBoolean AllowAddRows { get; set; } = DefaultBoolean.Default;
    }
}
