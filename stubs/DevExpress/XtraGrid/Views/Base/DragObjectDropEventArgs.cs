// Stands in for DevExpress.XtraGrid.Views.Base.DragObjectDropEventArgs: the object (a column) dropped by the user and where.
using System;

namespace DevExpress.XtraGrid.Views.Base
{
    public class DragObjectDropEventArgs : EventArgs
    {
        public DragObjectDropEventArgs(object dragObject, object dropInfo)
        {
            DragObject = dragObject;
            DropInfo = dropInfo;
        }

        public object DragObject { get; }

        public object DropInfo { get; }
    }
}
