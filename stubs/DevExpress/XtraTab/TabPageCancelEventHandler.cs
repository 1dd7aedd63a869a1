// Stands in for DevExpress.XtraTab.TabPageCancelEventHandler.
namespace DevExpress.XtraTab
{
    public delegate void TabPageCancelEventHandler(object sender, TabPageCancelEventArgs e);
}
