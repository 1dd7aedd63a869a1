// Stands in for DevExpress.XtraTreeList.PopupMenuShowingEventArgs: the menu about to open at a point of the tree list.
using System;
using System.Drawing;
using DevExpress.XtraTreeList.Menu;

namespace DevExpress.XtraTreeList
{
    public class PopupMenuShowingEventArgs : EventArgs
    {
        public PopupMenuShowingEventArgs(TreeListMenu menu, Point point)
        {
            Menu = menu;
            Point = point;
        }

        public TreeListMenu Menu { get; }

        public Point Point { get; }

        public bool Allow { get; set; } = true;
    }
}
