// Stands in for DevExpress.XtraTreeList.TreeListOptionsPrint: what a printed tree list contains.

namespace DevExpress.XtraTreeList
{
    public class TreeListOptionsPrint
    {
        public bool PrintAllNodes { get; set; }
    }
}
