// Stands in for DevExpress.Utils.Drawing.ObjectInfoArgs: what a painter draws (graphics, bounds, state).
using System.Drawing;

namespace DevExpress.Utils.Drawing
{
    public class ObjectInfoArgs
    {
        public Graphics Graphics { get; set; }

        public Rectangle Bounds { get; set; }

        public ObjectState State { get; set; }
    }
}
