// Stands in for DevExpress.XtraGrid.Columns.GridColumnSortInfoCollection: the columns a view sorts (and groups) by; the first GroupCount group the rows.
using System.Collections.ObjectModel;

namespace DevExpress.XtraGrid.Columns
{
    public class GridColumnSortInfoCollection : Collection<GridColumnSortInfo>
    {
        internal event System.EventHandler Changed;

        public int GroupCount { get; set; }

        public void ClearAndAddRange(GridColumnSortInfo[] sortInfos)
        {
            ClearAndAddRange(sortInfos, 0);
        }

        public void ClearAndAddRange(GridColumnSortInfo[] sortInfos, int groupCount)
        {
            Items.Clear();
            foreach (GridColumnSortInfo info in sortInfos) Items.Add(info);
            GroupCount = groupCount;
            Changed?.Invoke(this, System.EventArgs.Empty);
        }
    }
}
