/*
 * Models a dated time slot, a date with start and end times, and paints it as a header cell.
 * DateItemUI fills the cell with a vertical gradient, outlines it in black and centres the date
 * inside. The date's text format depends on the body's horizontal scale.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GanttChart {
    public class DateItem : BaseItem {
        private DateTime date;
        private DateTime start;
        private DateTime end;
        public DateTime Date { get { return date; } set { date = value; } }
        public DateTime Start { get { return start; } set { start = value; } }
        public DateTime End { get { return end; } set { end = value; } }
        /// <summary>
        /// Static, so it is the gradient's top colour for every DateItemUI; changing it recolours
        /// all date cells.
        /// </summary>
        public static Color BackColor = Color.LightSteelBlue;
        public override string ToString() {
            return Date.ToShortDateString() + "--" + Start.ToShortTimeString()
                + "--" + End.ToShortTimeString();
        }
    }

    public class DateItemUI : BaseUI {
        public override void Draw(Graphics g) {
            base.Draw(g);
            // A zero-width cell has nothing to show, so the fill, border and text are all skipped.
            if (Bounds.Left == Bounds.Right) return;
            DateItem item = this.Item as DateItem;
            Rectangle r = this.Bounds;
            // The two points lie on the rectangle's vertical centre line, so the gradient runs top
            // to bottom from BackColor to light sky blue.
            Point point1 = new Point(r.X + r.Width / 2, r.Y);
            Point point2 = new Point(r.X + r.Width / 2, r.Bottom);
            Brush b = new LinearGradientBrush(point1, point2, DateItem.BackColor, Color.LightSkyBlue);
            g.FillRectangle(b, r);
            b.Dispose();
            Pen p = new Pen(Color.Black);
            g.DrawRectangle(p, r);
            p.Dispose();
            string s = null;
            // Above 0.1 the day, month name and year are shown; at exactly 0.1 only day and month;
            // below 0.1 s stays null.
            if (Body.XScale > 0.1)
                s = item.Date.ToString("dd' 'MMMM' 'yyyy ");
            if (Body.XScale == 0.1)
                s = item.Date.ToString("dd'.'MM");
            Size sz = g.MeasureString(s, Body.Font).ToSize();
            // Centres the text horizontally by its measured width and vertically by the font's
            // line height.
            Point left = new Point(r.X + (r.Width - sz.Width) / 2, r.Y + (r.Height - Body.Font.Height) / 2);
            using (Brush textBrush = new SolidBrush(Body.ForeColorBody))
                g.DrawString(s, Body.Font, textBrush, left);
        }
    }
}
