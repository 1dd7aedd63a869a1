// Stands in for DevExpress.XtraTreeList.FilterMode: how a tree list applies its filter.
namespace DevExpress.XtraTreeList
{
    public enum FilterMode
    {
        Default,
        Standard,
        Extended
    }
}
