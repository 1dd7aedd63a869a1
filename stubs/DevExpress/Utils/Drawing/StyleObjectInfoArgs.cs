// Stands in for DevExpress.Utils.Drawing.StyleObjectInfoArgs: what a painter draws: graphics, bounds, appearance and state.
using System.Drawing;

namespace DevExpress.Utils.Drawing
{
    public class StyleObjectInfoArgs : ObjectInfoArgs
    {
        public StyleObjectInfoArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance, ObjectState state)
        {
            Graphics = cache.Graphics;
            Bounds = bounds;
            State = state;
            Appearance = appearance;
        }

        public AppearanceObject Appearance { get; private set; }
    }
}
