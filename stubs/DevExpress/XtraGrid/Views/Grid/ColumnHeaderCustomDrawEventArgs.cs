// Stands in for DevExpress.XtraGrid.Views.Grid.ColumnHeaderCustomDrawEventArgs: lets the owner paint a column header itself.
using System;
using System.Drawing;
using DevExpress.Utils.Drawing;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Drawing;

namespace DevExpress.XtraGrid.Views.Grid
{
    public class ColumnHeaderCustomDrawEventArgs : EventArgs
    {
        public ColumnHeaderCustomDrawEventArgs(GraphicsCache cache, GridColumn column, Rectangle bounds, ObjectPainter painter, HeaderObjectInfoArgs info)
        {
            Cache = cache;
            Column = column;
            Bounds = bounds;
            Painter = painter;
            Info = info;
        }

        public GraphicsCache Cache { get; }

        public Graphics Graphics
        {
            get { return Cache.Graphics; }
        }

        public GridColumn Column { get; }

        public Rectangle Bounds { get; }

        public ObjectPainter Painter { get; }

        public HeaderObjectInfoArgs Info { get; }

        public bool Handled { get; set; }
    }
}
