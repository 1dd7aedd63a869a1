using System;
using System.Drawing;
using System.Windows.Forms;
using QuadeDor.Items;

namespace QuadeDor.Controls
{
    /// <summary>
    /// A list of the line styles drawn as samples; a click selects one and raises StyleSelected.
    /// </summary>
    public class LineStyleControl : UserControl
    {
        private const int RowHeight = 20;

        public event EventHandler StyleSelected;

        public LineStyle Style { get; set; }

        public float LineWidth { get; set; } = 1;

        public LineStyleControl()
        {
            Size = new Size(120, RowHeight * Enum.GetValues(typeof(LineStyle)).Length);
            DoubleBuffered = true;
            BackColor = Color.White;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            foreach (LineStyle s in Enum.GetValues(typeof(LineStyle)))
            {
                int y = (int)s * RowHeight;
                if (s == Style) e.Graphics.FillRectangle(SystemBrushes.Highlight, 0, y, Width, RowHeight);
                using (var p = new Pen(Color.Black, LineWidth) { DashStyle = BorderLine.GetDashStyle(s) })
                {
                    e.Graphics.DrawLine(p, 5, y + RowHeight / 2, Width - 5, y + RowHeight / 2);
                    if (s == LineStyle.Double) e.Graphics.DrawLine(p, 5, y + RowHeight / 2 + 4, Width - 5, y + RowHeight / 2 + 4);
                }
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            int i = e.Y / RowHeight;
            if (!Enum.IsDefined(typeof(LineStyle), i)) return;
            Style = (LineStyle)i;
            Invalidate();
            if (StyleSelected != null) StyleSelected(this, EventArgs.Empty);
        }
    }
}
