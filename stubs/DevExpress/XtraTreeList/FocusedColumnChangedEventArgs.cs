// Stands in for DevExpress.XtraTreeList.FocusedColumnChangedEventArgs: the columns focused before and after.
using System;
using DevExpress.XtraTreeList.Columns;

namespace DevExpress.XtraTreeList
{
    public class FocusedColumnChangedEventArgs : EventArgs
    {
        public FocusedColumnChangedEventArgs(TreeListColumn oldColumn, TreeListColumn column)
        {
            OldColumn = oldColumn;
            Column = column;
        }

        public TreeListColumn OldColumn { get; }

        public TreeListColumn Column { get; }
    }
}
