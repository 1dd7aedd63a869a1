using System.Collections.Generic;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;

namespace Calculation.Controls
{
    /// <summary>
    /// Keeps the user's place in a grid across a data refresh: the focused row, the selected rows
    /// and the top visible row are saved by their row objects and found again afterwards.
    /// Group rows are not kept (saveExpanded): the grid shows no groups here.
    /// </summary>
    public class RefreshHelper
    {
        GridControl grid;
        GridView view;
        bool saveFocused;
        bool saveSelection;
        bool saveTopRow;

        object focusedRow;
        List<object> selectedRows = new List<object>();
        int topRowIndex;

        public RefreshHelper(GridControl grid, GridView view, bool saveFocused, bool saveSelection, bool saveTopRow, bool saveExpanded)
        {
            this.grid = grid;
            this.view = view;
            this.saveFocused = saveFocused;
            this.saveSelection = saveSelection;
            this.saveTopRow = saveTopRow;
        }

        public GridView View
        {
            get { return view; }
            set { view = value; }
        }

        public void SaveViewInfo()
        {
            selectedRows.Clear();
            focusedRow = null;
            if (view == null) return;
            if (saveFocused) focusedRow = view.GetFocusedRow();
            if (saveSelection)
            {
                foreach (int handle in view.GetSelectedRows())
                {
                    object row = view.GetRow(handle);
                    if (row != null) selectedRows.Add(row);
                }
            }
            if (saveTopRow) topRowIndex = view.TopRowIndex;
        }

        public void LoadViewInfo()
        {
            if (view == null) return;
            if (saveSelection && selectedRows.Count > 0)
            {
                view.ClearSelection();
                for (int i = 0; i < view.RowCount; i++)
                {
                    if (selectedRows.Contains(view.GetRow(i))) view.SelectRow(i);
                }
            }
            if (saveFocused && focusedRow != null)
            {
                for (int i = 0; i < view.RowCount; i++)
                {
                    if (view.GetRow(i) == focusedRow)
                    {
                        view.FocusedRowHandle = i;
                        break;
                    }
                }
            }
            if (saveTopRow && topRowIndex < view.RowCount) view.TopRowIndex = topRowIndex;
        }
    }
}
