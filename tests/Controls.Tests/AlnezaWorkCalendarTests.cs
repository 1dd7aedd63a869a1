using System;
using System.Drawing;
using AlnezaMonthWorkCalendar;
using Xunit;

namespace Controls.Tests
{
  public class AlnezaWorkCalendarTests
  {
    [Fact]
    public void DayIsPaintedInItsWeekdayColumnWithItsBackground()
    {
      using (AlnezaWorkCalendar calendar = new AlnezaWorkCalendar())
      {
        // 1 March 2011 is a Tuesday: second column of the first week row.
        calendar.SelectedDate = new DateTime(2011, 3, 14);
        calendar.Size = new Size(140, 140);
        DateItem item = new DateItem { Date = new DateTime(2011, 3, 1) };
        item.Background.StartColor = Color.Yellow;
        calendar.Dates.Add(item);
        using (Bitmap bmp = new Bitmap(140, 140))
        {
          calendar.DrawToBitmap(bmp, new Rectangle(0, 0, 140, 140));

          Assert.Equal(Color.Yellow.ToArgb(), bmp.GetPixel(24, 24).ToArgb());
          Assert.NotEqual(Color.Yellow.ToArgb(), bmp.GetPixel(4, 24).ToArgb());
        }
      }
    }
  }
}
