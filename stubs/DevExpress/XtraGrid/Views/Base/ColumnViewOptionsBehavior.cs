// Stands in for DevExpress.XtraGrid.Views.Base.ColumnViewOptionsBehavior: whether the cells of a view can be edited.
namespace DevExpress.XtraGrid.Views.Base
{
    public class ColumnViewOptionsBehavior
    {
        public bool Editable { get; set; } = true;

        public bool ReadOnly { get; set; }
    }
}
