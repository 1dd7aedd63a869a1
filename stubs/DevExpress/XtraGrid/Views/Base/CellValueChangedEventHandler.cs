// Stands in for DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler.
namespace DevExpress.XtraGrid.Views.Base
{
    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);
}
