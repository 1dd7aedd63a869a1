// Stands in for DevExpress.XtraGrid.GridGroupSummaryItemCollection: the group totals of a grid view.
using System.Collections.ObjectModel;

namespace DevExpress.XtraGrid
{
    public class GridGroupSummaryItemCollection : Collection<GridGroupSummaryItem>
    {
    }
}
