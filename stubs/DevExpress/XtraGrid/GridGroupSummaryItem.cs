// Stands in for DevExpress.XtraGrid.GridGroupSummaryItem: a total shown in the group rows or group footers.

namespace DevExpress.XtraGrid
{
    public class GridGroupSummaryItem : GridSummaryItem
    {
        public DevExpress.XtraGrid.Columns.GridColumn ShowInGroupColumnFooter { get; set; }
    }
}
