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
	}
}
