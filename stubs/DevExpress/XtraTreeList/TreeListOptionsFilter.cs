// Stands in for DevExpress.XtraTreeList.TreeListOptionsFilter: the filter settings of a tree list.
namespace DevExpress.XtraTreeList
{
    public class TreeListOptionsFilter
    {
        public bool AllowFilterEditor { get; set; } = true;

        public FilterMode FilterMode { get; set; }
    }
}
