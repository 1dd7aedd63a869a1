// Stands in for DevExpress.XtraGrid.Views.Base.CustomColumnSortEventHandler: the handler of CustomColumnSort and CustomColumnGroup.

namespace DevExpress.XtraGrid.Views.Base
{
    public delegate void CustomColumnSortEventHandler(object sender, CustomColumnSortEventArgs e);
}
