// Stands in for DevExpress.XtraTreeList.ViewInfo.CellInfo: one cell of a row (its column, bounds and editor view info).
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraTreeList.Columns;

namespace DevExpress.XtraTreeList.ViewInfo
{
    public class CellInfo
    {
        public CellInfo(TreeListColumn column, RowInfo row, BaseEditViewInfo editorViewInfo)
        {
            Column = column;
            RowInfo = row;
            EditorViewInfo = editorViewInfo;
        }

        public TreeListColumn Column { get; }

        public RowInfo RowInfo { get; }

        public BaseEditViewInfo EditorViewInfo { get; }

        public Rectangle Bounds { get; set; }

        public TreeNodeCellState State { get; set; }

        public void CalcViewInfo(Graphics g, Point mousePos, Rectangle bounds)
        {
            Bounds = bounds;
            EditorViewInfo?.CalcViewInfo(g, MouseButtons.None, mousePos, bounds);
        }
    }
}
