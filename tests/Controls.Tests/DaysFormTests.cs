using System;
using System.Collections.Generic;
using System.Linq;
using Calculation.Controls.WorkCalendars;
using Calculation.Database;
using Xunit;

namespace Controls.Tests
{
  public class DaysFormTests
  {
    [Fact]
    public void ClosingKeepsTheUncheckedDaysAsTheWeekend()
    {
      WorkCalendar calendar = new WorkCalendar();
      calendar.DefaultWeekend = new Dictionary<DayOfWeek, object> { { DayOfWeek.Saturday, null }, { DayOfWeek.Sunday, null } };

      using (DaysForm form = new DaysForm(calendar))
      {
        form.Show();
        form.Close();
      }

      Assert.Equal(new[] { DayOfWeek.Sunday, DayOfWeek.Saturday }, calendar.DefaultWeekend.Keys.OrderBy(d => d).ToArray());
    }
  }
}
