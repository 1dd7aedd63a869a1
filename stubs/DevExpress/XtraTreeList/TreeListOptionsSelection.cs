// Stands in for DevExpress.XtraTreeList.TreeListOptionsSelection: whether several nodes can be selected.
namespace DevExpress.XtraTreeList
{
    public class TreeListOptionsSelection
    {
        public bool MultiSelect { get; set; }

        public TreeListMultiSelectMode MultiSelectMode { get; set; }

        public bool EnableAppearanceFocusedCell { get; set; } = true;

        public bool UseIndicatorForSelection { get; set; }

        public bool EnableAppearanceFocusedRow { get; set; } = true;
    }
}
