// Stands in for DevExpress.XtraEditors.Controls.QueryProcessKeyEventHandler: the handler of QueryProcessKey.

namespace DevExpress.XtraEditors.Controls
{
    public delegate void QueryProcessKeyEventHandler(object sender, QueryProcessKeyEventArgs e);
}
