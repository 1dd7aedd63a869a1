// Stands in for DevExpress.XtraEditors.Filtering.ShowValueEditorEventHandler: the handler of BeforeShowValueEditor.

namespace DevExpress.XtraEditors.Filtering
{
    public delegate void ShowValueEditorEventHandler(object sender, ShowValueEditorEventArgs e);
}
