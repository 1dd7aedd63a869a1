// Stands in for DevExpress.Utils.Drawing.GraphicsInfo: the Graphics (and its cache) a view info measures with.
using System.Drawing;

namespace DevExpress.Utils.Drawing
{
    public class GraphicsInfo
    {
        public GraphicsInfo(Graphics graphics)
        {
            Graphics = graphics;
            Cache = new GraphicsCache(graphics);
        }

        public Graphics Graphics { get; }

        public GraphicsCache Cache { get; }
    }
}
