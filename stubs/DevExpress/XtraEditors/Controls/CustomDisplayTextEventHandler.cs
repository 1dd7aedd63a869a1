// Stands in for DevExpress.XtraEditors.Controls.CustomDisplayTextEventHandler: the handler of CustomDisplayText.

namespace DevExpress.XtraEditors.Controls
{
    public delegate void CustomDisplayTextEventHandler(object sender, CustomDisplayTextEventArgs e);
}
