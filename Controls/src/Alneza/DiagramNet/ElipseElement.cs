using System;
using System.Drawing;

namespace Alneza.DiagramNet
{
  /// <summary>
  /// Filled ellipse inside the element's rectangle.
  /// </summary>
  [Serializable]
  public class ElipseElement : RectangleElement
  {
    public ElipseElement()
      : this(0, 0, 100, 100)
    {
    }

    public ElipseElement(int x, int y, int width, int height)
      : base(x, y, width, height)
    {
    }

    protected internal override void Draw(Graphics g)
    {
      IsInvalidated = false;
      RectangleF rec = GetUnsignedRectangle();
      using (Brush brush = GetBrushFill(rec))
      {
        g.FillEllipse(brush, rec);
      }
      using (Pen pen = new Pen(borderColor, borderWidth))
      {
        g.DrawEllipse(pen, rec);
      }
    }
  }
}
