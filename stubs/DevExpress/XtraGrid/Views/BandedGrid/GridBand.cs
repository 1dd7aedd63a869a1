// Stands in for DevExpress.XtraGrid.Views.BandedGrid.GridBand: a captioned group of columns of a banded view.
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraGrid.Views.BandedGrid
{
    public class GridBand
    {
        public GridBand()
        {
            Columns = new BandedGridColumnCollection(this);
        }

        public string Name { get; set; }

        public string Caption { get; set; } = string.Empty;

        public bool Visible { get; set; } = true;

        public int Width { get; set; } = 75;

        public FixedStyle Fixed { get; set; }

        public OptionsBand OptionsBand { get; } = new OptionsBand();

        public BandedGridColumnCollection Columns { get; }
    }
}
