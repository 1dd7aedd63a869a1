// Stands in for DevExpress.XtraGrid.Views.Base.CustomColumnDataEventHandler.
namespace DevExpress.XtraGrid.Views.Base
{
    public delegate void CustomColumnDataEventHandler(object sender, CustomColumnDataEventArgs e);
}
