// Stands in for DevExpress.XtraGrid.Views.Base.FilterControlEventArgs: the filter editor a view has created for the user.
using System;
using DevExpress.XtraEditors.Filtering;

namespace DevExpress.XtraGrid.Views.Base
{
    public class FilterControlEventArgs : EventArgs
    {
        public FilterControlEventArgs(FilterControl filterControl)
        {
            FilterControl = filterControl;
        }

        public FilterControl FilterControl { get; }

        public bool ShowFilterEditor { get; set; } = true;
    }
}
