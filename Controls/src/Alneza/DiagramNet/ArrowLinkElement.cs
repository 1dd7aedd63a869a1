/*
 * Draws a directed arrow between two connectors and clips each end to the border of the node that
 * owns that connector, not to its center. CalcLink takes the center of each connector and asks
 * CalcArrowPoint where the line toward the other center leaves the connector's parent rectangle.
 * The two points go into line1, and then CalcLine runs. Hit testing and selection drawing go to an
 * ArrowLinkController over line1, created on first request.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Calculation.Database;

namespace Alneza.DiagramNet
{
  /// <summary>
  /// <b>ArrowLinkElement</b> is an element that represent a simple arrow link
  /// between two connectors.
  /// </summary>
  [Serializable]
  public class ArrowLinkElement : StraightLinkElement, IControllable
  {
    #region Private attributes

    private BaseLink link;

    [NonSerialized]
    private ArrowLinkController controller;

    #endregion
    public ArrowLinkElement(ConnectorElement conn1, ConnectorElement conn2) :
      base(conn1, conn2)
    {
      // Only the connector2 end gets an arrowhead, sized 5 by 5 by the adjustable cap.
      EndCap = LineCap.ArrowAnchor;
      StartCap = LineCap.NoAnchor;
      line1.AdjustableCap = new AdjustableArrowCap(5, 5);
    }

    #region Public attributes

    public BaseLink Link
    {
      get { return this.link; }
      set { this.link = value; }
    }

    #endregion

    #region Methods
    public override void CalcLink()
    {
      // Does nothing unless needCalcLink is set and clears it at the end, so later calls do
      // nothing until the flag is raised again.
      if (!needCalcLink) return;

      if (line1 != null)
      {
        PointF p1 = connector1.Location;
        PointF p2 = connector2.Location;
        SizeF s1 = connector1.Size;
        SizeF s2 = connector2.Size;

        PointF pCenter1 = new PointF(p1.X + s1.Width / 2, p1.Y + s1.Height / 2);
        PointF pCenter2 = new PointF(p2.X + s2.Width / 2, p2.Y + s2.Height / 2);


        line1.Point1 = CalcArrowPoint(pCenter2, pCenter1, connector1.ParentElement.Size.Width, connector1.ParentElement.Size.Height);
        line1.Point2 = CalcArrowPoint(pCenter1, pCenter2, connector2.ParentElement.Size.Width, connector2.ParentElement.Size.Height);

        line1.CalcLine();
      }
      needCalcLink = false;
    }

    /// <summary>
    /// Returns the point where the ray from pTo toward pFrom leaves a nodeToL by nodeToH rectangle
    /// centered on pTo, with offsets rounded to whole units. The slope m is compared with the
    /// diagonal slope m0 to pick the side. For a 100 by 40 node at (0,0) and pFrom (200,50), m is
    /// 0.25, which is below m0 of 0.4, so the right side is hit at (50, Math.Round(12.5) = 12).
    /// </summary>
    private PointF CalcArrowPoint(PointF pFrom, PointF pTo, float nodeToL, float nodeToH)
    {
      float x0 = pTo.X;
      float y0 = pTo.Y;

      float dx = pFrom.X - x0;
      float dy = pFrom.Y - y0;

      int sgndx = dx<0 ? -1 : 1;
      int sgndy = dy<0 ? -1 : 1;

      float yy0 = nodeToH / 2;
      float xx0 = nodeToL / 2;
      float m0 = nodeToH/nodeToL;
      
      // A vertical ray meets the middle of the top or bottom edge; identical centers count as
      // downward because a zero dy takes sign 1.
      if (dx == 0)
        return new PointF((0) + x0, (int)Math.Round(yy0) * sgndy + y0);

      float m = Math.Abs(dy/dx);
      if (m == m0)
        return new PointF((int)Math.Round(xx0)*sgndx + x0, (int)Math.Round(yy0)*sgndy + y0);
      if (m > m0)
        return new PointF((int)Math.Round(yy0/m)* sgndx + x0, (int)Math.Round(yy0)*sgndy + y0);
      if (m < m0)
        return new PointF((int)Math.Round(xx0) * sgndx + x0, (int)Math.Round(xx0 * m) * sgndy + y0);

      return new PointF((0) + x0, 0 + y0);
    }

    #endregion
    #region IControllable Members

    IController IControllable.GetController()
    {
      if (controller == null)
        controller = new ArrowLinkController(line1);
      return controller;
    }

    #endregion
  }
}
