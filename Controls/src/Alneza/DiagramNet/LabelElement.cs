using System;
using System.Drawing;
using System.Windows.Forms;

namespace Alneza.DiagramNet
{
  /// <summary>
  /// Text drawn inside an element.
  /// </summary>
  [Serializable]
  public class LabelElement
  {
    private string text = "";
    private Font font = Control.DefaultFont;
    private Color foreColor = Color.Black;
    private bool readOnly = false;
    private StringAlignment lineAlignment = StringAlignment.Center;

    public string Text
    {
      get { return text; }
      set { text = value == null ? "" : value; }
    }

    public Font Font
    {
      get { return font; }
      set { font = value; }
    }

    public Color ForeColor
    {
      get { return foreColor; }
      set { foreColor = value; }
    }

    /// <summary>
    /// A read-only label cannot be edited in the designer.
    /// </summary>
    public bool ReadOnly
    {
      get { return readOnly; }
      set { readOnly = value; }
    }

    /// <summary>
    /// Vertical placement of the text in its bounds.
    /// </summary>
    public StringAlignment LineAlignment
    {
      get { return lineAlignment; }
      set { lineAlignment = value; }
    }

    public Brush GetBrushForeColor(RectangleF r)
    {
      return new SolidBrush(foreColor);
    }

    internal void Draw(Graphics g, RectangleF r)
    {
      if (text.Length == 0 || r.Width <= 0 || r.Height <= 0)
        return;
      using (StringFormat format = new StringFormat())
      using (Brush brush = GetBrushForeColor(r))
      {
        format.Alignment = StringAlignment.Center;
        format.LineAlignment = lineAlignment;
        g.DrawString(text, font, brush, r, format);
      }
    }
  }
}
