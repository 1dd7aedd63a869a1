// Stands in for DevExpress.XtraTreeList.BeforeExpandEventHandler.
namespace DevExpress.XtraTreeList
{
    public delegate void BeforeExpandEventHandler(object sender, BeforeExpandEventArgs e);
}
