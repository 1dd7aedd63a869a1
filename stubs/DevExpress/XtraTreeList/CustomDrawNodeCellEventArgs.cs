// Stands in for DevExpress.XtraTreeList.CustomDrawNodeCellEventArgs: the text and appearance of a cell before it is shown.
using System.Drawing;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    public class CustomDrawNodeCellEventArgs : NodeColumnEventArgs
    {
        public CustomDrawNodeCellEventArgs(TreeListNode node, TreeListColumn column, string cellText, AppearanceObject appearance, GraphicsCache cache, Rectangle bounds)
            : base(node, column)
        {
            CellText = cellText;
            Appearance = appearance;
            Cache = cache;
            Bounds = bounds;
        }

        public string CellText { get; set; }

        public object CellValue { get; set; }

        public AppearanceObject Appearance { get; }

        public GraphicsCache Cache { get; }

        public Graphics Graphics
        {
            get { return Cache?.Graphics; }
        }

        public Rectangle Bounds { get; }

        public Rectangle EditViewInfoBounds
        {
            get { return Bounds; }
        }

        public bool Handled { get; set; }

        public bool Focused
        {
            get { return Node != null && Node.TreeList != null && Node.TreeList.FocusedNode == Node; }
        }

        // The stand-in shows the cell text itself after the handlers run; nothing is drawn first.
        public void DefaultDraw()
        {
        }
    }
}
