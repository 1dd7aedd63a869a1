/*
 * Draws a row header: a vertical gradient from the header color to a much lighter shade, a black
 * border, an expand or collapse glyph for headers with children, the caption and a selection
 * border. It also keeps per-header status images and a blink flag, which StatusControl reads to
 * paint status icons beside each row, and owns an optional blinking StatusBox control. Icons and
 * status images are loaded lazily from embedded resources and cached in static fields shared by
 * all headers. PrintText wraps text into as many whole lines as fit the rectangle and centers them
 * vertically; ElementUI uses it too.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace GanttChart
{
    public class HeaderUI:BaseUI
    {
        private static Image expandIcon=null;
        private static Image ExpandIcon
        {
            get
            {
                // Loaded once on first use; if the resource is missing the field stays null and
                // the lookup is retried on the next call.
                if (expandIcon == null)
                {
                    Stream s = typeof(GanttChartControl).Assembly.GetManifestResourceStream("GanttChart.Resources.Expand.png");
                    if (s != null)
                    {
                        Bitmap b = (Bitmap)Image.FromStream(s);
                        // When the top-left pixel is fully transparent, MakeTransparent is applied
                        // to the bitmap.
                        if (b.GetPixel(0, 0).ToArgb() == Color.Transparent.ToArgb()) b.MakeTransparent();
                        expandIcon = b;
                    }
                }
                return expandIcon;
            }
        }

        Image statusImage = null;

        public Image StatusImage
        {
            get { return this.statusImage; }
            set { this.statusImage = value; }
        }
        Image blinkStatusImage = null;

        public Image BlinkStatusImage
        {
            get { return this.blinkStatusImage; }
            set { this.blinkStatusImage = value; }
        }
        HeaderStatus status = HeaderStatus.None;

        public HeaderStatus Status
        {
            get { return this.status; }
            set { this.status = value; }
        }
        bool blink;

        public bool Blink
        {
            get { return this.blink; }
            set { this.blink = value; }
        }
        /// <summary>
        /// Static caches shared by every header: status images by name, and line heights by a font
        /// description key.
        /// </summary>
        static Dictionary<string, Image> statuses = new Dictionary<string, Image>();
        static Dictionary<string, int> fontHeigth = new Dictionary<string, int>();

        StatusBox statusBox;

        internal StatusBox StatusBox
        {
            get { return this.statusBox; }
            set
            {
                // Assigning null first removes the current box from its parent's controls and
                // disposes it; assigning a new box does not dispose the old one.
                if (value == null)
                {
                    if (this.statusBox != null)
                    {
                        if (this.statusBox.Parent != null)
                        {
                            if (this.statusBox.Parent.Controls.Contains(this.statusBox))
                                this.statusBox.Parent.Controls.Remove(this.statusBox);
                        }
                        this.statusBox.Dispose();
                    }
                }
                this.statusBox = value;
            }
        }

        /// <summary>
        /// Only Green has an image; every other status, including None, returns null, and
        /// StatusControl then draws nothing for that header.
        /// </summary>
        internal Image GetStatusImage(HeaderStatus status)
        {
            Image im = null;
            switch (status)
            {
                case HeaderStatus.Amber: break;
                case HeaderStatus.Blue: break;
                case HeaderStatus.Green: im = HeaderUI.Statuses["GreenON"];
                    break;
                case HeaderStatus.Red: break;
                case HeaderStatus.Uv: break;
                case HeaderStatus.White: break;
                case HeaderStatus.Yellow: break;
            }
            return im;
        }

        internal Image GetStatusBlinkImage(HeaderStatus status)
        {
            Image im = null;
            switch (status)
            {
                case HeaderStatus.Amber: break;
                case HeaderStatus.Blue: break;
                case HeaderStatus.Green: im = HeaderUI.Statuses["GreenOFF"];
                    break;
                case HeaderStatus.Red: break;
                case HeaderStatus.Uv: break;
                case HeaderStatus.White: break;
                case HeaderStatus.Yellow: break;
            }
            return im;
        }

        /// <summary>
        /// Fills the cache on first access from two embedded images, keyed GreenON and GreenOFF; a
        /// missing resource leaves a null stream for Image.FromStream.
        /// </summary>
        public static Dictionary<string, Image> Statuses
        {
            get
            {
                if (statuses.Count == 0)
                {
                    Stream s = typeof(GanttChartControl).Assembly.GetManifestResourceStream("GanttChart.Resources.StatusIcons.green-on-16.png");
                    Bitmap b = (Bitmap)Image.FromStream(s);
                    statuses["GreenON"] = b;
                    s = typeof(GanttChartControl).Assembly.GetManifestResourceStream("GanttChart.Resources.StatusIcons.green-off-16.png");
                    b = (Bitmap)Image.FromStream(s);
                    statuses["GreenOFF"] = b;
                }
                return statuses;
            }

        }

        private static Image collapseIcon = null;
        private static Image CollapseIcon
        {
            get
            {
                if (collapseIcon == null)
                {
                    Stream s = typeof(GanttChartControl).Assembly.GetManifestResourceStream("GanttChart.Resources.Collapse.png");
                    if (s != null)
                    {
                        Bitmap b = (Bitmap)Image.FromStream(s);
                        if (b.GetPixel(0, 0).ToArgb() == Color.Transparent.ToArgb()) b.MakeTransparent();
                        collapseIcon = b;
                    }
                }
                return collapseIcon;
            }
        }
        /// <summary>
        /// Width of the glyph column and the horizontal step for each tree level.
        /// </summary>
        const int indent = 11;

        public Rectangle GetGlyphRect()
        {
            Header h = this.Item as Header;
            // The glyph cell is 11 pixels wide and as tall as the header, moved right by 11 pixels
            // per level: bounds X 0 at level 2 give a cell at X 22.
            return new Rectangle(this.Bounds.X + indent * h.Level, this.Bounds.Y, indent, this.Bounds.Height);
        }

        public override void Draw(Graphics g)
        {
            base.Draw(g);
            Header h = this.Item as Header;
            Rectangle r = this.Bounds;

            Point start = new Point(r.X + r.Width / 2, r.Y);
            Point end = new Point(r.X + r.Width / 2, r.Bottom);
            Color linearColor = h.Color;
            Color lightLightLinearColor = ControlPaint.LightLight(linearColor);

            // Vertical gradient from the header color at the top to its lightest shade at the
            // bottom.
            Brush faceBrush = new System.Drawing.Drawing2D.LinearGradientBrush(start, end, linearColor, lightLightLinearColor);
           
            g.FillRectangle(faceBrush, r);
            faceBrush.Dispose();
            Pen borderPen = new Pen(Color.Black);
            g.DrawRectangle(borderPen, r);
            borderPen.Dispose();

            string txt = h.Caption;

            Point point = new Point(r.X + 2, r.Y + (r.Height - this.Body.Font.Height) / 2);
            
            
            Brush wBrush = new SolidBrush(this.Body.ForeColorBody);
            StringFormat sf = new StringFormat();
            sf.Alignment = StringAlignment.Near;
            sf.LineAlignment = StringAlignment.Center;
            sf.Trimming = StringTrimming.EllipsisCharacter;

            Rectangle glyphRect = this.GetGlyphRect();
            Image image = null;
            // An expanded header shows the collapse icon and a collapsed one shows the expand
            // icon; image.Width below throws if the chosen icon failed to load.
            if (h.Collapsed==false)
                image= CollapseIcon;
            else
            image = ExpandIcon;
            // Centers the icon in the glyph cell, plus one pixel to the right: an 11-pixel cell at
            // X 22 with a 9-pixel icon gives X 24.
            int xGlyph = glyphRect.X + (glyphRect.Width - image.Width) / 2 + 1;
            int yGlyph = glyphRect.Y + (glyphRect.Height - image.Height) / 2;
            // The glyph is drawn only for headers with children, yet the caption below always
            // starts one indent past the glyph position.
            if (h.Childs != null && h.Childs.Count > 0)
                g.DrawImageUnscaled(image, xGlyph, yGlyph);
            Rectangle fontRect = Rectangle.FromLTRB(xGlyph+indent, r.Y, r.Right, r.Bottom);
            PrintText(g, txt, this.Body.Font, wBrush, fontRect, sf);
            wBrush.Dispose();
            sf.Dispose();

            if (this.Selected)
            {
                borderPen = new Pen(BaseUI.SelectionColor,2);
                g.DrawRectangle(borderPen, r);
                borderPen.Dispose();
            }

        }

        /// <summary>
        /// Splits the text into lines that each fit the width, keeps as many as fit the height, and
        /// draws them vertically centered. MeasureString reports how many characters fit in one
        /// line of the given format; each such chunk becomes a line. Once no further full line fits
        /// inside the bounds, later chunks are appended to the last line, which is then drawn
        /// without wrapping, so the format's trimming shortens it. The first line is always kept,
        /// even when the bounds are shorter than one line.
        /// </summary>
        internal static void PrintText(Graphics g, string txt, Font font, Brush br, Rectangle bounds, StringFormat sf)
        {
            SizeF rectSize = new SizeF(bounds.Width, font.Height);
            int fontHeight = 0;
            string key = font.Name + ";" + font.Size + ";" + font.Unit + ";" + font.Style;
            // Line height is cached by font name, size, unit and style.
            if(!fontHeigth.TryGetValue(key,out fontHeight))
            {
                fontHeight=font.Height;
                fontHeigth[key] = fontHeight;
            }
            int i = 0;
            List<string> list = new List<string>();
            StringFormat sf2 = (sf.Clone() as StringFormat);
            // The step i is the character count MeasureString fitted into one line, so each pass
            // consumes exactly one line's worth of text.
            for (int j = 0; j < txt.Length; j += i)
            {
                g.MeasureString(txt.Substring(j), font, rectSize, sf, out i, out _);
                string substring = txt.Substring(j, i);
                int s = bounds.Y + fontHeight * list.Count;
                if (s + fontHeight < bounds.Bottom || list.Count == 0)
                {
                    list.Add(substring);
                }
                else
                {
                    list[list.Count - 1] += substring;
                }
            }

            // Centers the block: 2 lines of 15 pixels in a height of 40 give an offset of 5, so
            // lines are drawn at Y 5 and Y 20.
            int y = (bounds.Height - list.Count * fontHeight)/2;
            // NoWrap keeps each stored line on one row, so a line holding the overflow is trimmed
            // rather than wrapped past its rectangle.
            sf2.FormatFlags |= StringFormatFlags.NoWrap;
            for (int j = 0; j < list.Count; j++)
            {
                Rectangle rect = new Rectangle(bounds.X, bounds.Y + y + j * fontHeight, bounds.Width, fontHeight);
                g.DrawString(list[j], font, br, rect, sf2);
            }
            sf2.Dispose();
        }
    }
}
