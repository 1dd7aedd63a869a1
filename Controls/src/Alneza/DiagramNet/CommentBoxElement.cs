using System;
using System.Drawing;

namespace Alneza.DiagramNet
{
  /// <summary>
  /// Note with a folded top right corner.
  /// </summary>
  [Serializable]
  public class CommentBoxElement : RectangleElement
  {
    private const float Fold = 10;

    public CommentBoxElement()
      : this(0, 0, 100, 60)
    {
    }

    public CommentBoxElement(int x, int y, int width, int height)
      : base(x, y, width, height)
    {
    }

    public override void Init()
    {
      base.Init();
      FillColor1 = Color.LightYellow;
    }

    protected internal override void Draw(Graphics g)
    {
      IsInvalidated = false;
      RectangleF rec = GetUnsignedRectangle();
      float fold = Math.Min(Fold, Math.Min(rec.Width, rec.Height));
      PointF[] outline = new PointF[]
      {
        new PointF(rec.Left, rec.Top),
        new PointF(rec.Right - fold, rec.Top),
        new PointF(rec.Right, rec.Top + fold),
        new PointF(rec.Right, rec.Bottom),
        new PointF(rec.Left, rec.Bottom)
      };
      using (Brush brush = GetBrushFill(rec))
      {
        g.FillPolygon(brush, outline);
      }
      using (Pen pen = new Pen(borderColor, borderWidth))
      {
        g.DrawPolygon(pen, outline);
        g.DrawLines(pen, new PointF[]
        {
          new PointF(rec.Right - fold, rec.Top),
          new PointF(rec.Right - fold, rec.Top + fold),
          new PointF(rec.Right, rec.Top + fold)
        });
      }
    }
  }
}
