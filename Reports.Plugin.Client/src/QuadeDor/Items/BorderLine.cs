using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Xml;

namespace QuadeDor.Items
{
    /// <summary>
    /// One line of a border: colour, style and width in points.
    /// </summary>
    public class BorderLine : SaveableItem
    {
        public Color Color { get; set; } = Color.Black;
        public LineStyle Style { get; set; } = LineStyle.Solid;
        public float Width { get; set; } = 1f;
        public object Owner { get; set; }

        public static BorderLine GetEmpty()
        {
            return new BorderLine { Width = 0 };
        }

        public bool IsEmpty()
        {
            return Width <= 0 || Color == Color.Transparent;
        }

        public void Reset()
        {
            Color = Color.Black;
            Style = LineStyle.Solid;
            Width = 0;
        }

        public BorderLine Clone()
        {
            return new BorderLine { Color = Color, Style = Style, Width = Width, Owner = Owner };
        }

        public override bool Equals(object obj)
        {
            var l = obj as BorderLine;
            return l != null && l.Color.ToArgb() == Color.ToArgb() && l.Style == Style && l.Width == Width;
        }

        public override int GetHashCode()
        {
            return Color.ToArgb() ^ (int)Style ^ Width.GetHashCode();
        }

        internal static DashStyle GetDashStyle(LineStyle style)
        {
            switch (style)
            {
                case LineStyle.Dash: return DashStyle.Dash;
                case LineStyle.Dot: return DashStyle.Dot;
                case LineStyle.DashDot: return DashStyle.DashDot;
                case LineStyle.DashDotDot: return DashStyle.DashDotDot;
                default: return DashStyle.Solid;
            }
        }

        /// <summary>
        /// A pen for the line on the given device: points are turned into the device's units.
        /// </summary>
        public Pen CreatePen(PaintArgs e)
        {
            float width = Width * e.Graphics.DpiX / 72f;
            if (e.Graphics.PageUnit == GraphicsUnit.Display && e.PaintMode == PaintMode.Print) width = Width * 100f / 72f;
            var pen = new Pen(Color, Math.Max(1f, width));
            pen.DashStyle = GetDashStyle(Style);
            return pen;
        }

        /// <summary>
        /// Draws the line from (x1, y1) to (x2, y2); the flags tell on which side of its item it lies, so a double line is doubled inwards.
        /// </summary>
        public void Draw(PaintArgs e, float x1, float y1, float x2, float y2, bool left, bool top, bool right, bool bottom)
        {
            if (IsEmpty()) return;
            using (Pen pen = CreatePen(e))
            {
                e.Graphics.DrawLine(pen, x1, y1, x2, y2);
                if (Style == LineStyle.Double)
                {
                    float d = pen.Width * 2;
                    float dx = left ? d : right ? -d : 0;
                    float dy = top ? d : bottom ? -d : 0;
                    e.Graphics.DrawLine(pen, x1 + dx, y1 + dy, x2 + dx, y2 + dy);
                }
            }
        }

        public override void WriteAttributes(XmlWriter writer)
        {
            writer.WriteAttributeString("Color", Color.ToArgb().ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("Style", ((int)Style).ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("Width", Width.ToString(CultureInfo.InvariantCulture));
        }

        public override void ReadAttributes(XmlReader reader)
        {
            string s = reader.GetAttribute("Color");
            if (s != null) Color = Color.FromArgb(int.Parse(s, CultureInfo.InvariantCulture));
            s = reader.GetAttribute("Style");
            if (s != null) Style = (LineStyle)int.Parse(s, CultureInfo.InvariantCulture);
            s = reader.GetAttribute("Width");
            if (s != null) Width = float.Parse(s, CultureInfo.InvariantCulture);
        }
    }
}
