/*
 * Holds a reusable drawing style for elements: fill, border and hatch colours, an optional hatch
 * style and a border width, with property-grid metadata. WriteXml stores each value as an
 * attribute on the current XML element, with colours as ARGB integers and the hatch style as its
 * enum number. ReadXml reads those attributes back and leaves any missing attribute at its current
 * value. Colours read back are turned into the matching named Color where one exists.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace GanttChart
{
    public class ElementColor
    {        
        private HatchStyle? hatchStyle;
        private Color borderColor = Color.Black;
        private Color color = Color.WhiteSmoke;
        private Color hatchColor = Color.Transparent;
        private Single width = 1.0f;
        
        /// <summary>
        /// These attributes set the label, description and category shown for each property in a
        /// property grid.
        /// </summary>
        [DisplayName("Стиль штриховки"), Description("Стиль штриховки"), Category("Внешний вид")]
        public HatchStyle? HatchStyle {
            get { return hatchStyle; }
            set { hatchStyle = value; }
        }
        [DisplayName("Цвет рамки"), Description("Цвет рамки"), Category("Внешний вид")]
        public Color BorderColor {
            get { return borderColor; }
            set { borderColor = value; }
        }
        [DisplayName("Цвет"), Description("Цвет"), Category("Внешний вид")]
        public Color Color {
            get { return color; }
            set { color = value; }
        }
        [DisplayName("Цвет штриховки"), Description("Цвет штриховки"), Category("Внешний вид")]
        public Color HatchColor {
            get { return hatchColor; }
            set { hatchColor = value; }
        }
        [DisplayName("Толщина рамки"), Description("Толщина рамки"), Category("Внешний вид")]
        public Single Width {
            get { return width; }
            set { width = value; }
        }
        public void ReadXml(XmlReader reader)
        {
            string val = reader.GetAttribute("HatchStyle");            
            if (val != null)
            {
                // int.Parse throws FormatException on a non-numeric value, and the number is cast
                // without checking that it is a defined HatchStyle.
                HatchStyle = (HatchStyle)int.Parse(val);
            }
            val = reader.GetAttribute("BorderColor");
            if (val != null)
            {
                BorderColor = GetColor(Color.FromArgb(int.Parse(val)));
            }
            val = reader.GetAttribute("Color");
            if (val != null)
            {
                Color = GetColor(Color.FromArgb(int.Parse(val)));
            }
            val = reader.GetAttribute("HatchColor");
            if (val != null)
            {
                HatchColor = GetColor(Color.FromArgb(int.Parse(val)));
            }
            val = reader.GetAttribute("Width");
            if (val != null)
            {
                // float.Parse follows the current culture, as does Width.ToString in WriteXml; 1.5
                // is written as "1,5" where the comma is the decimal separator, so reading needs
                // the same culture.
                Width = float.Parse(val);
            }
        }
        public void WriteXml(XmlWriter writer)
        {
            // Without a hatch style no attribute is written, so reading leaves HatchStyle as it
            // was (null on a new instance).
            if (HatchStyle.HasValue) writer.WriteAttributeString("HatchStyle", ((int)HatchStyle.Value).ToString());            
            writer.WriteAttributeString("BorderColor", BorderColor.ToArgb().ToString());            
            writer.WriteAttributeString("Color", Color.ToArgb().ToString());            
            writer.WriteAttributeString("HatchColor", HatchColor.ToArgb().ToString());
            writer.WriteAttributeString("Width", Width.ToString());
        }
        private static Color GetColor(Color color)
        {
            // Scans the public static Color properties, the named colours, for one with the same
            // ARGB value and returns the first match, otherwise the colour itself. This matters
            // because Color equality also compares names. Where several names share a value, the
            // one picked depends on reflection order.
            PropertyInfo[] properties = typeof(Color).GetProperties(BindingFlags.Public | BindingFlags.Static);
            var ret = from p in properties where ((Color)p.GetValue(null, null)).ToArgb() == color.ToArgb() select (Color)p.GetValue(null, null);
            if (ret.Any()) return ret.First();
            else return color;
        }
    }
}
