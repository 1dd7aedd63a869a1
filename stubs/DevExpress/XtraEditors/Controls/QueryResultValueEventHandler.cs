// Stands in for DevExpress.XtraEditors.Controls.QueryResultValueEventHandler: the handler of QueryResultValue.

namespace DevExpress.XtraEditors.Controls
{
    public delegate void QueryResultValueEventHandler(object sender, QueryResultValueEventArgs e);
}
