// Stands in for DevExpress.XtraGrid.Views.Base.ColumnView: rows of the grid's data source shown in columns of a DataGridView (virtual mode); row handles are list indexes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraGrid.Views.Base
{
    public class ColumnView : BaseView
    {
        private DataGridView shownGrid;
        private int focusedRowHandle = GridControl.InvalidRowHandle;
        private bool syncing;

        public ColumnView()
        {
            Columns = new GridColumnCollection(this);
        }

        public event FocusedRowChangedEventHandler FocusedRowChanged;

        public event SelectionChangedEventHandler SelectionChanged;

        public event CellValueChangedEventHandler CellValueChanged;

        public event CustomColumnDataEventHandler CustomUnboundColumnData;

        public event CustomColumnDisplayTextEventHandler CustomColumnDisplayText;

        public GridColumnCollection Columns { get; }

        public ColumnViewOptionsBehavior OptionsBehavior { get; } = new ColumnViewOptionsBehavior();

        public ColumnViewOptionsSelection OptionsSelection { get; } = new ColumnViewOptionsSelection();

        public BaseEdit ActiveEditor
        {
            get { return null; }
        }

        public int DataRowCount
        {
            get { return List == null ? 0 : List.Count; }
        }

        public int RowCount
        {
            get { return DataRowCount; }
        }

        public int GroupCount
        {
            get { return 0; }
        }

        public int FocusedRowHandle
        {
            get { return focusedRowHandle; }
            set
            {
                if (!IsValidRowHandle(value)) value = GridControl.InvalidRowHandle;
                SetFocusedRow(value);
                if (shownGrid != null && value >= 0 && value < shownGrid.RowCount && shownGrid.ColumnCount > 0)
                {
                    syncing = true;
                    try { shownGrid.CurrentCell = shownGrid.Rows[value].Cells[FocusedColumnIndex()]; }
                    finally { syncing = false; }
                }
            }
        }

        public GridColumn FocusedColumn
        {
            get
            {
                if (shownGrid == null || shownGrid.CurrentCell == null) return VisibleColumns().FirstOrDefault();
                return shownGrid.Columns[shownGrid.CurrentCell.ColumnIndex].Tag as GridColumn;
            }
            set
            {
                int index = VisibleColumns().IndexOf(value);
                if (shownGrid != null && index >= 0 && focusedRowHandle >= 0 && focusedRowHandle < shownGrid.RowCount)
                    shownGrid.CurrentCell = shownGrid.Rows[focusedRowHandle].Cells[index];
            }
        }

        // The rows of the grid's data source.
        protected IList List
        {
            get
            {
                if (GridControl == null || GridControl.DataSource == null) return null;
                return ListBindingHelper.GetList(GridControl.DataSource, GridControl.DataMember) as IList;
            }
        }

        public bool IsValidRowHandle(int rowHandle)
        {
            return rowHandle >= 0 && rowHandle < DataRowCount;
        }

        public bool IsGroupRow(int rowHandle)
        {
            return false;
        }

        public object GetRow(int rowHandle)
        {
            return IsValidRowHandle(rowHandle) ? List[rowHandle] : null;
        }

        public object GetFocusedRow()
        {
            return GetRow(focusedRowHandle);
        }

        public int GetRowHandle(int dataSourceIndex)
        {
            return IsValidRowHandle(dataSourceIndex) ? dataSourceIndex : GridControl.InvalidRowHandle;
        }

        public int GetDataSourceRowIndex(int rowHandle)
        {
            return IsValidRowHandle(rowHandle) ? rowHandle : -1;
        }

        public object GetRowCellValue(int rowHandle, string fieldName)
        {
            GridColumn column = Columns.ColumnByFieldName(fieldName);
            if (column != null) return GetRowCellValue(rowHandle, column);
            PropertyDescriptor pd = FindProperty(fieldName);
            object row = GetRow(rowHandle);
            return pd == null || row == null ? null : pd.GetValue(row);
        }

        public object GetRowCellValue(int rowHandle, GridColumn column)
        {
            object row = GetRow(rowHandle);
            if (row == null || column == null) return null;
            PropertyDescriptor pd = column.UnboundType == UnboundColumnType.Bound ? FindProperty(column.FieldName) : null;
            if (pd != null) return pd.GetValue(row);
            CustomColumnDataEventArgs e = new CustomColumnDataEventArgs(column, rowHandle, row, null, true);
            CustomUnboundColumnData?.Invoke(this, e);
            return e.Value;
        }

        public string GetRowCellDisplayText(int rowHandle, GridColumn column)
        {
            object value = GetRowCellValue(rowHandle, column);
            string text = column.ColumnEdit != null ? column.ColumnEdit.GetDisplayText(value) : column.DisplayFormat.GetDisplayText(value);
            CustomColumnDisplayTextEventArgs e = new CustomColumnDisplayTextEventArgs(column, rowHandle, value, text);
            CustomColumnDisplayText?.Invoke(this, e);
            return e.DisplayText;
        }

        public void SetRowCellValue(int rowHandle, string fieldName, object value)
        {
            GridColumn column = Columns.ColumnByFieldName(fieldName) ?? new GridColumn { FieldName = fieldName };
            SetRowCellValue(rowHandle, column, value);
        }

        public void SetRowCellValue(int rowHandle, GridColumn column, object value)
        {
            object row = GetRow(rowHandle);
            if (row == null) return;
            PropertyDescriptor pd = column.UnboundType == UnboundColumnType.Bound ? FindProperty(column.FieldName) : null;
            if (pd != null)
            {
                if (value != null && !pd.PropertyType.IsInstanceOfType(value) && pd.Converter.CanConvertFrom(value.GetType()))
                    value = pd.Converter.ConvertFrom(value);
                pd.SetValue(row, value);
            }
            else
            {
                CustomUnboundColumnData?.Invoke(this, new CustomColumnDataEventArgs(column, rowHandle, row, value, false));
            }
            RefreshRow(rowHandle);
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(rowHandle, column, value));
        }

        public int[] GetSelectedRows()
        {
            if (shownGrid == null) return IsValidRowHandle(focusedRowHandle) ? new[] { focusedRowHandle } : new int[0];
            return shownGrid.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index).OrderBy(i => i).ToArray();
        }

        public void SelectRow(int rowHandle)
        {
            if (shownGrid != null && rowHandle >= 0 && rowHandle < shownGrid.RowCount) shownGrid.Rows[rowHandle].Selected = true;
        }

        public void UnselectRow(int rowHandle)
        {
            if (shownGrid != null && rowHandle >= 0 && rowHandle < shownGrid.RowCount) shownGrid.Rows[rowHandle].Selected = false;
        }

        public void ClearSelection()
        {
            shownGrid?.ClearSelection();
        }

        public void SelectAll()
        {
            shownGrid?.SelectAll();
        }

        public void RefreshRow(int rowHandle)
        {
            if (shownGrid != null && rowHandle >= 0 && rowHandle < shownGrid.RowCount) shownGrid.InvalidateRow(rowHandle);
        }

        public bool PostEditor()
        {
            return shownGrid == null || shownGrid.EndEdit();
        }

        public void CloseEditor()
        {
            PostEditor();
        }

        public void ShowEditor()
        {
            shownGrid?.BeginEdit(true);
        }

        public void HideEditor()
        {
            shownGrid?.CancelEdit();
        }

        public override void LayoutChanged()
        {
            if (IsLocked || GridControl == null || GridControl.MainView != this) return;
            Show(GridControl.Grid);
        }

        internal int VisibleColumnCount()
        {
            return Columns.Count(c => c.Visible && c.VisibleIndex >= 0);
        }

        internal void OnColumnChanged(GridColumn column)
        {
            LayoutChanged();
        }

        internal void OnColumnsChanged()
        {
            LayoutChanged();
        }

        internal void BestFitColumn(GridColumn column)
        {
            if (shownGrid == null) return;
            foreach (DataGridViewColumn c in shownGrid.Columns)
                if (c.Tag == column) shownGrid.AutoResizeColumn(c.Index, DataGridViewAutoSizeColumnMode.AllCells);
        }

        private List<GridColumn> VisibleColumns()
        {
            return Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ToList();
        }

        private int FocusedColumnIndex()
        {
            return shownGrid.CurrentCell != null ? shownGrid.CurrentCell.ColumnIndex : 0;
        }

        private PropertyDescriptor FindProperty(string fieldName)
        {
            IList list = List;
            if (list == null || string.IsNullOrEmpty(fieldName)) return null;
            return ListBindingHelper.GetListItemProperties(list).Find(fieldName, true);
        }

        private void SetFocusedRow(int rowHandle)
        {
            if (rowHandle == focusedRowHandle) return;
            int prev = focusedRowHandle;
            focusedRowHandle = rowHandle;
            FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(prev, rowHandle));
        }

        // Fills the DataGridView with the visible columns and as many rows as the list holds.
        private void Show(DataGridView grid)
        {
            if (shownGrid != grid)
            {
                if (shownGrid != null) Detach(shownGrid);
                shownGrid = grid;
                grid.VirtualMode = true;
                grid.AutoGenerateColumns = false;
                grid.AllowUserToAddRows = false;
                grid.AllowUserToDeleteRows = false;
                grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
                grid.CellValueNeeded += Grid_CellValueNeeded;
                grid.CellValuePushed += Grid_CellValuePushed;
                grid.CurrentCellChanged += Grid_CurrentCellChanged;
                grid.SelectionChanged += Grid_SelectionChanged;
            }
            syncing = true;
            try
            {
                grid.MultiSelect = OptionsSelection.MultiSelect;
                grid.ReadOnly = !OptionsBehavior.Editable || OptionsBehavior.ReadOnly;
                grid.Rows.Clear();
                grid.Columns.Clear();
                foreach (GridColumn c in VisibleColumns())
                {
                    DataGridViewTextBoxColumn dc = new DataGridViewTextBoxColumn();
                    dc.HeaderText = c.Caption;
                    dc.Name = c.Name ?? c.FieldName;
                    dc.Width = c.Width;
                    dc.ReadOnly = !c.OptionsColumn.AllowEdit || c.OptionsColumn.ReadOnly;
                    dc.SortMode = DataGridViewColumnSortMode.NotSortable;
                    dc.Tag = c;
                    grid.Columns.Add(dc);
                }
                if (grid.ColumnCount > 0) grid.RowCount = DataRowCount;
                if (IsValidRowHandle(focusedRowHandle) && grid.ColumnCount > 0) grid.CurrentCell = grid.Rows[focusedRowHandle].Cells[0];
            }
            finally { syncing = false; }
            SetFocusedRow(grid.CurrentCell != null ? grid.CurrentCell.RowIndex : (DataRowCount > 0 && grid.ColumnCount > 0 ? 0 : GridControl.InvalidRowHandle));
            grid.Invalidate();
        }

        private void Detach(DataGridView grid)
        {
            grid.CellValueNeeded -= Grid_CellValueNeeded;
            grid.CellValuePushed -= Grid_CellValuePushed;
            grid.CurrentCellChanged -= Grid_CurrentCellChanged;
            grid.SelectionChanged -= Grid_SelectionChanged;
        }

        private void Grid_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            GridColumn column = shownGrid.Columns[e.ColumnIndex].Tag as GridColumn;
            if (column != null) e.Value = GetRowCellDisplayText(e.RowIndex, column);
        }

        private void Grid_CellValuePushed(object sender, DataGridViewCellValueEventArgs e)
        {
            GridColumn column = shownGrid.Columns[e.ColumnIndex].Tag as GridColumn;
            if (column != null) SetRowCellValue(e.RowIndex, column, e.Value);
        }

        private void Grid_CurrentCellChanged(object sender, EventArgs e)
        {
            if (syncing) return;
            SetFocusedRow(shownGrid.CurrentCell != null ? shownGrid.CurrentCell.RowIndex : GridControl.InvalidRowHandle);
        }

        private void Grid_SelectionChanged(object sender, EventArgs e)
        {
            if (syncing) return;
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(CollectionChangeAction.Refresh, GridControl.InvalidRowHandle));
        }
    }
}
