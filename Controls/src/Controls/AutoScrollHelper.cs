using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;

namespace Calculation.Controls
{
    /// <summary>
    /// Scrolls a grid view by one row while a drag hovers near its top or bottom edge.
    /// </summary>
    public class AutoScrollHelper : IDisposable
    {
        const int ScrollZone = 20;
        GridView view;

        public AutoScrollHelper(GridView view)
        {
            this.view = view;
        }

        public void ScrollIfNeeded()
        {
            if (view == null || view.GridControl == null) return;
            Point pt = view.GridControl.PointToClient(Control.MousePosition);
            Rectangle rect = view.GridControl.ClientRectangle;
            if (pt.Y >= rect.Top && pt.Y < rect.Top + ScrollZone && view.TopRowIndex > 0)
                view.TopRowIndex--;
            else if (pt.Y <= rect.Bottom && pt.Y > rect.Bottom - ScrollZone && view.TopRowIndex < view.RowCount - 1)
                view.TopRowIndex++;
        }

        public void Dispose()
        {
            view = null;
        }
    }
}
