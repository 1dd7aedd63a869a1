// Stands in for DevExpress.XtraTreeList.CalcNodeHeightEventHandler.
namespace DevExpress.XtraTreeList
{
    public delegate void CalcNodeHeightEventHandler(object sender, CalcNodeHeightEventArgs e);
}
