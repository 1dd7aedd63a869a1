// Stands in for DevExpress.XtraGrid.Views.Grid.GridView: the table view of a GridControl (row headers, column headers, hit tests).
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System;
using DevExpress.Utils.Drawing;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Drawing;
using DevExpress.XtraGrid.Menu;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid.Views.Grid
{
    public class GridView : ColumnView
    {
        private int indicatorWidth = -1;

        public GridView()
        {
        }

        public GridView(GridControl gridControl)
        {
            GridControl = gridControl;
        }

        public event PopupMenuShowingEventHandler PopupMenuShowing;

        public event RowStyleEventHandler RowStyle;

        public event RowCellStyleEventHandler RowCellStyle;

        public event RowCellClickEventHandler RowCellClick;

        public event MouseEventHandler MouseDown;

        public event MouseEventHandler MouseMove;

        public event MouseEventHandler MouseUp;

        public event RowEventHandler GroupRowCollapsed;

        public event FilterControlEventHandler FilterEditorCreated;

        public event FilterPopupListBoxEventHandler ShowFilterPopupListBox;

        public event DragObjectDropEventHandler DragObjectDrop;

        public event CustomRowCellEditEventHandler CustomRowCellEdit;

        public event CustomRowCellEditEventHandler CustomRowCellEditForEditing;

        public event ColumnHeaderCustomDrawEventHandler CustomDrawColumnHeader;

        public event RowIndicatorCustomDrawEventHandler CustomDrawRowIndicator;

        public event CustomColumnSortEventHandler CustomColumnGroup;

        public event ColumnEventHandler ColumnWidthChanged;

        public event EventHandler TopRowChanged;

        public event CellMergeEventHandler CellMerge;

        public GridOptionsView OptionsView { get; } = new GridOptionsView();

        public GridOptionsPrint OptionsPrint { get; } = new GridOptionsPrint();

        public GridOptionsCustomization OptionsCustomization { get; } = new GridOptionsCustomization();

        public GridViewAppearances Appearance { get; } = new GridViewAppearances();

        public GridGroupSummaryItemCollection GroupSummary { get; } = new GridGroupSummaryItemCollection();

        public int FixedLineWidth { get; set; } = 2;

        public int IndicatorWidth
        {
            get { return indicatorWidth; }
            set
            {
                indicatorWidth = value;
                if (ShownGrid != null && value > 0) ShownGrid.RowHeadersWidth = value;
            }
        }

        // The columns of the selected cells in a row (every shown column when whole rows are selected).
        public GridColumn[] GetSelectedCells(int rowHandle)
        {
            DataGridView grid = ShownGrid;
            if (grid == null || rowHandle < 0 || rowHandle >= grid.RowCount) return new GridColumn[0];
            List<GridColumn> columns = new List<GridColumn>();
            foreach (DataGridViewCell cell in grid.Rows[rowHandle].Cells)
                if (cell.Selected && grid.Columns[cell.ColumnIndex].Tag is GridColumn) columns.Add((GridColumn)grid.Columns[cell.ColumnIndex].Tag);
            return columns.ToArray();
        }

        public GridCell[] GetSelectedCells()
        {
            DataGridView grid = ShownGrid;
            if (grid == null) return new GridCell[0];
            return grid.SelectedCells.Cast<DataGridViewCell>().Where(c => grid.Columns[c.ColumnIndex].Tag is GridColumn)
                .OrderBy(c => c.RowIndex).ThenBy(c => c.ColumnIndex)
                .Select(c => new GridCell(c.RowIndex, (GridColumn)grid.Columns[c.ColumnIndex].Tag)).ToArray();
        }

        public bool IsCellSelected(int rowHandle, GridColumn column)
        {
            return GetSelectedCells(rowHandle).Contains(column);
        }

        public void SelectRange(int startRowHandle, int endRowHandle)
        {
            for (int i = Math.Min(startRowHandle, endRowHandle); i <= Math.Max(startRowHandle, endRowHandle); i++) SelectRow(i);
        }

        // Shows a wait cursor over the grid while data loads.
        public void ShowLoadingPanel()
        {
            if (GridControl != null) GridControl.Cursor = Cursors.WaitCursor;
        }

        public void HideLoadingPanel()
        {
            if (GridControl != null) GridControl.Cursor = Cursors.Default;
        }

        // The stand-in has no find panel; the grid keeps its focus for typing.
        public void ShowFindPanel()
        {
            GridControl?.Focus();
        }

        // Rows are not grouped by this view, so a group row has no value.
        public object GetGroupRowValue(int rowHandle)
        {
            return null;
        }

        // Without group rows there is nothing to expand or to count below a group.
        public bool GetRowExpanded(int rowHandle)
        {
            return false;
        }

        public void SetRowExpanded(int rowHandle, bool expanded)
        {
        }

        public int GetChildRowCount(int rowHandle)
        {
            return 0;
        }

        public int GetChildRowHandle(int rowHandle, int childIndex)
        {
            return rowHandle;
        }

        // Detail views are not shown by the stand-in.
        public void ExpandMasterRow(int rowHandle)
        {
        }

        protected internal override RepositoryItem GetRowCellRepositoryItem(int rowHandle, GridColumn column)
        {
            if (CustomRowCellEdit == null) return base.GetRowCellRepositoryItem(rowHandle, column);
            CustomRowCellEditEventArgs e = new CustomRowCellEditEventArgs(rowHandle, column, column.ColumnEdit);
            CustomRowCellEdit(this, e);
            return e.RepositoryItem;
        }

        protected internal override RepositoryItem GetRowCellEditRepositoryItem(int rowHandle, GridColumn column)
        {
            RepositoryItem item = GetRowCellRepositoryItem(rowHandle, column);
            if (CustomRowCellEditForEditing == null) return item;
            CustomRowCellEditEventArgs e = new CustomRowCellEditEventArgs(rowHandle, column, item);
            CustomRowCellEditForEditing(this, e);
            return e.RepositoryItem;
        }

        protected override void OnAttach(DataGridView grid)
        {
            grid.CellFormatting += Grid_CellFormatting;
            grid.CellMouseClick += Grid_CellMouseClick;
            grid.MouseDown += Grid_MouseDown;
            grid.MouseMove += Grid_MouseMove;
            grid.MouseUp += Grid_MouseUp;
            grid.CellPainting += Grid_CellPainting;
            grid.ColumnWidthChanged += Grid_ColumnWidthChanged;
            grid.Scroll += Grid_Scroll;
        }

        protected override void OnDetach(DataGridView grid)
        {
            grid.CellFormatting -= Grid_CellFormatting;
            grid.CellMouseClick -= Grid_CellMouseClick;
            grid.MouseDown -= Grid_MouseDown;
            grid.MouseMove -= Grid_MouseMove;
            grid.MouseUp -= Grid_MouseUp;
            grid.CellPainting -= Grid_CellPainting;
            grid.ColumnWidthChanged -= Grid_ColumnWidthChanged;
            grid.Scroll -= Grid_Scroll;
        }

        // RowStyle and RowCellStyle colour the cell.
        private void Grid_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex < 0) return;
            GridColumn column = ShownGrid.Columns[e.ColumnIndex].Tag as GridColumn;
            AppearanceObject appearance = new AppearanceObject(Appearance.Row);
            RowStyle?.Invoke(this, new RowStyleEventArgs(e.RowIndex, appearance));
            if (column != null) RowCellStyle?.Invoke(this, new RowCellStyleEventArgs(e.RowIndex, column, GetRowCellValue(e.RowIndex, column), appearance));
            if (!appearance.BackColor.IsEmpty) e.CellStyle.BackColor = appearance.BackColor;
            if (!appearance.ForeColor.IsEmpty) e.CellStyle.ForeColor = appearance.ForeColor;
            if (appearance.Options.UseFont) e.CellStyle.Font = appearance.Font;
        }

        private void Grid_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0) return;
            GridColumn column = ShownGrid.Columns[e.ColumnIndex].Tag as GridColumn;
            Rectangle cell = ShownGrid.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
            MouseEventArgs mouse = new MouseEventArgs(e.Button, e.Clicks, cell.X + e.X, cell.Y + e.Y, e.Delta);
            RowCellClick?.Invoke(this, new RowCellClickEventArgs(mouse, e.RowIndex, column, GetRowCellValue(e.RowIndex, column)));
        }

        // A right click focuses the grid, as a left click does, before its menu opens.
        private void Grid_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right) ShownGrid.Focus();
            MouseDown?.Invoke(this, DXMouseEventArgs.GetMouseArgs(e));
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            MouseMove?.Invoke(this, DXMouseEventArgs.GetMouseArgs(e));
        }

        // A right click offers the menu of the spot through PopupMenuShowing.
        private void Grid_MouseUp(object sender, MouseEventArgs e)
        {
            MouseUp?.Invoke(this, DXMouseEventArgs.GetMouseArgs(e));
            if (e.Button != MouseButtons.Right) return;
            GridHitInfo hit = CalcHitInfo(e.Location);
            GridMenuType type = hit.HitTest == GridHitTest.Column ? GridMenuType.Column : hit.InRowCell ? GridMenuType.Row : GridMenuType.User;
            GridViewMenu menu = new GridViewMenu(this);
            PopupMenuShowingEventArgs args = new PopupMenuShowingEventArgs(type, menu, hit, e.Location);
            PopupMenuShowing?.Invoke(this, args);
            if (args.Allow) menu.ShowPopup(ShownGrid, e.Location);
        }

        // Column headers and row indicators may be drawn by CustomDrawColumnHeader and CustomDrawRowIndicator.
        private void Grid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex == -1 && e.ColumnIndex >= 0 && CustomDrawColumnHeader != null)
            {
                GridColumn column = ShownGrid.Columns[e.ColumnIndex].Tag as GridColumn;
                HeaderObjectInfoArgs info = new HeaderObjectInfoArgs { Caption = Convert.ToString(e.FormattedValue), Bounds = e.CellBounds };
                ObjectPainter painter = new HeaderPainter(e);
                ColumnHeaderCustomDrawEventArgs args = new ColumnHeaderCustomDrawEventArgs(new GraphicsCache(e.Graphics), column, e.CellBounds, painter, info);
                CustomDrawColumnHeader(this, args);
                e.Handled = args.Handled;
            }
            else if (e.ColumnIndex == -1 && e.RowIndex >= 0 && CustomDrawRowIndicator != null)
            {
                IndicatorObjectInfoArgs info = new IndicatorObjectInfoArgs { Bounds = e.CellBounds };
                RowIndicatorCustomDrawEventArgs args = new RowIndicatorCustomDrawEventArgs(e.RowIndex, info);
                CustomDrawRowIndicator(this, args);
                if (args.Handled || string.IsNullOrEmpty(info.DisplayText)) return;
                e.PaintBackground(e.CellBounds, true);
                TextRenderer.DrawText(e.Graphics, info.DisplayText, ShownGrid.Font, e.CellBounds, SystemColors.ControlText, TextFormatFlags.VerticalCenter | TextFormatFlags.Right);
                e.Handled = true;
            }
        }

        private void Grid_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            GridColumn column = e.Column.Tag as GridColumn;
            if (column == null) return;
            column.SetWidthFromGrid(e.Column.Width);
            ColumnWidthChanged?.Invoke(this, new ColumnEventArgs(column));
        }

        private void Grid_Scroll(object sender, ScrollEventArgs e)
        {
            if (e.ScrollOrientation == ScrollOrientation.VerticalScroll) TopRowChanged?.Invoke(this, EventArgs.Empty);
        }

        // Draws a header the way the grid does (background, caption) for a custom draw handler.
        private class HeaderPainter : ObjectPainter
        {
            private readonly DataGridViewCellPaintingEventArgs cell;

            public HeaderPainter(DataGridViewCellPaintingEventArgs cell)
            {
                this.cell = cell;
            }

            public override void DrawObject(ObjectInfoArgs e)
            {
                HeaderObjectInfoArgs info = e as HeaderObjectInfoArgs;
                cell.PaintBackground(cell.CellBounds, false);
                if (info == null) return;
                Color fore = info.Appearance.ForeColor.IsEmpty ? SystemColors.ControlText : info.Appearance.ForeColor;
                TextRenderer.DrawText(cell.Graphics, info.Caption, info.Appearance.Options.UseFont ? info.Appearance.Font : cell.CellStyle.Font, cell.CellBounds, fore, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
            }
        }

        // The first row shown at the top of the grid.
        public int TopRowIndex
        {
            get
            {
                DataGridView grid = GridControl?.Grid;
                return grid == null || grid.FirstDisplayedScrollingRowIndex < 0 ? 0 : grid.FirstDisplayedScrollingRowIndex;
            }
            set
            {
                DataGridView grid = GridControl?.Grid;
                if (grid != null && value >= 0 && value < grid.RowCount) grid.FirstDisplayedScrollingRowIndex = value;
            }
        }

        // The DataGridView shows no group rows, so there is nothing to expand.
        public void ExpandAllGroups()
        {
        }

        public GridHitInfo CalcHitInfo(int x, int y)
        {
            return CalcHitInfo(new Point(x, y));
        }

        // The point is in the GridControl's client coordinates.
        public GridHitInfo CalcHitInfo(Point pt)
        {
            DataGridView grid = GridControl?.Grid;
            if (grid == null) return new GridHitInfo(pt, GridHitTest.None, GridControl.InvalidRowHandle, null);
            DataGridView.HitTestInfo info = grid.HitTest(pt.X, pt.Y);
            GridColumn column = info.ColumnIndex >= 0 ? grid.Columns[info.ColumnIndex].Tag as GridColumn : null;
            switch (info.Type)
            {
                case DataGridViewHitTestType.Cell: return new GridHitInfo(pt, GridHitTest.RowCell, info.RowIndex, column);
                case DataGridViewHitTestType.RowHeader: return new GridHitInfo(pt, GridHitTest.RowIndicator, info.RowIndex, null);
                case DataGridViewHitTestType.ColumnHeader: return new GridHitInfo(pt, GridHitTest.Column, GridControl.InvalidRowHandle, column);
                default:
                    return grid.ClientRectangle.Contains(pt)
                        ? new GridHitInfo(pt, GridHitTest.EmptyRow, GridControl.InvalidRowHandle, null)
                        : new GridHitInfo(pt, GridHitTest.None, GridControl.InvalidRowHandle, null);
            }
        }

        public override void LayoutChanged()
        {
            base.LayoutChanged();
            DataGridView grid = GridControl?.Grid;
            if (grid == null || GridControl.MainView != this) return;
            grid.RowHeadersVisible = OptionsView.ShowIndicator;
            grid.ColumnHeadersVisible = OptionsView.ShowColumnHeaders;
            // WinForms refuses Fill while a column is frozen (a fixed column of the view).
            grid.AutoSizeColumnsMode = OptionsView.ColumnAutoWidth && !grid.Columns.Cast<DataGridViewColumn>().Any(c => c.Frozen) ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
            // Under auto width the columns of fixed width keep it and the others share the room left.
            foreach (DataGridViewColumn c in grid.Columns)
                if (OptionsView.ColumnAutoWidth && !c.Frozen && c.Tag is GridColumn)
                    c.AutoSizeMode = ((GridColumn)c.Tag).OptionsColumn.FixedWidth ? DataGridViewAutoSizeColumnMode.None : DataGridViewAutoSizeColumnMode.Fill;
        }
    }
}
