// Stands in for DevExpress.XtraTreeList.TreeListOptionsSelection: whether several nodes can be selected.
namespace DevExpress.XtraTreeList
{
    public class TreeListOptionsSelection
    {
        public bool MultiSelect { get; set; }
    }
}
