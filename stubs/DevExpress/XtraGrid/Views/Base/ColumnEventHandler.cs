// Stands in for DevExpress.XtraGrid.Views.Base.ColumnEventHandler: the handler of column events.

namespace DevExpress.XtraGrid.Views.Base
{
    public delegate void ColumnEventHandler(object sender, ColumnEventArgs e);
}
