// Stands in for DevExpress.XtraGrid.Views.Base.RowFilterEventArgs: lets the owner show or hide one data row of the view.
using System;

namespace DevExpress.XtraGrid.Views.Base
{
    public class RowFilterEventArgs : EventArgs
    {
        public RowFilterEventArgs(int listSourceRow)
        {
            ListSourceRow = listSourceRow;
        }

        public int ListSourceRow { get; }

        public bool Visible { get; set; } = true;

        public bool Handled { get; set; }
    }
}
