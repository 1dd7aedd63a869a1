using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;

namespace Alneza.DiagramNet
{
  /// <summary>
  /// Filled rectangle with a border and a label.
  /// </summary>
  [Serializable]
  public class RectangleElement : BaseElement, IControllable
  {
    protected Color fillColor1 = Color.White;
    protected Color fillColor2 = Color.Empty;
    private LabelElement label = new LabelElement();

    [NonSerialized]
    private RectangleController controller;

    public RectangleElement()
      : this(0, 0, 100, 100)
    {
    }

    public RectangleElement(int x, int y, int width, int height)
    {
      location = new PointF(x, y);
      size = new SizeF(width, height);
    }

    public virtual Color FillColor1
    {
      get { return fillColor1; }
      set
      {
        fillColor1 = value;
        IsInvalidated = true;
      }
    }

    /// <summary>
    /// Color.Empty fills with FillColor1 only; otherwise the fill runs from FillColor1 to this
    /// color.
    /// </summary>
    public virtual Color FillColor2
    {
      get { return fillColor2; }
      set
      {
        fillColor2 = value;
        IsInvalidated = true;
      }
    }

    [Browsable(false)]
    public LabelElement Label
    {
      get { return label; }
    }

    protected Brush GetBrushFill(RectangleF rec)
    {
      Color c1 = fillColor1;
      Color c2 = fillColor2;
      if (opacity != 100)
      {
        c1 = Color.FromArgb((int)(c1.A * ((float)opacity / 100)), c1);
        if (c2 != Color.Empty)
          c2 = Color.FromArgb((int)(c2.A * ((float)opacity / 100)), c2);
      }
      if (c2 == Color.Empty)
        return new SolidBrush(c1);
      RectangleF fillRec = new RectangleF(rec.X, rec.Y, rec.Width + 1, rec.Height + 1);
      return new LinearGradientBrush(fillRec, c1, c2, LinearGradientMode.Horizontal);
    }

    protected internal override void Draw(Graphics g)
    {
      IsInvalidated = false;
      RectangleF rec = GetUnsignedRectangle();
      using (Brush brush = GetBrushFill(rec))
      {
        g.FillRectangle(brush, rec);
      }
      DrawBorder(g, rec);
    }

    protected void DrawBorder(Graphics g, RectangleF rec)
    {
      using (Pen pen = new Pen(borderColor, borderWidth))
      {
        g.DrawRectangle(pen, rec.X, rec.Y, rec.Width, rec.Height);
      }
    }

    /// <summary>
    /// Area of the label: the element less a margin of 2.
    /// </summary>
    protected virtual RectangleF GetLabelBounds()
    {
      RectangleF rec = GetUnsignedRectangle();
      rec.Inflate(-2, -2);
      return rec;
    }

    internal override void Paint(Graphics g)
    {
      base.Paint(g);
      Label.Draw(g, GetLabelBounds());
    }

    internal RectangleF LabelBounds
    {
      get { return GetLabelBounds(); }
    }

    public override void WriteAttributes(XmlWriter writer)
    {
      base.WriteAttributes(writer);
      writer.WriteAttributeString("fill1", ColorToString(fillColor1));
      writer.WriteAttributeString("fill2", ColorToString(fillColor2));
      writer.WriteAttributeString("text", Label.Text);
    }

    public override void ReadAttributes(XmlReader reader)
    {
      base.ReadAttributes(reader);
      string s = reader.GetAttribute("fill1");
      if (s != null)
        fillColor1 = StringToColor(s);
      s = reader.GetAttribute("fill2");
      if (s != null)
        fillColor2 = StringToColor(s);
      s = reader.GetAttribute("text");
      if (s != null)
        Label.Text = s;
    }

    IController IControllable.GetController()
    {
      if (controller == null)
        controller = new RectangleController(this);
      return controller;
    }
  }
}
