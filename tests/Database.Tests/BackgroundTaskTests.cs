using System;
using Calculation.Database;
using Service;
using Xunit;

namespace Database.Tests
{
	public class BackgroundTaskTests
	{
		[Fact]
		public void DailyTaskRunsOnceAfterItsTime()
		{
			DateTime day = DateTime.Today.AddDays(1);
			BackgroundTaskBase task = new BackgroundTaskBase();
			task.Period = TaskPeriod.Day;
			task.TimeOptions = "10:00";
			try
			{
				IxsafenDateTime.SetCurrentTime(day.AddHours(10).AddMinutes(1));
				Assert.True(task.NeedExecute(IxsafenDateTime.CurrentTime));
				task.Execute();

				IxsafenDateTime.SetCurrentTime(day.AddHours(10).AddMinutes(2));
				Assert.False(task.NeedExecute(IxsafenDateTime.CurrentTime));
			}
			finally
			{
				IxsafenDateTime.SetCurrentTime(null);
			}
		}
	}
}
