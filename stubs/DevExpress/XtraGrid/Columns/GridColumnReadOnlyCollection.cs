// Stands in for DevExpress.XtraGrid.Columns.GridColumnReadOnlyCollection: a read-only list of grid columns.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumnReadOnlyCollection : ReadOnlyCollection<GridColumn>
    {
        public GridColumnReadOnlyCollection(IList<GridColumn> columns)
            : base(columns)
        {
        }
    }
}
