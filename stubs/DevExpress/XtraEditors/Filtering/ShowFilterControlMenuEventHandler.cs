// Stands in for DevExpress.XtraEditors.Filtering.ShowFilterControlMenuEventHandler: the handler of ShowFilterControlMenu.

namespace DevExpress.XtraEditors.Filtering
{
    public delegate void ShowFilterControlMenuEventHandler(object sender, ShowFilterControlMenuEventArgs e);
}
