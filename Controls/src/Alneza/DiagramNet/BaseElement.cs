using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Xml;

namespace Alneza.DiagramNet
{
  /// <summary>
  /// Base of every diagram element: position, size, border, values set at run time and named
  /// attributes saved with the diagram.
  /// </summary>
  [Serializable]
  public abstract class BaseElement
  {
    private const string AttributePrefix = "a.";

    protected PointF location;
    protected SizeF size;
    protected Color borderColor = Color.Black;
    protected int borderWidth = 1;
    protected int opacity = 100;
    protected bool visible = true;
    private int selectPriority = 0;
    private bool isInvalidated = true;

    [NonSerialized]
    private Document document;

    private Dictionary<string, string> attributes = new Dictionary<string, string>();

    [NonSerialized]
    private Dictionary<string, object> values = new Dictionary<string, object>();

    protected BaseElement()
    {
      Init();
    }

    /// <summary>
    /// Sets the element's own defaults; called once from the constructor.
    /// </summary>
    public virtual void Init()
    {
    }

    [Browsable(false)]
    public Document Document
    {
      get { return document; }
      internal set { document = value; }
    }

    public virtual PointF Location
    {
      get { return location; }
      set
      {
        location = value;
        IsInvalidated = true;
      }
    }

    public virtual SizeF Size
    {
      get { return size; }
      set
      {
        size = value;
        IsInvalidated = true;
      }
    }

    [Browsable(false)]
    public float X
    {
      get { return location.X; }
    }

    [Browsable(false)]
    public float Y
    {
      get { return location.Y; }
    }

    public virtual Color BorderColor
    {
      get { return borderColor; }
      set
      {
        borderColor = value;
        IsInvalidated = true;
      }
    }

    public virtual int BorderWidth
    {
      get { return borderWidth; }
      set
      {
        borderWidth = value;
        IsInvalidated = true;
      }
    }

    [Browsable(false)]
    public virtual bool Visible
    {
      get { return visible; }
      set
      {
        visible = value;
        IsInvalidated = true;
      }
    }

    /// <summary>
    /// Where several elements lie under the cursor, the one with the lowest priority is picked;
    /// elements with a higher priority are drawn behind the others.
    /// </summary>
    [Browsable(false)]
    public virtual int SelectPriority
    {
      get { return selectPriority; }
      set { selectPriority = value; }
    }

    /// <summary>
    /// Set when a property that changes the look is set, cleared when the element is drawn.
    /// </summary>
    [Browsable(false)]
    public bool IsInvalidated
    {
      get { return isInvalidated; }
      set { isInvalidated = value; }
    }

    /// <summary>
    /// Name of the element in a saved diagram.
    /// </summary>
    [Browsable(false)]
    public virtual string ElementTypeName
    {
      get { return GetType().Name; }
    }

    public virtual string GetToolbarCaption()
    {
      return ElementTypeName;
    }

    /// <summary>
    /// Draws this element into a 40 by 40 picture; the element's own location and size are
    /// changed for it.
    /// </summary>
    public virtual Image GetToolbarImage()
    {
      Bitmap bmp = new Bitmap(40, 40);
      Location = new PointF(1, 1);
      Size = new SizeF(38, 38);
      using (Graphics g = Graphics.FromImage(bmp))
      {
        Draw(g);
      }
      return bmp;
    }

    /// <summary>
    /// Named value kept while the program runs; it is not saved.
    /// </summary>
    public object GetValue(string name)
    {
      object val;
      if (values != null && values.TryGetValue(name, out val))
        return val;
      return null;
    }

    public void SetValue(string name, object value)
    {
      if (values == null)
        values = new Dictionary<string, object>();
      values[name] = value;
      IsInvalidated = true;
    }

    /// <summary>
    /// Named text saved with the diagram.
    /// </summary>
    public string GetAttribute(string name)
    {
      string val;
      if (attributes.TryGetValue(name, out val))
        return val;
      return null;
    }

    public void SetAttribute(string name, string value)
    {
      if (value == null)
        attributes.Remove(name);
      else
        attributes[name] = value;
    }

    /// <summary>
    /// Called for every element before the data of the diagram is updated.
    /// </summary>
    public virtual void BeforeUpdateData()
    {
    }

    public virtual void UpdateData()
    {
    }

    /// <summary>
    /// Called for every element after the data of all elements has been updated.
    /// </summary>
    public virtual void AfterUpdateData()
    {
    }

    public RectangleF GetUnsignedRectangle()
    {
      return GetUnsignedRectangle(new RectangleF(location, size));
    }

    /// <summary>
    /// Turns a rectangle with a negative width or height into the same area with a positive one.
    /// </summary>
    public static RectangleF GetUnsignedRectangle(RectangleF rec)
    {
      RectangleF res = rec;
      if (rec.Width < 0)
      {
        res.X = rec.X + rec.Width;
        res.Width = -rec.Width;
      }
      if (rec.Height < 0)
      {
        res.Y = rec.Y + rec.Height;
        res.Height = -rec.Height;
      }
      return res;
    }

    protected internal virtual void Draw(Graphics g)
    {
      IsInvalidated = false;
    }

    /// <summary>
    /// Draws the element and what is drawn over it, such as its label.
    /// </summary>
    internal virtual void Paint(Graphics g)
    {
      Draw(g);
    }

    public virtual void WriteAttributes(XmlWriter writer)
    {
      writer.WriteAttributeString("x", location.X.ToString(CultureInfo.InvariantCulture));
      writer.WriteAttributeString("y", location.Y.ToString(CultureInfo.InvariantCulture));
      writer.WriteAttributeString("w", size.Width.ToString(CultureInfo.InvariantCulture));
      writer.WriteAttributeString("h", size.Height.ToString(CultureInfo.InvariantCulture));
      writer.WriteAttributeString("borderColor", ColorToString(borderColor));
      writer.WriteAttributeString("borderWidth", borderWidth.ToString(CultureInfo.InvariantCulture));
      writer.WriteAttributeString("opacity", opacity.ToString(CultureInfo.InvariantCulture));
      foreach (KeyValuePair<string, string> pair in attributes)
        writer.WriteAttributeString(AttributePrefix + pair.Key, pair.Value);
    }

    public virtual void ReadAttributes(XmlReader reader)
    {
      string s = reader.GetAttribute("x");
      float x = s != null ? float.Parse(s, CultureInfo.InvariantCulture) : location.X;
      s = reader.GetAttribute("y");
      float y = s != null ? float.Parse(s, CultureInfo.InvariantCulture) : location.Y;
      Location = new PointF(x, y);
      s = reader.GetAttribute("w");
      float w = s != null ? float.Parse(s, CultureInfo.InvariantCulture) : size.Width;
      s = reader.GetAttribute("h");
      float h = s != null ? float.Parse(s, CultureInfo.InvariantCulture) : size.Height;
      Size = new SizeF(w, h);
      s = reader.GetAttribute("borderColor");
      if (s != null)
        borderColor = StringToColor(s);
      s = reader.GetAttribute("borderWidth");
      if (s != null)
        borderWidth = int.Parse(s, CultureInfo.InvariantCulture);
      s = reader.GetAttribute("opacity");
      if (s != null)
        opacity = int.Parse(s, CultureInfo.InvariantCulture);

      attributes.Clear();
      if (reader.MoveToFirstAttribute())
      {
        do
        {
          if (reader.Name.StartsWith(AttributePrefix))
            attributes[reader.Name.Substring(AttributePrefix.Length)] = reader.Value;
        }
        while (reader.MoveToNextAttribute());
        reader.MoveToElement();
      }
    }

    /// <summary>
    /// Color.Empty is written as an empty text so it reads back as Empty, not as transparent
    /// black.
    /// </summary>
    protected static string ColorToString(Color c)
    {
      if (c.IsEmpty)
        return "";
      return c.ToArgb().ToString(CultureInfo.InvariantCulture);
    }

    protected static Color StringToColor(string s)
    {
      if (s == "")
        return Color.Empty;
      return Color.FromArgb(int.Parse(s, CultureInfo.InvariantCulture));
    }
  }
}
