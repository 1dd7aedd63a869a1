/*
 * Holds a font description whose name, style flags, size and unit can each be left null, unlike
 * System.Drawing.Font. One constructor takes every value separately and the other copies them from
 * an existing Font.
 */
using System.Drawing;

namespace Calculation.Service
{
    public class IxsafenFont
    {
        private string name;
        private bool? bold;
        private bool? italic;
        private bool? underline;
        private bool? strikeout;
        private float? size;
        private GraphicsUnit? unit;
        /// <summary>
        /// Any argument may be null; the values are assigned unchanged through the properties.
        /// </summary>
        public IxsafenFont(string sName, float? emSize, bool? bBold, bool? bItalic, bool? bUnderline, bool? bStrikeout, GraphicsUnit? guUnit)
        {
            Name = sName;
            Bold = bBold;
            Size = emSize;
            Italic = bItalic;
            Underline = bUnderline;
            Strikeout = bStrikeout;
            Unit = guUnit;
        }

        /// <summary>
        /// Every nullable field ends up with a value, because Font always has a size, unit and
        /// style flags; fFont must not be null.
        /// </summary>
        public IxsafenFont(Font fFont)
        {
            Name = fFont.Name;
            Bold = fFont.Bold;
            Size = fFont.Size;
            Italic = fFont.Italic;
            Underline = fFont.Underline;
            Strikeout = fFont.Strikeout;
            Unit = fFont.Unit;
        }

        public string Name { get => name; set => name = value; }
        public bool? Bold { get => bold; set => bold = value; }
        public bool? Italic { get => italic; set => italic = value; }
        public bool? Underline { get => underline; set => underline = value; }
        public bool? Strikeout { get => strikeout; set => strikeout = value; }
        public float? Size { get => size; set => size = value; }
        public GraphicsUnit? Unit { get => unit; set => unit = value; }
    }
}
