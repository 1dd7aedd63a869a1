// Stands in for DevExpress.XtraGrid.Views.Base.RowEventHandler: the handler of row events.

namespace DevExpress.XtraGrid.Views.Base
{
    public delegate void RowEventHandler(object sender, RowEventArgs e);
}
