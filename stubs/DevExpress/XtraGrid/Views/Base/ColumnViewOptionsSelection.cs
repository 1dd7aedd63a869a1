// Stands in for DevExpress.XtraGrid.Views.Base.ColumnViewOptionsSelection: whether several rows can be selected.
using DevExpress.XtraGrid.Views.Grid;
namespace DevExpress.XtraGrid.Views.Base
{
    public class ColumnViewOptionsSelection
    {
        public bool MultiSelect { get; set; }

        public GridMultiSelectMode MultiSelectMode { get; set; }

        public bool EnableAppearanceFocusedCell { get; set; } = true;
    }
}
