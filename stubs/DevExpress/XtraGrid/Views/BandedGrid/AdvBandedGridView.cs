// Stands in for DevExpress.XtraGrid.Views.BandedGrid.AdvBandedGridView: a banded view whose columns may take several rows of a band.
namespace DevExpress.XtraGrid.Views.BandedGrid
{
    public class AdvBandedGridView : BandedGridView
    {
        public AdvBandedGridView()
        {
        }

        public AdvBandedGridView(GridControl gridControl)
            : base(gridControl)
        {
        }
    }
}
