// Stands in for DevExpress.XtraGrid.Views.BandedGrid.BandedGridColumn: a grid column placed in a band (on one of its rows).
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraGrid.Views.BandedGrid
{
    public class BandedGridColumn : GridColumn
    {
        public GridBand OwnerBand { get; internal set; }

        public int RowIndex { get; set; }

        public int ColIndex { get; set; }
    }
}
