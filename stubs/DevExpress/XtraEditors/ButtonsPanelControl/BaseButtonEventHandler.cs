// Stands in for DevExpress.XtraEditors.ButtonsPanelControl.BaseButtonEventHandler.
namespace DevExpress.XtraEditors.ButtonsPanelControl
{
    public delegate void BaseButtonEventHandler(object sender, BaseButtonEventArgs e);
}
