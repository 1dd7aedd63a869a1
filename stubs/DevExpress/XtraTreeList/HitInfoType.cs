// Stands in for DevExpress.XtraTreeList.HitInfoType: what part of a tree list lies under a point.
namespace DevExpress.XtraTreeList
{
    public enum HitInfoType
    {
        None,
        Cell,
        Button,
        StateImage,
        SelectImage,
        Empty
    }
}
