// Stands in for DevExpress.XtraTab.TabPageChangingEventHandler.
namespace DevExpress.XtraTab
{
    public delegate void TabPageChangingEventHandler(object sender, TabPageChangingEventArgs e);
}
