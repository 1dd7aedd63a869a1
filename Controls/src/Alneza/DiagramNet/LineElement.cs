using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Alneza.DiagramNet
{
  /// <summary>
  /// Straight line from Point1 to Point2; its location and size are the bounds of the two points.
  /// </summary>
  [Serializable]
  public class LineElement : BaseElement
  {
    private PointF point1;
    private PointF point2;
    private LineCap startCap = LineCap.Flat;
    private LineCap endCap = LineCap.Flat;

    [NonSerialized]
    private CustomLineCap adjustableCap;

    public LineElement(PointF point1, PointF point2)
    {
      this.point1 = point1;
      this.point2 = point2;
      CalcLine();
    }

    public PointF Point1
    {
      get { return point1; }
      set
      {
        point1 = value;
        IsInvalidated = true;
      }
    }

    public PointF Point2
    {
      get { return point2; }
      set
      {
        point2 = value;
        IsInvalidated = true;
      }
    }

    public LineCap StartCap
    {
      get { return startCap; }
      set
      {
        startCap = value;
        IsInvalidated = true;
      }
    }

    public LineCap EndCap
    {
      get { return endCap; }
      set
      {
        endCap = value;
        IsInvalidated = true;
      }
    }

    /// <summary>
    /// Drawn at Point2 in place of EndCap when set.
    /// </summary>
    public CustomLineCap AdjustableCap
    {
      get { return adjustableCap; }
      set
      {
        adjustableCap = value;
        IsInvalidated = true;
      }
    }

    public void CalcLine()
    {
      location = new PointF(Math.Min(point1.X, point2.X), Math.Min(point1.Y, point2.Y));
      size = new SizeF(Math.Abs(point2.X - point1.X), Math.Abs(point2.Y - point1.Y));
    }

    protected internal override void Draw(Graphics g)
    {
      IsInvalidated = false;
      using (Pen pen = new Pen(borderColor, borderWidth))
      {
        pen.StartCap = startCap;
        pen.EndCap = endCap;
        if (adjustableCap != null)
          pen.CustomEndCap = adjustableCap;
        g.DrawLine(pen, point1, point2);
      }
    }
  }
}
