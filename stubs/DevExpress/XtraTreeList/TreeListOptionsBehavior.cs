// Stands in for DevExpress.XtraTreeList.TreeListOptionsBehavior: whether the tree list's cells can be edited.
namespace DevExpress.XtraTreeList
{
    public class TreeListOptionsBehavior
    {
        public bool Editable { get; set; } = true;

        public bool ReadOnly { get; set; }
    }
}
