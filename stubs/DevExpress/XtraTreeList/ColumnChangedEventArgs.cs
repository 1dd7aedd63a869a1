// Stands in for DevExpress.XtraTreeList.ColumnChangedEventArgs: the tree list column whose width or position changed.
using System;
using DevExpress.XtraTreeList.Columns;

namespace DevExpress.XtraTreeList
{
    public class ColumnChangedEventArgs : EventArgs
    {
        public ColumnChangedEventArgs(TreeListColumn column)
        {
            Column = column;
        }

        public TreeListColumn Column { get; }
    }
}
