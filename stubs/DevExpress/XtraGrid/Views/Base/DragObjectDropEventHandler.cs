// Stands in for DevExpress.XtraGrid.Views.Base.DragObjectDropEventHandler: the handler of DragObjectDrop.

namespace DevExpress.XtraGrid.Views.Base
{
    public delegate void DragObjectDropEventHandler(object sender, DragObjectDropEventArgs e);
}
