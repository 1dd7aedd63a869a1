// Stands in for DevExpress.XtraTreeList.Columns.TreeListBandColumnCollection: the columns under a tree list band.
using System.Collections.ObjectModel;

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListBandColumnCollection : Collection<TreeListColumn>
    {
        private readonly TreeListBand owner;

        internal TreeListBandColumnCollection(TreeListBand owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, TreeListColumn item)
        {
            base.InsertItem(index, item);
            if (item != null) item.ParentBand = owner;
        }
    }
}
