using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Alneza.DiagramNet
{
  /// <summary>
  /// Straight line between the centres of two connectors.
  /// </summary>
  [Serializable]
  public class StraightLinkElement : BaseElement, IControllable
  {
    protected ConnectorElement connector1;
    protected ConnectorElement connector2;
    protected LineElement line1;
    protected internal bool needCalcLink = true;

    [NonSerialized]
    private ArrowLinkController controller;

    public StraightLinkElement(ConnectorElement conn1, ConnectorElement conn2)
    {
      connector1 = conn1;
      connector2 = conn2;
      line1 = new LineElement(PointF.Empty, PointF.Empty);
    }

    [Browsable(false)]
    public ConnectorElement Connector1
    {
      get { return connector1; }
    }

    [Browsable(false)]
    public ConnectorElement Connector2
    {
      get { return connector2; }
    }

    public LineCap StartCap
    {
      get { return line1.StartCap; }
      set { line1.StartCap = value; }
    }

    public LineCap EndCap
    {
      get { return line1.EndCap; }
      set { line1.EndCap = value; }
    }

    /// <summary>
    /// Recomputes the line when a connector has moved since the last time.
    /// </summary>
    public virtual void CalcLink()
    {
      if (!needCalcLink) return;
      line1.Point1 = GetCenter(connector1);
      line1.Point2 = GetCenter(connector2);
      line1.CalcLine();
      needCalcLink = false;
    }

    private static PointF GetCenter(ConnectorElement conn)
    {
      return new PointF(conn.Location.X + conn.Size.Width / 2, conn.Location.Y + conn.Size.Height / 2);
    }

    protected internal override void Draw(Graphics g)
    {
      IsInvalidated = false;
      CalcLink();
      line1.Draw(g);
    }

    IController IControllable.GetController()
    {
      if (controller == null)
        controller = new ArrowLinkController(line1);
      return controller;
    }
  }
}
