using System;
using System.Drawing;

namespace Alneza.DiagramNet
{
  /// <summary>
  /// Rectangle node with a connector in the middle of each side: top, right, bottom, left.
  /// </summary>
  [Serializable]
  public class RectangleNode : NodeElement
  {
    private const int ConnectorSize = 6;

    public RectangleNode()
      : this(0, 0, 100, 100)
    {
    }

    public RectangleNode(int x, int y, int width, int height)
      : base(x, y, width, height)
    {
    }

    protected override void InitConnectors()
    {
      connects = new ConnectorElement[4];
      for (int i = 0; i < connects.Length; i++)
        connects[i] = new ConnectorElement(this);
      UpdateConnectorsPosition();
    }

    protected override void UpdateConnectorsPosition()
    {
      RectangleF rec = GetUnsignedRectangle();
      float midX = rec.X + rec.Width / 2;
      float midY = rec.Y + rec.Height / 2;
      PointF[] points = new PointF[]
      {
        new PointF(midX, rec.Top),
        new PointF(rec.Right, midY),
        new PointF(midX, rec.Bottom),
        new PointF(rec.Left, midY)
      };
      for (int i = 0; i < connects.Length; i++)
      {
        connects[i].Location = new PointF(points[i].X - ConnectorSize / 2, points[i].Y - ConnectorSize / 2);
        connects[i].Size = new SizeF(ConnectorSize, ConnectorSize);
      }
    }
  }
}
