// Stands in for DevExpress.XtraGrid.Views.Base.RowEventArgs: names a row of the view by its handle.
using System;

namespace DevExpress.XtraGrid.Views.Base
{
    public class RowEventArgs : EventArgs
    {
        public RowEventArgs(int rowHandle)
        {
            RowHandle = rowHandle;
        }

        public int RowHandle { get; }
    }
}
