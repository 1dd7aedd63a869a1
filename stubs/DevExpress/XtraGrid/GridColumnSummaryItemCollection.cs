// Stands in for DevExpress.XtraGrid.GridColumnSummaryItemCollection: the footer totals of a grid column.
using System.Collections.ObjectModel;

namespace DevExpress.XtraGrid
{
    public class GridColumnSummaryItemCollection : Collection<GridColumnSummaryItem>
    {
    }
}
