// Stands in for DevExpress.XtraGrid.Views.Grid.RowIndicatorCustomDrawEventArgs: lets the owner change what a row's indicator cell shows.
using System;
using DevExpress.XtraGrid.Drawing;

namespace DevExpress.XtraGrid.Views.Grid
{
    public class RowIndicatorCustomDrawEventArgs : EventArgs
    {
        public RowIndicatorCustomDrawEventArgs(int rowHandle, IndicatorObjectInfoArgs info)
        {
            RowHandle = rowHandle;
            Info = info;
        }

        public int RowHandle { get; }

        public IndicatorObjectInfoArgs Info { get; }

        public bool Handled { get; set; }
    }
}
