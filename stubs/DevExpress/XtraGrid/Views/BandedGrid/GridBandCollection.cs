// Stands in for DevExpress.XtraGrid.Views.BandedGrid.GridBandCollection: the bands of a banded view.
using System.Collections.ObjectModel;

namespace DevExpress.XtraGrid.Views.BandedGrid
{
    public class GridBandCollection : Collection<GridBand>
    {
    }
}
