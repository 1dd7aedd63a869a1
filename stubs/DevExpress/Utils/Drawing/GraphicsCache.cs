// Stands in for DevExpress.Utils.Drawing.GraphicsCache: the Graphics a control paints on.
using System.Drawing;

namespace DevExpress.Utils.Drawing
{
    public class GraphicsCache
    {
        public GraphicsCache(System.Windows.Forms.PaintEventArgs e) : this(e.Graphics)
        {
        }

        public GraphicsCache(Graphics graphics)
        {
            Graphics = graphics;
        }

        public Graphics Graphics { get; }

        public void FillRectangle(Brush brush, Rectangle rect)
        {
            Graphics.FillRectangle(brush, rect);
        }

        public Brush GetSolidBrush(Color color)
        {
            return new SolidBrush(color);
        }

        public void Dispose()
        {
        }
    }
}
