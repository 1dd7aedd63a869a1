// Stands in for DevExpress.XtraBars.Docking.VisibilityChangedEventHandler.
namespace DevExpress.XtraBars.Docking
{
    public delegate void VisibilityChangedEventHandler(object sender, VisibilityChangedEventArgs e);
}
