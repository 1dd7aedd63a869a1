/*
 * Holds the hit testing, selection drawing and dragging that diagram elements return through
 * IControllable. ArrowLinkController tests points against the line drawn with a widened pen and
 * marks both ends. LinkController tests against the element's rectangle and drags it by a stored
 * grab offset, keeping coordinates non-negative and notifying a DesignerDocument on each location
 * change. ConnectorCenterController keeps RectangleController's tests but draws nothing when
 * selected. A drag needs Start, then Move calls, then End.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Drawing.Design;


namespace Alneza.DiagramNet
{
  /// <summary>
  /// <b>ArrowLinkController</b> es un objeto responsable de la lógica de
  /// determinación del estado de ocupar ciertas áreas por parte de
  /// <b>ArrowLinkelement</b>. Su misión es la de determinar la forma de los
  /// elementos.
  /// </summary>
  public class ArrowLinkController : IController
  {
    public ArrowLinkController(LineElement element)
    {
      el = element;
    }

    public virtual bool HitTest(PointF p)
    {
      GraphicsPath path = new GraphicsPath();
      Matrix matrix = new Matrix();

      // The pen is 4 units wider than the border and carries the same caps, so clicks slightly off
      // the line or on its arrowhead still count as hits.
      Pen p1 = new Pen(el.BorderColor, el.BorderWidth + 4);
      p1.StartCap = el.StartCap;
      p1.EndCap = el.EndCap;

      path.AddLine(el.Point1, el.Point2);
      path.Transform(matrix);

      bool hit = path.IsOutlineVisible(p, p1);
      p1.Dispose(); matrix.Dispose(); path.Dispose();
      return hit;
    }

    public virtual bool HitTest(RectangleF r)
    {
      GraphicsPath path = new GraphicsPath();
      Matrix matrix = new Matrix();

      path.AddRectangle(new RectangleF(el.Location.X, el.Location.Y,
         el.Size.Width, el.Size.Height));
      path.Transform(matrix);

      // The result is true only when the element's rectangle, rounded to whole units, lies
      // entirely inside r, so a rubber band that only partly covers an element does not pick it.
      Rectangle rc = Rectangle.Round(path.GetBounds());
      matrix.Dispose(); path.Dispose();
      return (r.Contains(rc));
    }

    public virtual void DrawSelection(Graphics g, int selIndex)
    {
      int wide = 2;
      int corner = 3;
      SolidBrush brushSel = new SolidBrush(Color.FromArgb(255, Color.Gray));
      Pen penSel = new Pen(brushSel, corner);
      // Each endpoint gets a 4 by 4 gray square centered on it, drawn with a 3-unit pen.
      RectangleF rec = BaseElement.GetUnsignedRectangle(new RectangleF(
        el.Point1.X - wide, el.Point1.Y - wide, wide * 2, wide * 2));
      g.DrawRectangle(penSel, rec.X, rec.Y, rec.Width, rec.Height);

      rec = BaseElement.GetUnsignedRectangle(new RectangleF(el.Point2.X - wide,
        el.Point2.Y - wide, wide * 2, wide * 2));
      g.DrawRectangle(penSel, rec.X, rec.Y, rec.Width, rec.Height);

      penSel.Dispose(); brushSel.Dispose();
    }

    public BaseElement OwnerElement { get { return el; } }

    protected LineElement el;
  }

  internal class ConnectorCenterController : RectangleController
  {
    public ConnectorCenterController(ConnectorElement element) :
      base(element)
    {
    }
    /// <summary>
    /// Draws nothing, so a selected center connector shows no mark.
    /// </summary>
    public override void DrawSelection(Graphics g, int selIndex)
    {
    }

  }

  public class LinkController : IController, IMoveController
  {
    protected BaseElement el;    
    protected bool isDragging = false;
    protected PointF dragOffset = new PointF(0, 0);
    
    public LinkController(BaseElement element)
    {
      el = element;
    }

    public virtual bool HitTest(PointF p)
    {
      GraphicsPath path = new GraphicsPath();
      Matrix matrix = new Matrix();

      PointF l = el.Location;
      SizeF s = el.Size;
      path.AddRectangle(new RectangleF(l.X, l.Y, s.Width, s.Height));
      path.Transform(matrix);

      bool hit = path.IsVisible(p);
      matrix.Dispose(); path.Dispose();
      return hit;
    }

    public virtual bool HitTest(RectangleF r)
    {
      GraphicsPath path = new GraphicsPath();
      Matrix matrix = new Matrix();

      PointF l = el.Location;
      SizeF s = el.Size;
      path.AddRectangle(new RectangleF(l.X, l.Y,
         s.Width, s.Height));
      path.Transform(matrix);

      Rectangle rc = Rectangle.Round(path.GetBounds());
      matrix.Dispose(); path.Dispose();
      return (r.Contains(rc));
    }

    public virtual void DrawSelection(Graphics g, int selIndex)
    {
      int wide = 3;
      PointF l = el.Location;
      SizeF s = el.Size;
      // The selection frame sits 3 units outside the element on every side and is drawn with a
      // checkered light-gray pen.
      RectangleF rec = BaseElement.GetUnsignedRectangle(new RectangleF(l.X - wide,
        l.Y - wide, s.Width + wide * 2, s.Height + wide * 2));
      HatchBrush brushSel = new HatchBrush(HatchStyle.SmallCheckerBoard, Color.LightGray, Color.Transparent);
      Pen penSel = new Pen(brushSel, wide);
      g.DrawRectangle(penSel, rec.X, rec.Y, rec.Width, rec.Height);
      
      penSel.Dispose(); brushSel.Dispose();
    }
    /// <summary>
    /// Indicates the process of the moving.
    /// </summary>
    public bool IsMoving
    {
      get { return isDragging; }
    }

    /// <summary>
    /// Indicates whether the element can move or not.
    /// </summary>
    public virtual bool CanMove
    {
      get 
      {
        // An element outside any document can always be dragged; inside a document, dragging
        // follows its EditMode.
        if (el.Document == null) return true;
        else
          return el.Document.EditMode; 
      }
    }

    #region IMoveController Members

    public virtual void Start(PointF posStart)
    {
      PointF l = el.Location;
      // Stores the distance from the pointer to the element's location so the grab point stays
      // under the cursor: location (100,50) grabbed at (120,60) gives offset (-20,-10).
      dragOffset.X = l.X - posStart.X;
      dragOffset.Y = l.Y - posStart.Y;
      isDragging = true;
    }

    public virtual void Move(PointF posCurrent)
    {
      if (isDragging)
      {
        PointF pos = posCurrent;
        pos = new PointF(pos.X + dragOffset.X, pos.Y + dragOffset.Y);

        // Coordinates are kept non-negative: with offset (-20,-10), a pointer at (10,5) gives
        // (-10,-5), so the element lands at (0,0).
        if (pos.X < 0)
          pos.X = 0;
        if (pos.Y < 0)
          pos.Y = 0;

        // The document is told before the new location is set, and only when the position really
        // changes; this raises its LocationChanged event.
        if (el.Location != pos && el.Document is DesignerDocument)
          (el.Document as DesignerDocument).ChangeObjectLocation();
        el.Location = pos;
      }
    }

    public virtual void End()
    {
      isDragging = false;
    }

    #endregion

    public BaseElement OwnerElement { get { return el; } }
  }
}
