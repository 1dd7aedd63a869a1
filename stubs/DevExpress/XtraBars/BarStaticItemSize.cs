// Stands in for DevExpress.XtraBars.BarStaticItemSize: whether a static item sizes to its caption or keeps a set width.
namespace DevExpress.XtraBars
{
    public enum BarStaticItemSize
    {
        None,
        Content,
        Spring
    }
}
