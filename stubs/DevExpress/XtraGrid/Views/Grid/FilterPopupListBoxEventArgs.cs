// Stands in for DevExpress.XtraGrid.Views.Grid.FilterPopupListBoxEventArgs: the value list offered for filtering a column.
using System;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraGrid.Views.Grid
{
    public class FilterPopupListBoxEventArgs : EventArgs
    {
        public FilterPopupListBoxEventArgs(GridColumn column, RepositoryItemComboBox comboBox)
        {
            Column = column;
            ComboBox = comboBox;
        }

        public GridColumn Column { get; }

        public RepositoryItemComboBox ComboBox { get; }
    }
}
