// Stands in for DevExpress.XtraGrid.Views.Base.ColumnView: rows of the grid's data source shown in columns of a DataGridView (virtual mode); row handles are list indexes.
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System;
using DevExpress.Data;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraGrid.Views.Base
{
    public class ColumnView : BaseView
    {
        private DataGridView shownGrid;
        private int focusedRowHandle = GridControl.InvalidRowHandle;
        private bool syncing;
        private int selectionLock;
        private bool selectionChangedWhileLocked;
        // The list indexes in row handle order while the rows are sorted; null shows them in list order.
        private List<int> order;
        private BaseEdit activeEditor;
        private int editRow;
        private GridColumn editColumn;

        public ColumnView()
        {
            Columns = new GridColumnCollection(this);
            SortInfo.Changed += (s, e) => LayoutChanged();
        }

        public event FocusedRowChangedEventHandler FocusedRowChanged;

        public event SelectionChangedEventHandler SelectionChanged;

        public event CellValueChangedEventHandler CellValueChanged;

        public event CustomColumnDataEventHandler CustomUnboundColumnData;

        public event CustomColumnDisplayTextEventHandler CustomColumnDisplayText;

        public event CellValueChangedEventHandler CellValueChanging;

        public event CancelEventHandler ShowingEditor;

        public event EventHandler ShownEditor;

        public event EventHandler HiddenEditor;

        public event BaseContainerValidateEditorEventHandler ValidatingEditor;

        public event CustomColumnSortEventHandler CustomColumnSort;

        public event RowFilterEventHandler CustomRowFilter;

        public ColumnViewOptionsClipboard OptionsClipboard { get; } = new ColumnViewOptionsClipboard();

        public GridColumnSortInfoCollection SortInfo { get; } = new GridColumnSortInfoCollection();

        // The grouped rows are not built by this view, so the data controller counts none.
        public ViewDataController DataController { get; } = new ViewDataController();

        public object DataSource
        {
            get { return GridControl?.DataSource; }
        }

        public GridColumnReadOnlyCollection SortedColumns
        {
            get { return new GridColumnReadOnlyCollection(SortInfo.Select(i => i.Column).ToList()); }
        }

        public bool IsEditing
        {
            get { return activeEditor != null; }
        }

        public GridColumnCollection Columns { get; }

        public ColumnViewOptionsBehavior OptionsBehavior { get; } = new ColumnViewOptionsBehavior();

        public ColumnViewOptionsSelection OptionsSelection { get; } = new ColumnViewOptionsSelection();

        // The editor open over a cell (null when none is).
        public BaseEdit ActiveEditor
        {
            get { return activeEditor; }
        }

        public void BeginInit()
        {
            BeginUpdate();
        }

        public void EndInit()
        {
            EndUpdate();
        }

        // Holds SelectionChanged back until EndSelection.
        public void BeginSelection()
        {
            selectionLock++;
        }

        public void EndSelection()
        {
            if (selectionLock > 0) selectionLock--;
            if (selectionLock == 0 && selectionChangedWhileLocked)
            {
                selectionChangedWhileLocked = false;
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(CollectionChangeAction.Refresh, GridControl.InvalidRowHandle));
            }
        }

        public void UpdateCurrentRow()
        {
            PostEditor();
            RefreshRow(focusedRowHandle);
        }

        // The handle of the row shown at a visible position (rows hidden by CustomRowFilter do not count).
        public int GetVisibleRowHandle(int rowVisibleIndex)
        {
            if (rowVisibleIndex < 0) return GridControl.InvalidRowHandle;
            int visible = 0;
            for (int i = 0; i < DataRowCount; i++)
            {
                if (!IsRowShown(i)) continue;
                if (visible++ == rowVisibleIndex) return i;
            }
            return GridControl.InvalidRowHandle;
        }

        public int GetVisibleIndex(int rowHandle)
        {
            if (!IsValidRowHandle(rowHandle) || !IsRowShown(rowHandle)) return -1;
            int visible = 0;
            for (int i = 0; i < rowHandle; i++) if (IsRowShown(i)) visible++;
            return visible;
        }

        public int GetNextVisibleRow(int rowVisibleIndex)
        {
            return GetVisibleRowHandle(rowVisibleIndex + 1) == GridControl.InvalidRowHandle ? GridControl.InvalidRowHandle : rowVisibleIndex + 1;
        }

        public int GetPrevVisibleRow(int rowVisibleIndex)
        {
            return rowVisibleIndex > 0 ? rowVisibleIndex - 1 : GridControl.InvalidRowHandle;
        }

        public int DataRowCount
        {
            get { return List == null ? 0 : List.Count; }
        }

        public int RowCount
        {
            get { return DataRowCount; }
        }

        // The grouping columns are kept in SortInfo; the stand-in shows no group rows.
        public int GroupCount
        {
            get { return 0; }
            set { SortInfo.GroupCount = value; }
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
                    try { SetCurrentCell(shownGrid.Rows[value].Cells[FocusedColumnIndex()]); }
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
                    SetCurrentCell(shownGrid.Rows[focusedRowHandle].Cells[index]);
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
            return IsValidRowHandle(rowHandle) ? List[ToListIndex(rowHandle)] : null;
        }

        public object GetFocusedRow()
        {
            return GetRow(focusedRowHandle);
        }

        public int GetRowHandle(int dataSourceIndex)
        {
            if (dataSourceIndex < 0 || dataSourceIndex >= DataRowCount) return GridControl.InvalidRowHandle;
            return order == null ? dataSourceIndex : order.IndexOf(dataSourceIndex);
        }

        public int GetDataSourceRowIndex(int rowHandle)
        {
            return IsValidRowHandle(rowHandle) ? ToListIndex(rowHandle) : -1;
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
            CustomColumnDataEventArgs e = new CustomColumnDataEventArgs(column, ToListIndex(rowHandle), row, null, true);
            CustomUnboundColumnData?.Invoke(this, e);
            return e.Value;
        }

        public string GetRowCellDisplayText(int rowHandle, GridColumn column)
        {
            object value = GetRowCellValue(rowHandle, column);
            RepositoryItem editor = GetRowCellRepositoryItem(rowHandle, column);
            string text = editor != null ? editor.GetDisplayText(value) : column.DisplayFormat.GetDisplayText(value);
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
            if (row == null || column == null) return;
            PropertyDescriptor pd = column.UnboundType == UnboundColumnType.Bound ? FindProperty(column.FieldName) : null;
            if (pd != null)
            {
                if (value != null && !pd.PropertyType.IsInstanceOfType(value) && pd.Converter.CanConvertFrom(value.GetType()))
                    value = pd.Converter.ConvertFrom(value);
                pd.SetValue(row, value);
            }
            else
            {
                CustomUnboundColumnData?.Invoke(this, new CustomColumnDataEventArgs(column, ToListIndex(rowHandle), row, value, false));
            }
            RefreshRow(rowHandle);
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(rowHandle, column, value));
        }

        // The editor settings that show a cell: the column's unless the view gives others.
        protected internal virtual RepositoryItem GetRowCellRepositoryItem(int rowHandle, GridColumn column)
        {
            return column.ColumnEdit;
        }

        // The editor settings a cell is edited with: the display settings unless the view gives others.
        protected internal virtual RepositoryItem GetRowCellEditRepositoryItem(int rowHandle, GridColumn column)
        {
            return GetRowCellRepositoryItem(rowHandle, column);
        }

        internal virtual string GetColumnHeader(GridColumn column)
        {
            return column.Caption;
        }

        internal virtual bool IsColumnShown(GridColumn column)
        {
            return column.Visible;
        }

        protected internal DataGridView ShownGrid
        {
            get { return shownGrid; }
        }

        // Subscribes to the DataGridView when the view starts showing in it; GridView adds its own events.
        protected virtual void OnAttach(DataGridView grid)
        {
        }

        protected virtual void OnDetach(DataGridView grid)
        {
        }

        private int ToListIndex(int rowHandle)
        {
            return order == null || rowHandle >= order.Count ? rowHandle : order[rowHandle];
        }

        // Orders the rows by SortInfo (or by the columns' SortOrder): CustomColumnSort compares for columns sorted in Custom mode.
        private void BuildOrder()
        {
            order = null;
            List<GridColumnSortInfo> sorts = SortInfo.Count > 0 ? SortInfo.ToList()
                : Columns.Where(c => c.SortOrder != ColumnSortOrder.None).Select(c => new GridColumnSortInfo(c, c.SortOrder)).ToList();
            if (sorts.Count == 0 || DataRowCount == 0) return;
            int count = DataRowCount;
            List<object[]> keys = Enumerable.Range(0, count).Select(i => sorts.Select(s => GetRowCellValue(i, s.Column)).ToArray()).ToList();
            List<int> sorted = Enumerable.Range(0, count).ToList();
            sorted.Sort((a, b) =>
            {
                for (int k = 0; k < sorts.Count; k++)
                {
                    int r = CompareRows(sorts[k], a, b, keys[a][k], keys[b][k]);
                    if (r != 0) return sorts[k].SortOrder == ColumnSortOrder.Descending ? -r : r;
                }
                return a.CompareTo(b);
            });
            order = sorted;
        }

        private int CompareRows(GridColumnSortInfo sort, int a, int b, object v1, object v2)
        {
            if (sort.Column.SortMode == XtraGrid.ColumnSortMode.Custom && CustomColumnSort != null)
            {
                CustomColumnSortEventArgs e = new CustomColumnSortEventArgs(sort.Column, v1, v2, a, b, sort.SortOrder) { RowObject1 = List[a], RowObject2 = List[b] };
                CustomColumnSort(this, e);
                if (e.Handled) return e.Result;
            }
            if (sort.Column.SortMode == XtraGrid.ColumnSortMode.DisplayText)
                return string.Compare(GetRowCellDisplayText(a, sort.Column), GetRowCellDisplayText(b, sort.Column), StringComparison.CurrentCulture);
            try { return Comparer.Default.Compare(v1 is DBNull ? null : v1, v2 is DBNull ? null : v2); }
            catch (ArgumentException) { return string.Compare(Convert.ToString(v1), Convert.ToString(v2), StringComparison.CurrentCulture); }
        }

        // A click on a sortable column header sorts by that column (ascending, then descending).
        private void Grid_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left || e.ColumnIndex < 0) return;
            GridColumn column = shownGrid.Columns[e.ColumnIndex].Tag as GridColumn;
            if (column == null || column.OptionsColumn.AllowSort == DevExpress.Utils.DefaultBoolean.False) return;
            GridColumnSortInfo current = SortInfo.FirstOrDefault(s => s.Column == column);
            ColumnSortOrder next = current != null && current.SortOrder == ColumnSortOrder.Ascending ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending;
            SortInfo.ClearAndAddRange(new[] { new GridColumnSortInfo(column, next) });
        }

        private bool IsRowShown(int rowHandle)
        {
            return shownGrid == null || rowHandle >= shownGrid.RowCount || shownGrid.Rows[rowHandle].Visible;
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

        // Hands the open editor's value to its cell (after ValidatingEditor) and closes it; false while the value is refused.
        public bool PostEditor()
        {
            if (activeEditor == null) return true;
            activeEditor.DoValidate();
            BaseContainerValidateEditorEventArgs e = new BaseContainerValidateEditorEventArgs(activeEditor.EditValue);
            ValidatingEditor?.Invoke(this, e);
            if (shownGrid != null && editRow < shownGrid.RowCount) shownGrid.Rows[editRow].ErrorText = e.Valid ? string.Empty : e.ErrorText;
            if (!e.Valid) return false;
            int row = editRow;
            GridColumn column = editColumn;
            HideEditor();
            if (!Equals(e.Value, GetRowCellValue(row, column)))
            {
                CellValueChanging?.Invoke(this, new CellValueChangedEventArgs(row, column, e.Value));
                SetRowCellValue(row, column, e.Value);
            }
            return true;
        }

        public void CloseEditor()
        {
            PostEditor();
        }

        // Opens the editor of the focused cell (its repository item, else a text editor) over the cell when ShowingEditor allows it.
        public void ShowEditor()
        {
            int row = focusedRowHandle;
            GridColumn column = FocusedColumn;
            if (shownGrid == null || !IsValidRowHandle(row) || column == null) return;
            int index = -1;
            foreach (DataGridViewColumn c in shownGrid.Columns) if (c.Tag == column) index = c.Index;
            bool editable = index >= 0 && OptionsBehavior.Editable && !OptionsBehavior.ReadOnly && column.OptionsColumn.AllowEdit && !column.OptionsColumn.ReadOnly;
            CancelEventArgs args = new CancelEventArgs(!editable);
            ShowingEditor?.Invoke(this, args);
            if (args.Cancel || index < 0) return;
            HideEditor();
            RepositoryItem settings = GetRowCellEditRepositoryItem(row, column);
            activeEditor = settings != null ? settings.CreateEditor() : new TextEdit();
            editRow = row;
            editColumn = column;
            activeEditor.EditValue = GetRowCellValue(row, column);
            activeEditor.Bounds = shownGrid.GetCellDisplayRectangle(index, row, false);
            activeEditor.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter) { PostEditor(); e.Handled = true; }
                else if (e.KeyCode == Keys.Escape) { HideEditor(); e.Handled = true; }
            };
            activeEditor.Leave += (s, e) => PostEditor();
            shownGrid.Controls.Add(activeEditor);
            activeEditor.Focus();
            ShownEditor?.Invoke(this, EventArgs.Empty);
        }

        // Closes the open editor without handing its value to the cell.
        public void HideEditor()
        {
            if (activeEditor == null) return;
            BaseEdit edit = activeEditor;
            activeEditor = null;
            shownGrid?.Controls.Remove(edit);
            edit.Dispose();
            shownGrid?.Focus();
            HiddenEditor?.Invoke(this, EventArgs.Empty);
        }

        public override void LayoutChanged()
        {
            if (IsLocked || GridControl == null || GridControl.MainView != this) return;
            Show(GridControl.Grid);
        }

        // The shown columns whose Printable option is not False.
        internal List<GridColumn> GetPrintColumns()
        {
            return VisibleColumns().Where(c => c.OptionsColumn.Printable != DevExpress.Utils.DefaultBoolean.False).ToList();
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
            return Columns.Where(c => IsColumnShown(c)).OrderBy(c => c.VisibleIndex).ToList();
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

        // Mono's DataGridView, once the cell is current, scrolls a grid that shows no row (no height) from row -1 and
        // throws; the cell stays current, as on Windows.
        private void SetCurrentCell(DataGridViewCell cell)
        {
            try { shownGrid.CurrentCell = cell; }
            catch (ArgumentOutOfRangeException) when (shownGrid.DisplayedRowCount(false) == 0) { }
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
                grid.CellBeginEdit += Grid_CellBeginEdit;
                grid.ColumnHeaderMouseClick += Grid_ColumnHeaderMouseClick;
                OnAttach(grid);
            }
            GridColumn focusedColumn = FocusedColumn;
            syncing = true;
            try
            {
                grid.MultiSelect = OptionsSelection.MultiSelect;
                grid.SelectionMode = OptionsSelection.MultiSelectMode == Grid.GridMultiSelectMode.CellSelect ? DataGridViewSelectionMode.CellSelect : DataGridViewSelectionMode.FullRowSelect;
                grid.ReadOnly = !OptionsBehavior.Editable || OptionsBehavior.ReadOnly;
                grid.Rows.Clear();
                grid.Columns.Clear();
                foreach (GridColumn c in VisibleColumns())
                {
                    DataGridViewTextBoxColumn dc = new DataGridViewTextBoxColumn();
                    dc.HeaderText = c.OptionsColumn.ShowCaption ? GetColumnHeader(c) : string.Empty;
                    dc.Name = c.Name ?? c.FieldName;
                    dc.Width = Math.Max(c.Width, dc.MinimumWidth);
                    dc.Frozen = c.Fixed == FixedStyle.Left;
                    dc.Resizable = c.OptionsColumn.FixedWidth || !c.OptionsColumn.AllowSize ? DataGridViewTriState.False : DataGridViewTriState.NotSet;
                    // a column of fixed width keeps its width when the others fill the grid
                    if (c.OptionsColumn.FixedWidth) dc.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                    dc.ReadOnly = !c.OptionsColumn.AllowEdit || c.OptionsColumn.ReadOnly;
                    dc.SortMode = DataGridViewColumnSortMode.Programmatic;
                    GridColumnSortInfo sort = SortInfo.FirstOrDefault(s => s.Column == c);
                    ColumnSortOrder sortOrder = sort != null ? sort.SortOrder : SortInfo.Count == 0 ? c.SortOrder : ColumnSortOrder.None;
                    dc.HeaderCell.SortGlyphDirection = sortOrder == ColumnSortOrder.Ascending ? SortOrder.Ascending
                        : sortOrder == ColumnSortOrder.Descending ? SortOrder.Descending : SortOrder.None;
                    dc.Tag = c;
                    grid.Columns.Add(dc);
                }
                BuildOrder();
                if (grid.ColumnCount > 0) grid.RowCount = DataRowCount;
                ApplyRowFilter(grid);
                // The focused cell stays in its column.
                if (IsValidRowHandle(focusedRowHandle) && grid.ColumnCount > 0)
                    SetCurrentCell(grid.Rows[focusedRowHandle].Cells[Math.Max(0, VisibleColumns().IndexOf(focusedColumn))]);
            }
            finally { syncing = false; }
            SetFocusedRow(grid.CurrentCell != null ? grid.CurrentCell.RowIndex : (DataRowCount > 0 && grid.ColumnCount > 0 ? 0 : GridControl.InvalidRowHandle));
            grid.Invalidate();
        }

        // Hides the rows a CustomRowFilter handler filtered out.
        private void ApplyRowFilter(DataGridView grid)
        {
            if (CustomRowFilter == null || grid.ColumnCount == 0) return;
            for (int i = 0; i < grid.RowCount; i++)
            {
                RowFilterEventArgs e = new RowFilterEventArgs(ToListIndex(i));
                CustomRowFilter(this, e);
                if (e.Handled && grid.Rows[i].Visible != e.Visible && !(grid.CurrentCell != null && grid.CurrentCell.RowIndex == i && !e.Visible))
                    grid.Rows[i].Visible = e.Visible;
            }
        }

        // The grid's own text box is not used: the view opens its editor over the cell instead.
        private void Grid_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            e.Cancel = true;
            if (syncing) return;
            BeginInvokeShowEditor();
        }

        private void BeginInvokeShowEditor()
        {
            if (shownGrid.IsHandleCreated) shownGrid.BeginInvoke((MethodInvoker)ShowEditor);
            else ShowEditor();
        }

        private void Detach(DataGridView grid)
        {
            grid.CellBeginEdit -= Grid_CellBeginEdit;
            grid.ColumnHeaderMouseClick -= Grid_ColumnHeaderMouseClick;
            OnDetach(grid);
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
            if (column == null) return;
            CellValueChanging?.Invoke(this, new CellValueChangedEventArgs(e.RowIndex, column, e.Value));
            SetRowCellValue(e.RowIndex, column, e.Value);
        }

        private void Grid_CurrentCellChanged(object sender, EventArgs e)
        {
            if (syncing || GridControl?.Rebinding == true) return;
            SetFocusedRow(shownGrid.CurrentCell != null ? shownGrid.CurrentCell.RowIndex : GridControl.InvalidRowHandle);
        }

        private void Grid_SelectionChanged(object sender, EventArgs e)
        {
            if (syncing || GridControl?.Rebinding == true) return;
            if (selectionLock > 0)
            {
                selectionChangedWhileLocked = true;
                return;
            }
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(CollectionChangeAction.Refresh, GridControl.InvalidRowHandle));
        }
    }
}
