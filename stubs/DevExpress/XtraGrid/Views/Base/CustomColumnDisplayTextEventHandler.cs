// Stands in for DevExpress.XtraGrid.Views.Base.CustomColumnDisplayTextEventHandler.
namespace DevExpress.XtraGrid.Views.Base
{
    public delegate void CustomColumnDisplayTextEventHandler(object sender, CustomColumnDisplayTextEventArgs e);
}
