using System;
using System.Drawing;
using System.Windows.Forms;

namespace AlnezaMonthWorkCalendar
{
    /// <summary>
    /// One month of days in weeks from Monday to Sunday, each day drawn as its DateItem says; a
    /// click on a day selects it.
    /// </summary>
    public class AlnezaWorkCalendar : Control
    {
        private static readonly string[] dayNames = new string[] { "Пн", "Вт", "Ср", "Чт", "Пт", "Сб", "Вс" };
        private const int Weeks = 6;

        private DateTime selectedDate = DateTime.Today;
        private DateItemCollection dates;

        public AlnezaWorkCalendar()
        {
            dates = new DateItemCollection(this);
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            BackColor = SystemColors.Window;
        }

        public DateTime SelectedDate
        {
            get { return selectedDate; }
            set
            {
                selectedDate = value.Date;
                Invalidate();
            }
        }

        public DateItemCollection Dates
        {
            get { return dates; }
        }

        private SizeF CellSize
        {
            get { return new SizeF(ClientSize.Width / 7f, ClientSize.Height / (Weeks + 1f)); }
        }

        private DateTime FirstShownDate
        {
            get
            {
                DateTime first = new DateTime(selectedDate.Year, selectedDate.Month, 1);
                int shift = ((int)first.DayOfWeek + 6) % 7;
                return first.AddDays(-shift);
            }
        }

        /// <summary>
        /// Cell of a day: the row under the day names and the column of its weekday.
        /// </summary>
        private RectangleF GetDayBounds(DateTime date)
        {
            int index = (int)(date.Date - FirstShownDate).TotalDays;
            SizeF cell = CellSize;
            return new RectangleF((index % 7) * cell.Width, (index / 7 + 1) * cell.Height, cell.Width, cell.Height);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            SizeF cell = CellSize;
            using (StringFormat center = new StringFormat())
            using (Brush headBrush = new SolidBrush(ForeColor))
            {
                center.Alignment = StringAlignment.Center;
                center.LineAlignment = StringAlignment.Center;
                for (int i = 0; i < 7; i++)
                    g.DrawString(dayNames[i], Font, headBrush, new RectangleF(i * cell.Width, 0, cell.Width, cell.Height), center);
            }

            DateTime date = FirstShownDate;
            for (int i = 0; i < Weeks * 7; i++, date = date.AddDays(1))
                DrawDay(g, date);
        }

        private void DrawDay(Graphics g, DateTime date)
        {
            RectangleF r = GetDayBounds(date);
            DateItem item = dates.Find(date);
            bool inMonth = date.Month == selectedDate.Month;

            if (item != null && item.Background.Style == EStyle.esColor && !item.Background.StartColor.IsEmpty)
            {
                using (Brush back = new SolidBrush(item.Background.StartColor))
                    g.FillRectangle(back, r);
            }
            if (date == selectedDate)
            {
                using (Pen pen = new Pen(SystemColors.Highlight, 2))
                    g.DrawRectangle(pen, r.X + 1, r.Y + 1, r.Width - 2, r.Height - 2);
            }

            Color fore = item != null && !item.ForeColor.IsEmpty ? item.ForeColor : ForeColor;
            if (!inMonth)
                fore = SystemColors.GrayText;
            Font font = item != null && item.Font != null ? item.Font : Font;
            ContentAlignment align = item != null ? item.DayAlign : ContentAlignment.MiddleCenter;
            using (Brush brush = new SolidBrush(fore))
            using (StringFormat format = GetFormat(align))
                g.DrawString(date.Day.ToString(), font, brush, r, format);
        }

        private static StringFormat GetFormat(ContentAlignment align)
        {
            StringFormat format = new StringFormat();
            int a = (int)align;
            if ((a & 0x111) != 0)
                format.Alignment = StringAlignment.Near;
            else if ((a & 0x222) != 0)
                format.Alignment = StringAlignment.Center;
            else
                format.Alignment = StringAlignment.Far;
            if (a < 0x10)
                format.LineAlignment = StringAlignment.Near;
            else if (a < 0x100)
                format.LineAlignment = StringAlignment.Center;
            else
                format.LineAlignment = StringAlignment.Far;
            return format;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            SizeF cell = CellSize;
            if (e.Button != MouseButtons.Left || e.Y < cell.Height || cell.Width <= 0)
                return;
            int col = Math.Min(6, (int)(e.X / cell.Width));
            int row = Math.Min(Weeks - 1, (int)((e.Y - cell.Height) / cell.Height));
            SelectedDate = FirstShownDate.AddDays(row * 7 + col);
        }
    }
}
