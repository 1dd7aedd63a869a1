// Stands in for DevExpress.XtraTreeList.IVirtualTreeListData: an object that gives a virtual tree its nodes and cells.
namespace DevExpress.XtraTreeList
{
    public interface IVirtualTreeListData
    {
    }
}
