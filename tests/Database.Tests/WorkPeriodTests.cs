using System;
using Calculation.Database;
using Xunit;

namespace Database.Tests
{
	public class WorkPeriodTests
	{
		[Fact]
		public void WorkThatRunsUpToTheBreakEndGoesOnAfterTheBreak()
		{
			// a shift 08:00-17:00 with a break 12:00-12:30: an hour and a half of work from 11:00
			// is one hour before the break and half an hour after it
			WorkPeriod shift = new WorkPeriod(new TimeSpan(8, 0, 0), new TimeSpan(17, 0, 0), new TimeSpan(12, 0, 0), new TimeSpan(12, 30, 0));
			DateTime day = new DateTime(2026, 3, 2);
			Assert.Equal(day.AddHours(13), shift.CreateTime(day.AddHours(11), TimeSpan.FromMinutes(90)));
		}

		[Fact]
		public void WorkingTimeUpToAnEndBeforeTheWorkDayStartCountsTheLastDayOnce()
		{
			// one shift 08:00-17:00: from Monday 09:00 to Wednesday 07:00 are 8 hours of Monday and
			// the 9 hours of Tuesday, the working day that Wednesday 07:00 still belongs to
			WorkCalendar calendar = new WorkCalendar { IsCommonWorkCalendar = true };
			calendar.DefaultItem.SetPeriod(new WorkPeriod(TimeSpan.FromHours(8), TimeSpan.FromHours(17)), WorkPeriodType.Smena1);
			DateTime monday = new DateTime(2026, 3, 2);
			for (int i = 0; i < 3; i++)
				calendar.SetDate(monday.AddDays(i), new WorkCalendarItem { Date = monday.AddDays(i) });
			Assert.Equal(TimeSpan.FromHours(17), calendar.GetWorkingTime(monday.AddHours(9), monday.AddDays(2).AddHours(7)));
		}
	}
}
