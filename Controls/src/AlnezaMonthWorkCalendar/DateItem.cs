using System;
using System.Drawing;
using System.Windows.Forms;

namespace AlnezaMonthWorkCalendar
{
    /// <summary>
    /// Look of one day of the calendar.
    /// </summary>
    public class DateItem
    {
        private DateTime date;
        private DateItemBackground background = new DateItemBackground();
        private ContentAlignment dayAlign = ContentAlignment.MiddleCenter;
        private Color foreColor = Color.Empty;
        private Font font = Control.DefaultFont;

        public DateTime Date
        {
            get { return date; }
            set { date = value.Date; }
        }

        public DateItemBackground Background
        {
            get { return background; }
        }

        public ContentAlignment DayAlign
        {
            get { return dayAlign; }
            set { dayAlign = value; }
        }

        /// <summary>
        /// Color.Empty draws the day number in the calendar's ForeColor.
        /// </summary>
        public Color ForeColor
        {
            get { return foreColor; }
            set { foreColor = value; }
        }

        public Font Font
        {
            get { return font; }
            set { font = value; }
        }
    }
}
