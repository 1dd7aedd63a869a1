// Stands in for DevExpress.XtraEditors.Filtering.ShowFilterControlMenuEventArgs: the menu of a filter control element about to open.
using System;
using DevExpress.Utils.Menu;

namespace DevExpress.XtraEditors.Filtering
{
    public class ShowFilterControlMenuEventArgs : EventArgs
    {
        public ShowFilterControlMenuEventArgs(DXPopupMenu menu)
        {
            Menu = menu;
        }

        public DXPopupMenu Menu { get; }

        public bool ShowMenu { get; set; } = true;
    }
}
