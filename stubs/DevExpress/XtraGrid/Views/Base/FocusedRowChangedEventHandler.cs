// Stands in for DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler.
namespace DevExpress.XtraGrid.Views.Base
{
    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);
}
