// Stands in for DevExpress.Data.SelectionChangedEventHandler.
namespace DevExpress.Data
{
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
}
