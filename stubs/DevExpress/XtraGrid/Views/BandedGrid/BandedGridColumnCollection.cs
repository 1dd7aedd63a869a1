// Stands in for DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumnCollection: the columns under a band; each column learns its band.
using System.Collections.ObjectModel;

namespace DevExpress.XtraGrid.Views.BandedGrid
{
    public class BandedGridColumnCollection : Collection<BandedGridColumn>
    {
        private readonly GridBand owner;

        internal BandedGridColumnCollection(GridBand owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, BandedGridColumn item)
        {
            base.InsertItem(index, item);
            if (item != null) item.OwnerBand = owner;
        }
    }
}
