// Stands in for DevExpress.XtraTreeList.ViewInfo.TreeListViewInfo: lays out the cells of a row; the tree list shows the text of the cells it keeps.
using System.Collections;
using System.Drawing;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraTreeList.Columns;

namespace DevExpress.XtraTreeList.ViewInfo
{
    public class TreeListViewInfo
    {
        private static readonly AppearanceObject horzLine = new AppearanceObject { Name = "HorzLine" };
        private static readonly AppearanceObject vertLine = new AppearanceObject { Name = "VertLine" };
        private static readonly Bitmap measureBitmap = new Bitmap(1, 1);

        public TreeListViewInfo(TreeList treeList)
        {
            TreeList = treeList;
            GInfo = new GraphicsInfo(Graphics.FromImage(measureBitmap));
        }

        public TreeList TreeList { get; }

        public GraphicsInfo GInfo { get; }

        // Builds the row's cells (one per visible column) and lets CalcRowCellsInfo change them.
        internal RowInfo CreateRowInfo(Nodes.TreeListNode node)
        {
            RowInfo ri = new RowInfo(node);
            int x = 0;
            foreach (TreeListColumn column in TreeList.GetVisibleColumns())
            {
                BaseEditViewInfo editorInfo = column.ColumnEdit != null ? column.ColumnEdit.CreateViewInfo() : new BaseEditViewInfo(null);
                editorInfo.EditValue = node.GetValue(column);
                CellInfo cell = new CellInfo(column, ri, editorInfo) { Bounds = new Rectangle(x, 0, column.Width, 18) };
                cell.State = CalcRowCellState(cell);
                ri.Cells.Add(cell);
                ri.Lines.Add(new LineInfo(new Rectangle(x + column.Width - 1, 0, 1, 18), vertLine));
                x += column.Width;
            }
            ri.Lines.Add(new LineInfo(new Rectangle(0, 17, x, 1), horzLine));
            CalcRowCellsInfo(ri, new ArrayList());
            return ri;
        }

        protected virtual void CalcRowCellsInfo(RowInfo ri, ArrayList viewInfoList)
        {
        }

        protected virtual TreeNodeCellState CalcRowCellState(CellInfo cell)
        {
            TreeNodeCellState state = TreeNodeCellState.Dirty;
            Nodes.TreeListNode node = cell.RowInfo.Node;
            if (node.Focused) state |= TreeNodeCellState.Focused;
            if (node.Selected) state |= TreeNodeCellState.Selected;
            if (node.Focused && cell.Column == TreeList.FocusedColumn) state |= TreeNodeCellState.FocusedCell;
            return state;
        }
    }
}
