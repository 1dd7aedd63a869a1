// Stands in for DevExpress.XtraTreeList.TreeListOptionsBehavior: whether the tree list's cells can be edited.
namespace DevExpress.XtraTreeList
{
    public class TreeListOptionsBehavior
    {
        public bool Editable { get; set; } = true;

        public bool ReadOnly { get; set; }

        public bool ExpandNodesOnIncrementalSearch { get; set; }

        public bool AllowIncrementalSearch { get; set; }

        public bool EnableFiltering { get; set; }

        public bool AutoNodeHeight { get; set; } = true;
    }
}
