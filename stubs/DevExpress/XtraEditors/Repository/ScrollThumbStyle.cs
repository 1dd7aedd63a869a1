// Stands in for DevExpress.XtraEditors.Repository.ScrollThumbStyle: the shape of a track bar thumb.
namespace DevExpress.XtraEditors.Repository
{
    public enum ScrollThumbStyle
    {
        Rectangle,
        ArrowDownLeft,
        ArrowUpRight,
        ArrowDownRight
    }
}
