// Stands in for DevExpress.XtraEditors.Controls.QueryDisplayTextEventHandler: the handler of QueryDisplayText.

namespace DevExpress.XtraEditors.Controls
{
    public delegate void QueryDisplayTextEventHandler(object sender, QueryDisplayTextEventArgs e);
}
