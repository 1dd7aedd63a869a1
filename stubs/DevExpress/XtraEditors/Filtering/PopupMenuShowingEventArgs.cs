// Stands in for DevExpress.XtraEditors.Filtering.PopupMenuShowingEventArgs: the menu about to open in a filter control.
using System;
using System.Drawing;
using DevExpress.Utils.Menu;

namespace DevExpress.XtraEditors.Filtering
{
    public class PopupMenuShowingEventArgs : EventArgs
    {
        public PopupMenuShowingEventArgs(DXPopupMenu menu, Point point)
        {
            Menu = menu;
            Point = point;
        }

        public DXPopupMenu Menu { get; }

        public Point Point { get; }

        public bool Allow { get; set; } = true;
    }
}
