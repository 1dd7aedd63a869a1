// Stands in for DevExpress.XtraTreeList.ViewInfo.RowInfo: the cells and grid lines of one row of a tree list.
using System.Collections;
using System.Drawing;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList.ViewInfo
{
    public class RowInfo
    {
        public RowInfo(TreeListNode node)
        {
            Node = node;
        }

        public TreeListNode Node { get; }

        public Rectangle Bounds { get; set; }

        public ArrayList Cells { get; } = new ArrayList();

        public ArrayList Lines { get; } = new ArrayList();
    }
}
