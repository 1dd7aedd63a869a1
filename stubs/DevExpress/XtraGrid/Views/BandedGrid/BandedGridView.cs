// Stands in for DevExpress.XtraGrid.Views.BandedGrid.BandedGridView: a grid view whose columns belong to bands; a column shows the band caption in front of its own.
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid.Views.BandedGrid
{
    public class BandedGridView : GridView
    {
        public BandedGridView()
        {
        }

        public BandedGridView(GridControl gridControl)
            : base(gridControl)
        {
        }

        public GridBandCollection Bands { get; } = new GridBandCollection();

        // A column under a band is headed "band: column"; a hidden band hides its columns.
        internal override string GetColumnHeader(Columns.GridColumn column)
        {
            BandedGridColumn banded = column as BandedGridColumn;
            if (banded?.OwnerBand == null || string.IsNullOrEmpty(banded.OwnerBand.Caption)) return base.GetColumnHeader(column);
            return banded.OwnerBand.Caption + ": " + base.GetColumnHeader(column);
        }

        internal override bool IsColumnShown(Columns.GridColumn column)
        {
            BandedGridColumn banded = column as BandedGridColumn;
            return base.IsColumnShown(column) && (banded?.OwnerBand == null || banded.OwnerBand.Visible);
        }
    }
}
