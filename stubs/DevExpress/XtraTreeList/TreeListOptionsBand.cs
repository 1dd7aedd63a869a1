// Stands in for DevExpress.XtraTreeList.TreeListOptionsBand: whether a band's width is fixed.
namespace DevExpress.XtraTreeList
{
    public class TreeListOptionsBand
    {
        public bool FixedWidth { get; set; }
    }
}
