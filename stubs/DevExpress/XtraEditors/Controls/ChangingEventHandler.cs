// Stands in for DevExpress.XtraEditors.Controls.ChangingEventHandler.
namespace DevExpress.XtraEditors.Controls
{
    public delegate void ChangingEventHandler(object sender, ChangingEventArgs e);
}
