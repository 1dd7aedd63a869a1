// Stands in for DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventHandler: the handler of GetActiveObjectInfo.
namespace DevExpress.Utils
{
    public delegate void ToolTipControllerGetActiveObjectInfoEventHandler(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e);
}
