// Stands in for the filter helper of DevExpress.XtraTreeList.TreeList. The stand-in has no auto-filter row or
// filter editor, so no criteria are ever set and every node fits.
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    public class TreeListFilterHelper
    {
        public object FilterCriteria { get; internal set; }

        public bool Fit(TreeListNode node)
        {
            return FilterCriteria == null;
        }
    }
}
