using System;
using System.Drawing;
using System.Windows.Forms;

namespace QuadeDor.Controls
{
    /// <summary>
    /// A grid of colour cells for a drop-down; a click selects the colour and raises ColorSelected.
    /// </summary>
    public class ColorSelector : UserControl
    {
        private static readonly Color[] colors =
        {
            Color.Black, Color.DimGray, Color.Gray, Color.Silver, Color.White, Color.Transparent,
            Color.Red, Color.Orange, Color.Yellow, Color.Lime, Color.Green, Color.Olive,
            Color.Cyan, Color.Blue, Color.Navy, Color.Magenta, Color.Purple, Color.Maroon
        };
        private const int CellSize = 18;
        private const int Columns = 6;

        public event EventHandler ColorSelected;

        public Color Color { get; set; } = Color.Black;

        public ColorSelector()
        {
            Size = new Size(Columns * CellSize + 1, (colors.Length + Columns - 1) / Columns * CellSize + 1);
            DoubleBuffered = true;
        }

        private Rectangle CellBounds(int i)
        {
            return new Rectangle(i % Columns * CellSize, i / Columns * CellSize, CellSize, CellSize);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            for (int i = 0; i < colors.Length; i++)
            {
                Rectangle r = CellBounds(i);
                using (var b = new SolidBrush(colors[i])) e.Graphics.FillRectangle(b, r.X + 2, r.Y + 2, r.Width - 4, r.Height - 4);
                e.Graphics.DrawRectangle(colors[i] == Color ? Pens.Black : Pens.Gray, r.X + 1, r.Y + 1, r.Width - 3, r.Height - 3);
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            for (int i = 0; i < colors.Length; i++)
                if (CellBounds(i).Contains(e.Location))
                {
                    Color = colors[i];
                    Invalidate();
                    if (ColorSelected != null) ColorSelected(this, EventArgs.Empty);
                }
        }
    }
}
