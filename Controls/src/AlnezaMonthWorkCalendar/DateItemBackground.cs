using System.Drawing;

namespace AlnezaMonthWorkCalendar
{
    /// <summary>
    /// Background of a day; nothing is filled while StartColor is empty.
    /// </summary>
    public class DateItemBackground
    {
        private Color startColor = Color.Empty;
        private Color endColor = Color.Empty;
        private EStyle style = EStyle.esColor;

        public Color StartColor
        {
            get { return startColor; }
            set { startColor = value; }
        }

        public Color EndColor
        {
            get { return endColor; }
            set { endColor = value; }
        }

        public EStyle Style
        {
            get { return style; }
            set { style = value; }
        }
    }
}
