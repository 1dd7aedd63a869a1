// Stands in for DevExpress.XtraTab.TabPageChangedEventHandler.
namespace DevExpress.XtraTab
{
    public delegate void TabPageChangedEventHandler(object sender, TabPageChangedEventArgs e);
}
