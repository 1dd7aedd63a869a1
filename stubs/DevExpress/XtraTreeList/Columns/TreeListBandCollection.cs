// Stands in for DevExpress.XtraTreeList.Columns.TreeListBandCollection: the bands of a tree list.
using System.Collections.ObjectModel;

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListBandCollection : Collection<TreeListBand>
    {
        public TreeListBand Add()
        {
            TreeListBand band = new TreeListBand();
            Add(band);
            return band;
        }
    }
}
