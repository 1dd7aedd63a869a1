// Stands in for DevExpress.Utils.Drawing.ObjectPainter: the base of painters that lay out and draw an ObjectInfoArgs.
namespace DevExpress.Utils.Drawing
{
    public abstract class ObjectPainter
    {
        public virtual System.Drawing.Rectangle CalcObjectBounds(ObjectInfoArgs e)
        {
            return e.Bounds;
        }

        public abstract void DrawObject(ObjectInfoArgs e);
    }
}
