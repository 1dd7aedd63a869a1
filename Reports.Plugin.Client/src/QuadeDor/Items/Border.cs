using System;
using System.Drawing;
using System.Globalization;
using System.Xml;

namespace QuadeDor.Items
{
    /// <summary>
    /// The border of a rectangle: which of its four lines are shown, and each line's look.
    /// </summary>
    public class Border : SaveableItem
    {
        public BorderLines Lines { get; set; } = BorderLines.None;
        public BorderLine LeftLine { get; set; } = new BorderLine();
        public BorderLine TopLine { get; set; } = new BorderLine();
        public BorderLine RightLine { get; set; } = new BorderLine();
        public BorderLine BottomLine { get; set; } = new BorderLine();
        public object Owner { get; set; }

        public bool Left { get { return (Lines & BorderLines.Left) != 0; } }
        public bool Top { get { return (Lines & BorderLines.Top) != 0; } }
        public bool Right { get { return (Lines & BorderLines.Right) != 0; } }
        public bool Bottom { get { return (Lines & BorderLines.Bottom) != 0; } }

        /// <summary>
        /// Sets the width of all four lines.
        /// </summary>
        public float Width
        {
            get { return TopLine.Width; }
            set { LeftLine.Width = TopLine.Width = RightLine.Width = BottomLine.Width = value; }
        }

        public static Border GetEmpty()
        {
            return new Border();
        }

        public bool IsEmpty()
        {
            return Lines == BorderLines.None;
        }

        public Border Clone()
        {
            return new Border { Lines = Lines, LeftLine = LeftLine.Clone(), TopLine = TopLine.Clone(), RightLine = RightLine.Clone(), BottomLine = BottomLine.Clone() };
        }

        public override bool Equals(object obj)
        {
            var b = obj as Border;
            return b != null && b.Lines == Lines && b.LeftLine.Equals(LeftLine) && b.TopLine.Equals(TopLine)
                && b.RightLine.Equals(RightLine) && b.BottomLine.Equals(BottomLine);
        }

        public override int GetHashCode()
        {
            return (int)Lines;
        }

        public void Draw(PaintArgs e, RectangleF r)
        {
            if (Left) LeftLine.Draw(e, r.Left, r.Top, r.Left, r.Bottom, true, false, false, false);
            if (Top) TopLine.Draw(e, r.Left, r.Top, r.Right, r.Top, false, true, false, false);
            if (Right) RightLine.Draw(e, r.Right, r.Top, r.Right, r.Bottom, false, false, true, false);
            if (Bottom) BottomLine.Draw(e, r.Left, r.Bottom, r.Right, r.Bottom, false, false, false, true);
        }

        public override void WriteAttributes(XmlWriter writer)
        {
            writer.WriteAttributeString("Lines", ((int)Lines).ToString(CultureInfo.InvariantCulture));
        }

        public override void ReadAttributes(XmlReader reader)
        {
            string s = reader.GetAttribute("Lines");
            if (s != null) Lines = (BorderLines)int.Parse(s, CultureInfo.InvariantCulture);
        }

        public override void WriteElements(XmlWriter writer)
        {
            WriteLine(writer, "Left", LeftLine);
            WriteLine(writer, "Top", TopLine);
            WriteLine(writer, "Right", RightLine);
            WriteLine(writer, "Bottom", BottomLine);
        }

        private static void WriteLine(XmlWriter writer, string name, BorderLine line)
        {
            writer.WriteStartElement(name);
            line.WriteXml(writer);
            writer.WriteEndElement();
        }

        public override void ReadElement(XmlReader reader)
        {
            BorderLine line = null;
            switch (reader.LocalName)
            {
                case "Left": line = LeftLine; break;
                case "Top": line = TopLine; break;
                case "Right": line = RightLine; break;
                case "Bottom": line = BottomLine; break;
            }
            if (line == null) { reader.Skip(); return; }
            line.ReadXml(reader);
            reader.Skip();
        }
    }
}
