using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Xml;

namespace QuadeDor.Items
{
    /// <summary>
    /// The fill of a rectangle; each kind makes its own brush.
    /// </summary>
    public abstract class FillBase : SaveableItem
    {
        public abstract Brush CreateBrush(RectangleF rect);

        public FillBase Clone()
        {
            return (FillBase)MemberwiseClone();
        }

        protected static string ToStr(Color c)
        {
            return c.ToArgb().ToString(CultureInfo.InvariantCulture);
        }

        protected static Color ReadColor(XmlReader reader, string name, Color def)
        {
            string s = reader.GetAttribute(name);
            return s == null ? def : Color.FromArgb(int.Parse(s, CultureInfo.InvariantCulture));
        }
    }

    public class SolidFill : FillBase
    {
        public Color Color { get; set; } = Color.Transparent;

        public SolidFill() { }

        public SolidFill(Color color)
        {
            Color = color;
        }

        public override Brush CreateBrush(RectangleF rect)
        {
            return new SolidBrush(Color);
        }

        public override bool Equals(object obj)
        {
            var f = obj as SolidFill;
            return f != null && f.Color.ToArgb() == Color.ToArgb();
        }

        public override int GetHashCode()
        {
            return Color.ToArgb();
        }

        public override void WriteAttributes(XmlWriter writer)
        {
            writer.WriteAttributeString("Color", ToStr(Color));
        }

        public override void ReadAttributes(XmlReader reader)
        {
            Color = ReadColor(reader, "Color", Color);
        }
    }

    public class HatchFill : FillBase
    {
        public Color ForeColor { get; set; } = Color.Black;
        public Color BackColor { get; set; } = Color.White;
        public HatchStyle Style { get; set; } = HatchStyle.BackwardDiagonal;

        public override Brush CreateBrush(RectangleF rect)
        {
            return new HatchBrush(Style, ForeColor, BackColor);
        }

        public override bool Equals(object obj)
        {
            var f = obj as HatchFill;
            return f != null && f.ForeColor.ToArgb() == ForeColor.ToArgb() && f.BackColor.ToArgb() == BackColor.ToArgb() && f.Style == Style;
        }

        public override int GetHashCode()
        {
            return ForeColor.ToArgb() ^ (int)Style;
        }

        public override void WriteAttributes(XmlWriter writer)
        {
            writer.WriteAttributeString("ForeColor", ToStr(ForeColor));
            writer.WriteAttributeString("BackColor", ToStr(BackColor));
            writer.WriteAttributeString("Style", ((int)Style).ToString(CultureInfo.InvariantCulture));
        }

        public override void ReadAttributes(XmlReader reader)
        {
            ForeColor = ReadColor(reader, "ForeColor", ForeColor);
            BackColor = ReadColor(reader, "BackColor", BackColor);
            string s = reader.GetAttribute("Style");
            if (s != null) Style = (HatchStyle)int.Parse(s, CultureInfo.InvariantCulture);
        }
    }

    public class LinearGradientFill : FillBase
    {
        public Color StartColor { get; set; } = Color.White;
        public Color EndColor { get; set; } = Color.Black;
        public float Angle { get; set; }

        public override Brush CreateBrush(RectangleF rect)
        {
            if (rect.Width <= 0 || rect.Height <= 0) return new SolidBrush(StartColor);
            return new LinearGradientBrush(rect, StartColor, EndColor, Angle);
        }

        public override bool Equals(object obj)
        {
            var f = obj as LinearGradientFill;
            return f != null && f.StartColor.ToArgb() == StartColor.ToArgb() && f.EndColor.ToArgb() == EndColor.ToArgb() && f.Angle == Angle;
        }

        public override int GetHashCode()
        {
            return StartColor.ToArgb() ^ EndColor.ToArgb();
        }

        public override void WriteAttributes(XmlWriter writer)
        {
            writer.WriteAttributeString("StartColor", ToStr(StartColor));
            writer.WriteAttributeString("EndColor", ToStr(EndColor));
            writer.WriteAttributeString("Angle", Angle.ToString(CultureInfo.InvariantCulture));
        }

        public override void ReadAttributes(XmlReader reader)
        {
            StartColor = ReadColor(reader, "StartColor", StartColor);
            EndColor = ReadColor(reader, "EndColor", EndColor);
            string s = reader.GetAttribute("Angle");
            if (s != null) Angle = float.Parse(s, CultureInfo.InvariantCulture);
        }
    }
}
